using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part for the built game. It holds the scene table (the root objects of each scene),
/// drives the frame loop, takes typed input for what a touch would do and prints what the screen would show.
/// </summary>
public class Player
{
    readonly TextWriter output;
    readonly HashSet<MessageBox> shownBoxes = new HashSet<MessageBox>();
    readonly HashSet<GameObject> shownViews = new HashSet<GameObject>();

    public Player(TextWriter output)
    {
        this.output = output;
        EngineHost.SceneRoots = SceneRoots;
        EngineHost.PrefabContent = PrefabContent;
    }

    /// <summary>
    /// The prefab table: the prefabs whose scripts the code's own lines look for or talk to, with where each script
    /// sits ("COMPONENT" on the root, "COMPONENT/" on a blank child named after it, which holds it). Other prefabs stay blank.
    /// </summary>
    static readonly Dictionary<string, string[]> prefabContent = new Dictionary<string, string[]>
    {
        { "SubView/RouteListVC", new[] { "RouteList/" } },
        { "SubView/MakeRoute/RouteManagementVC", new[] { "RouteManagement/" } },
        { "MoreGames/MoreGamesVC", new[] { "MoreGames" } },
        { "SubView/Misc/TurnOverVC", new[] { "TurnOverVC" } },
        { "SubView/Investment/FuelTradeVC", new[] { "FuelTradeVC", "FuelTradeLongClick" } },
    };

    static void PrefabContent(string path, GameObject prefab)
    {
        string[] scripts;
        if (prefabContent.TryGetValue(path, out scripts))
        {
            foreach (string script in scripts)
            {
                if (script.EndsWith("/"))
                {
                    // Looking the child up makes it, with the script it is named after.
                    prefab.transform.Find(script.TrimEnd('/'));
                }
                else
                {
                    prefab.AddComponent(typeof(Global).Assembly.GetType(script));
                }
            }
        }
        if (path == "SubView/BuyPlane/BuyPlaneOverlayVC")
        {
            // A prefab saved inactive: its scripts wake when the code shows it.
            prefab.SetActive(false);
        }
    }

    /// <summary>The prefab of the table that holds a component on a child of its own name, or null.</summary>
    static string PrefabHolding(string component)
    {
        return prefabContent.Where(p => p.Value.Contains(component + "/")).Select(p => p.Key).FirstOrDefault();
    }

    /// <summary>
    /// What the prefabs hold that blank placeholders don't: the plane shop's frame for its family buttons and its hidden
    /// 3D preview, and a plane card's cost and lease buttons on the card's faces, two levels below the card.
    /// </summary>
    static void LayOutPrefabs()
    {
        foreach (BuyPlane screen in EngineHost.AllObjects.SelectMany(o => o.GetComponents<BuyPlane>()))
        {
            if (EngineHost.FindChild(screen.transform, "PanelFrame") == null)
            {
                new GameObject("PanelFrame").transform.SetParent(screen.transform);
                screen.framePlane3D.SetActive(false);
                screen.framePlane3D.AddComponent<PlaneRotate>();
                screen.framePlane3D.AddComponent<PlaneModel>();
            }
        }
        foreach (BuyPlaneModelUnit card in EngineHost.AllObjects.SelectMany(o => o.GetComponents<BuyPlaneModelUnit>()))
        {
            PutOn(card.buttonFrontCost, card.front_view);
            PutOn(card.buttonBackCost, card.back_view);
        }
        foreach (LeaseModelUnit card in EngineHost.AllObjects.SelectMany(o => o.GetComponents<LeaseModelUnit>()))
        {
            PutOn(card.buttonFrontLease, card.front_view);
            PutOn(card.buttonBackLease, card.back_view);
        }
    }

    static void PutOn(Component button, GameObject face)
    {
        if (button.transform.parent != face.transform)
        {
            button.transform.SetParent(face.transform);
        }
    }

    /// <summary>
    /// The scene table: the root objects Unity would create for each scene, with the names and tags the code looks up.
    /// Scenes that the code names but whose content is not written (SelectChannel, RegisterCompany,
    /// SelectMainHub, LandingSimulator) have no roots.
    /// </summary>
    GameObject[] SceneRoots(string scene)
    {
        output.WriteLine("[scene] " + scene);
        switch (scene)
        {
            case "CompanyLogo":
                GameObject global = Root<Global>("Global", "Global");
                global.AddComponent<GameCenterMgr>();
                return new[] { global, Root<GameManager>("GameManager", "GameManager"), Root<CompanyLogoView>("CompanyLogoView", null),
                    Root<WELTAREL.Advertisement.ADmanager>("ADmanager", null) };
            case "Title":
                return new[] { Root<TitleManager>("TitleVC", null) };
            case "GameMain":
                GameObject canvas = Root<MainButtonManager>("UICanvas", "GameMainCanvas");
                canvas.AddComponent<SideStatusManager>();
                return new[] { canvas, Root<MoneyVC>("MoneyVC", null), Root<PlanetManager>("PlanetManager", null), Root<CameraManager>("CameraManager", null),
                    Root<GameMainObjectManager>("GameMainObjectManager", null), Root<ReportVC>("ReportVC", null), Root<Tutorial>("Tutorial", null) };
            case "Airport":
                return new[] { Root<AirportObjectManager>("AirportObjectManager", null), Root<AirportUIManager>("AirportCanvas", "UICanvas") };
            default:
                return new GameObject[0];
        }
    }

    static GameObject Root<T>(string name, string tag) where T : Component
    {
        GameObject go = new GameObject(name);
        if (tag != null)
        {
            go.tag = tag;
        }
        go.AddComponent<T>();
        return go;
    }

    public void Start()
    {
        EngineHost.LoadFirstScene("CompanyLogo");
    }

    /// <summary>One frame, then print what changed on the screen.</summary>
    public void Frame()
    {
        EngineHost.Frame();
        LayOutPrefabs();
        foreach (MessageBox box in EngineHost.AllObjects.SelectMany(o => o.GetComponents<MessageBox>()).ToList())
        {
            if (shownBoxes.Add(box))
            {
                output.WriteLine(string.Format("[message {0}/{1}] {2}", box.type, box.index, box.message));
            }
        }
        shownBoxes.RemoveWhere(b => b == null);
        foreach (GameObject view in EngineHost.AllObjects.Where(o => o.transform.parent == null && o.name.EndsWith("(Clone)")).ToList())
        {
            if (shownViews.Add(view))
            {
                output.WriteLine("[view] " + view.name);
            }
        }
        shownViews.RemoveWhere(v => v == null);
    }

    /// <summary>Runs frames (about 30 a second) for the given time.</summary>
    public void Run(double seconds)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        do
        {
            Frame();
            Thread.Sleep(33);
        }
        while (DateTime.UtcNow < end);
    }

    /// <summary>Runs frames until the condition holds or the time is up; says whether it held.</summary>
    public bool RunUntil(Func<bool> condition, double seconds)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
            {
                return false;
            }
            Frame();
            Thread.Sleep(33);
        }
        return true;
    }

    /// <summary>Finds a live object by a path: its name, then children names ("TitleVC/inputNickname").</summary>
    public static GameObject FindObject(string path)
    {
        string[] parts = path.Split('/');
        GameObject root = EngineHost.AllObjects.LastOrDefault(o => o.name == parts[0] && o.activeInHierarchy)
            ?? EngineHost.AllObjects.LastOrDefault(o => o.name == parts[0]);
        if (root == null || parts.Length == 1)
        {
            return root;
        }
        Transform child = EngineHost.FindChild(root.transform, string.Join("/", parts.Skip(1)));
        return child == null ? null : child.gameObject;
    }

    /// <summary>Carries out one typed command; returns false for quit.</summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        string command = words[0];
        if (command == "quit")
        {
            return false;
        }
        if (command == "wait")
        {
            Run(words.Length > 1 ? double.Parse(words[1], CultureInfo.InvariantCulture) : 1);
            return true;
        }
        if (command == "open" && words.Length > 1)
        {
            // A prefab may hold several components: "open FuelTradeVC FuelTradeLongClick", "open Text ResiezeTextFrame".
            string[] names = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
            Type[] types = names.Select(n => typeof(Global).Assembly.GetType(n) ?? typeof(Text).Assembly.GetType("UnityEngine.UI." + n)).ToArray();
            if (types.Contains(null))
            {
                output.WriteLine("no component " + names[Array.IndexOf(types, null)]);
                return true;
            }
            // The view is named after its first game script (UI components such as Text may stand before it).
            string view = names.FirstOrDefault(n => typeof(Global).Assembly.GetType(n) != null);
            if (view == null)
            {
                output.WriteLine("usage: open COMPONENT... (one of them the game's)");
                return true;
            }
            string prefab = PrefabHolding(view);
            if (prefab != null)
            {
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab));
                return true;
            }
            // The prefab is not here: a blank copy stands in for it, with the scripts, on a child of a root
            // "COMPONENT(Clone)" (screens close by destroying their parent).
            GameObject opened = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(view));
            opened.name = view;
            opened.transform.SetParent(new GameObject(view + "(Clone)").transform);
            if (view == "SlotManager" && SceneLoader.AirportScene != null)
            {
                // Its prefab RequestSlotsVC holds it on the child RequestSlots; the airport view opens it under itself.
                opened.name = "RequestSlots";
                opened.transform.parent.name = "RequestSlotsVC(Clone)";
                opened.transform.parent.SetParent(SceneLoader.AirportScene.transform);
            }
            foreach (Type type in types)
            {
                opened.AddComponent(type);
            }
            return true;
        }
        if (command == "airport" && words.Length > 2 && SceneLoader.AirportScene != null)
        {
            // A touch on an airport of the map's city panel: the airport view of that airport.
            SceneLoader.gl.SelectedCityforAirport = int.Parse(words[1], CultureInfo.InvariantCulture);
            SceneLoader.gl.SelectedAirportforAirport = int.Parse(words[2], CultureInfo.InvariantCulture);
            SceneLoader.gl.IsAirportView = true;
            SceneLoader.AirportScene.SetAirportObject(true);
            return true;
        }
        if (command == "release")
        {
            EngineHost.Release();
            return true;
        }
        if (command == "show")
        {
            Show(words.Length > 1 ? FindObject(words[1]) : null);
            return true;
        }
        GameObject target = words.Length > 1 ? FindObject(words[1]) : null;
        if (target == null)
        {
            output.WriteLine(words.Length > 1 ? "no object " + words[1] : "usage: " + command + " OBJECT ...");
            return true;
        }
        switch (command)
        {
            case "send":
                string[] rest = words.Length > 2 ? words[2].Split(new[] { ' ' }, 2) : new string[0];
                if (rest.Length == 0)
                {
                    output.WriteLine("usage: send OBJECT METHOD [ARG]");
                }
                else if (rest.Length == 1)
                {
                    target.SendMessage(rest[0], SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    target.SendMessage(rest[0], ParseArgument(rest[1]), SendMessageOptions.DontRequireReceiver);
                }
                break;
            case "click":
                Button button = target.GetComponents<Button>().FirstOrDefault();
                if (button == null || !button.enabled || !button.interactable || !target.activeInHierarchy)
                {
                    output.WriteLine("no button to click at " + words[1]);
                }
                else
                {
                    // A touch selects the button before its onClick runs.
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(target);
                    button.onClick.Invoke();
                }
                break;
            case "press":
                // The pointer goes down; only a button that takes touches becomes the selected object.
                Button pressed = target.GetComponents<Button>().FirstOrDefault();
                EngineHost.Press(pressed != null && pressed.enabled && pressed.interactable ? target : null);
                break;
            case "set":
                // A public field of one of the object's components, as the screen that opens the next one sets it.
                string[] assignment = words.Length > 2 ? words[2].Split(new[] { ' ' }, 2) : new string[0];
                Component holder = assignment.Length < 2 ? null
                    : target.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetField(assignment[0]) != null);
                if (holder == null)
                {
                    output.WriteLine("usage: set OBJECT FIELD VALUE");
                }
                else
                {
                    System.Reflection.FieldInfo field = holder.GetType().GetField(assignment[0]);
                    field.SetValue(holder, Convert.ChangeType(ParseArgument(assignment[1]), field.FieldType, CultureInfo.InvariantCulture));
                }
                break;
            case "tap":
                // A tap on a list row: it is selected and the pointer is released in the next frame.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(target);
                EngineHost.Release();
                break;
            case "type":
                InputField input = target.GetComponents<InputField>().FirstOrDefault();
                if (input == null)
                {
                    output.WriteLine("no input field at " + words[1]);
                }
                else
                {
                    input.text = words.Length > 2 ? words[2] : string.Empty;
                }
                break;
            case "drag":
                string[] by = words.Length > 2 ? words[2].Split(' ') : new string[0];
                Drag(target, new Vector2(by.Length > 0 ? float.Parse(by[0], CultureInfo.InvariantCulture) : 0f,
                    by.Length > 1 ? float.Parse(by[1], CultureInfo.InvariantCulture) : 0f));
                break;
            default:
                output.WriteLine("commands: send OBJECT METHOD [ARG] | click OBJECT/PATH | tap OBJECT/PATH | type OBJECT/PATH TEXT | press OBJECT/PATH | release | drag OBJECT/PATH DX [DY]"
                    + " | set OBJECT FIELD VALUE | open COMPONENT... | airport CITY INDEX | show [OBJECT] | wait [SECONDS] | quit");
                break;
        }
        return true;
    }

    /// <summary>
    /// A finger put down, moved by the given distance over a few frames and lifted; the dragged object moves with it,
    /// as a ScrollRect moves its content.
    /// </summary>
    void Drag(GameObject target, Vector2 distance)
    {
        const int steps = 10;
        Vector2 at = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
        Frame();
        for (int i = 1; i <= steps; i++)
        {
            target.transform.localPosition += (Vector3)(distance / steps);
            Input.SetTouches(new Touch { position = at + distance * i / steps, deltaPosition = distance / steps, phase = TouchPhase.Moved });
            Frame();
        }
        Input.SetTouches(new Touch { position = at + distance, phase = TouchPhase.Ended });
        Frame();
        Input.SetTouches();
    }

    static object ParseArgument(string text)
    {
        int i;
        float f;
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
        {
            return i;
        }
        if (text == "true" || text == "false")
        {
            return text == "true";
        }
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return f;
        }
        return (object)FindObject(text) ?? text;
    }

    /// <summary>Prints the texts under an object (or the active scene's), or whether an object without text is shown, and
    /// any open message box.</summary>
    void Show(GameObject target)
    {
        IEnumerable<GameObject> roots = target != null ? new[] { target } : EngineHost.AllObjects.Where(o => o.transform.parent == null && o.activeInHierarchy);
        foreach (GameObject root in roots)
        {
            Text[] texts = root.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).ToArray();
            foreach (Text text in texts)
            {
                output.WriteLine(string.Format("{0}: {1}", PathOf(text.transform), text.text));
            }
            if (target != null && texts.Length == 0)
            {
                // An object with no text (a mark, an icon): whether the screen shows it.
                output.WriteLine(string.Format("{0}: {1}", PathOf(target.transform), target.activeInHierarchy ? "shown" : "hidden"));
            }
        }
        foreach (MessageBox box in EngineHost.AllObjects.SelectMany(o => o.GetComponents<MessageBox>()))
        {
            output.WriteLine(string.Format("[message {0}/{1}] {2}", box.type, box.index, box.message));
        }
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    public static void Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data")
            {
                EngineHost.DataFolder = args[i + 1];
            }
            else if (args[i] == "--server")
            {
                Global.IP = args[i + 1];
            }
            else if (args[i] == "--ad-server")
            {
                WELTAREL.Advertisement.ADmanager.ServerIP = args[i + 1];
            }
            else if (args[i] == "--play-games-player")
            {
                GooglePlayGames.Android.AndroidClient.PlayerId = args[i + 1];
            }
        }
        EngineHost.Editor = args.Contains("--editor");
        if (args.Contains("--log"))
        {
            EngineHost.Log = Console.Out;
        }

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Player player = new Player(Console.Out);
        player.Start();
        while (true)
        {
            player.Frame();
            string command;
            if (lines.TryTake(out command, 33))
            {
                if (!player.Execute(command))
                {
                    break;
                }
            }
            else if (lines.IsCompleted)
            {
                break;
            }
        }
    }
}
