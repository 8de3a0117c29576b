// Stand-in for the Unity player loop: the host API (EngineHost), the messages Unity sends to scripts by reflection,
// coroutines, deferred Destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wakeTime;
        internal Coroutine waitCoroutine;
        internal AsyncOperation waitOperation;
        internal bool done;
        internal int lastFrame = -1;
    }

    public static class EngineHost
    {
        public static Func<string, GameObject[]> SceneRoots;
        // The host's prefab table: adds the game's own components to a blank prefab as it is first loaded.
        public static Action<string, GameObject> PrefabContent;
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data");
        public static TextWriter Log;
        // Whether the game runs in the editor (Application.isEditor) rather than as a built player.
        public static bool Editor;
        // Not in Unity: called with every exception a script throws inside a message, coroutine or tween callback
        // (Unity logs those and goes on; so does this, through Debug.LogException).
        public static Action<Exception> ScriptException;

        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static string activeScene = "", creatingScene;
        internal static readonly List<string> loadedScenes = new List<string>();
        static readonly List<string> sceneIndex = new List<string>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<SceneLoad> loads = new List<SceneLoad>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static bool inFrame;

        sealed class SceneLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int dueFrame;
        }

        public static IEnumerable<GameObject> AllObjects => objects.ToArray();

        public static void LoadFirstScene(string name)
        {
            activeScene = name;
            loadedScenes.Clear();
            loadedScenes.Add(name);
            Time.levelStart = Time.time;
            CreateRoots(name);
        }

        public static void Frame()
        {
            Time.NextFrame();
            inFrame = true;
            try
            {
                foreach (Component c in LiveComponents())
                {
                    if (c is MonoBehaviour && !c.started && Live(c))
                    {
                        c.started = true;
                        Call(c, "Start");
                    }
                }
                Broadcast("Update", true);
                RunCoroutines();
                DG.Tweening.DOTween.Step();
                Broadcast("LateUpdate", true);
            }
            finally
            {
                inFrame = false;
            }
            FlushDestroys();
            RunLoads();
            Input.mouseDown = false;
            Input.mouseReleased = false;
        }

        // A press on an object, as a pointer down on it selects it; it stays held until Release, which is seen for
        // one frame.
        public static void Press(GameObject selected)
        {
            EventSystems.EventSystem.current.SetSelectedGameObject(selected);
            Input.mouseHeld = true;
            Input.mouseDown = true;
        }

        public static void Release()
        {
            Input.mouseHeld = false;
            Input.mouseReleased = true;
        }

        // A child by its path, as the host looks it up: unlike Transform.Find, never adds a blank one.
        public static Transform FindChild(Transform parent, string path)
        {
            return parent.Lookup(path, false);
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.m_transform.m_parent is null).ToArray())
            {
                DestroyObject(go);
            }
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            loads.Clear();
            loadedScenes.Clear();
            sceneIndex.Clear();
            activeScene = "";
            creatingScene = null;
            Time.levelStart = Time.time;
            DG.Tweening.DOTween.Clear();
            Resources.Clear();
            PlayerPrefs.Unload();
            EventSystems.EventSystem.current = null;
            Input.mouseHeld = Input.mouseDown = Input.mouseReleased = false;
        }

        // ---- objects and their lifecycle ----

        internal static void Register(GameObject go)
        {
            go.scene = creatingScene ?? activeScene;
            objects.Add(go);
        }

        static IEnumerable<Component> LiveComponents()
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        static bool Doomed(Component c)
        {
            if (c.pendingDestroy)
            {
                return true;
            }
            for (Transform t = c.go.m_transform; t is not null; t = t.m_parent)
            {
                if (t.go.pendingDestroy)
                {
                    return true;
                }
            }
            return false;
        }

        static bool Live(Component c) => !c.destroyed && c.go is not null && !c.go.destroyed && !c.go.asset
            && c.go.activeInHierarchy && (c is not Behaviour b || b.m_enabled) && !Doomed(c);

        static void Broadcast(string message, bool startedOnly)
        {
            foreach (Component c in LiveComponents())
            {
                if (c is MonoBehaviour && (!startedOnly || c.started) && Live(c))
                {
                    Call(c, message);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type, int depth)
        {
            if (!Object.Alive(go))
            {
                throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            }
            if (type is null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a concrete component type");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.m_transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true).Where(r => go.Find(r.type) is null))
            {
                AddComponent(go, r.type, depth);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            Blanks.Fill(c, depth);
            RefreshComponent(c);
            return c;
        }

        // Awake / OnEnable / OnDisable for a component after its object's state or its enabled flag changed.
        internal static void RefreshComponent(Component c)
        {
            if (c.destroyed || c.go is null || c.go.asset)
            {
                return;
            }
            if (!c.awoken && c.go.activeInHierarchy)
            {
                c.awoken = true;
                // Here an EventSystem becomes current when it wakes and stays current after it is
                // disabled. Unity's EventSystem keeps track of its enabled instances through
                // OnEnable and OnDisable.
                if (c is EventSystems.EventSystem es)
                {
                    EventSystems.EventSystem.current = es;
                }
                Call(c, "Awake");
            }
            bool on = !c.destroyed && c.go.activeInHierarchy && (c is not Behaviour b || b.m_enabled);
            if (on && !c.enabledState)
            {
                c.enabledState = true;
                Call(c, "OnEnable");
            }
            else if (!on && c.enabledState)
            {
                c.enabledState = false;
                Call(c, "OnDisable");
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (go.destroyed || go.asset)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                RefreshComponent(c);
            }
            if (!go.activeInHierarchy)
            {
                coroutines.ForEach(co => co.done |= ReferenceEquals(co.owner?.go, go));
            }
            foreach (Transform child in go.m_transform.children.ToArray())
            {
                Refresh(child.go);
            }
        }

        internal static void Reparent(Transform t, Transform p)
        {
            if (ReferenceEquals(t.m_parent, p))
            {
                return;
            }
            if (p is not null && p.IsChildOf(t))
            {
                Debug.LogError("SetParent: a transform can't become a child of itself");
                return;
            }
            string scene = t.root.go.scene;
            t.m_parent?.children.Remove(t);
            t.m_parent = p;
            p?.children.Add(t);
            if (p is null)
            {
                t.go.scene = scene;
            }
            Refresh(t.go);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object o, float delay)
        {
            if (delay <= 0f)
            {
                o.pendingDestroy = true;
            }
            destroyQueue.Add((o, Time.time + delay));
        }

        static void FlushDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                var due = new List<Object>();
                destroyQueue.RemoveAll(d => (d.time <= Time.time || d.obj.pendingDestroy) && Add(due, d.obj));
                if (due.Count == 0)
                {
                    return;
                }
                due.ForEach(DestroyNow);
            }
        }

        static bool Add(List<Object> list, Object o)
        {
            list.Add(o);
            return true;
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            switch (o)
            {
                case GameObject go:
                    DestroyObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component of " + t.name + " is not allowed; destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c.enabledState)
                    {
                        c.enabledState = false;
                        Call(c, "OnDisable");
                    }
                    if (c.awoken)
                    {
                        Call(c, "OnDestroy");
                    }
                    c.destroyed = true;
                    c.go.components.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void DestroyObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.go).ToList();
            foreach (Component c in tree.SelectMany(g => g.components).ToArray())
            {
                if (c.enabledState && !c.destroyed)
                {
                    c.enabledState = false;
                    Call(c, "OnDisable");
                }
            }
            foreach (Component c in tree.SelectMany(g => g.components).ToArray())
            {
                if (c.awoken && !c.destroyed)
                {
                    Call(c, "OnDestroy");
                }
            }
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            go.m_transform.m_parent?.children.Remove(go.m_transform);
            objects.RemoveAll(g => g.destroyed);
            coroutines.ForEach(co => co.done |= co.owner is null || co.owner.destroyed);
        }

        // ---- messages ----

        static MethodInfo[] Methods(Type type, string name)
        {
            if (!methodCache.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t is not null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract));
                }
                methodCache[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        internal static MethodInfo FindMethod(Type type, string name, bool hasArg, object arg)
        {
            MethodInfo[] all = Methods(type, name);
            if (hasArg)
            {
                MethodInfo one = all.FirstOrDefault(m => m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType, arg));
                if (one is not null)
                {
                    return one;
                }
            }
            return all.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        static bool Accepts(Type t, object arg) => arg is null ? !t.IsValueType || Nullable.GetUnderlyingType(t) is not null : t.IsInstanceOfType(arg);

        internal static object Call(Component target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
                return null;
            }
        }

        static void Call(Component c, string message) => Call(c, message, false, null);

        static void Call(Component c, string message, bool hasArg, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), message, hasArg, arg);
            if (m is not null)
            {
                RunMessage(c, m, arg);
            }
        }

        // A message method that returns IEnumerator (such as IEnumerator Start) runs as a coroutine.
        static void RunMessage(Component c, MethodInfo m, object arg)
        {
            if (Call(c, m, arg) is IEnumerator routine && c is MonoBehaviour mb)
            {
                StartCoroutine(mb, routine, m.Name);
            }
        }

        internal static void Send(GameObject go, string name, bool hasArg, object arg, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MethodInfo m = c.destroyed ? null : FindMethod(c.GetType(), name, hasArg, arg);
                if (m is not null)
                {
                    received = true;
                    RunMessage(c, m, arg);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver on " + go.name + "!");
            }
        }

        internal static void ReportException(Exception e)
        {
            Debug.LogException(e);
            ScriptException?.Invoke(e);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine is null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.destroyed || owner.go is null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.Where(c => ReferenceEquals(c.owner, owner) && match(c)))
            {
                co.done = true;
            }
        }

        static void Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.waitCoroutine = null;
            co.waitOperation = null;
            co.wakeTime = 0f;
            while (!co.done && co.stack.Count > 0)
            {
                IEnumerator e = co.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                switch (e.Current)
                {
                    case IEnumerator inner:
                        co.stack.Push(inner);
                        continue;
                    case WaitForSeconds w:
                        co.wakeTime = Time.realtimeSinceStartup + w.seconds;
                        return;
                    case Coroutine other:
                        co.waitCoroutine = other;
                        return;
                    case AsyncOperation op:
                        co.waitOperation = op;
                        return;
                    default:
                        return;
                }
            }
            co.done = true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                bool ready = co.waitCoroutine is not null ? co.waitCoroutine.done
                    : co.waitOperation is not null ? co.waitOperation.isDone
                    : Time.time >= co.wakeTime;
                if (ready && co.lastFrame != Time.frameCount)
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- scenes ----

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode, bool async)
        {
            var op = new AsyncOperation(false);
            loads.Add(new SceneLoad { name = name, mode = mode, op = op, dueFrame = Time.frameCount + (inFrame ? 0 : 1) + (async ? 1 : 0) });
            return op;
        }

        static void RunLoads()
        {
            while (loads.Count > 0 && loads[0].dueFrame <= Time.frameCount)
            {
                SceneLoad load = loads[0];
                loads.RemoveAt(0);
                if (load.mode == LoadSceneMode.Single)
                {
                    foreach (GameObject go in objects.Where(g => g.m_transform.m_parent is null && g.scene != DontDestroyScene).ToArray())
                    {
                        DestroyObject(go);
                    }
                    loadedScenes.Clear();
                    loadedScenes.Add(load.name);
                    activeScene = load.name;
                    Time.levelStart = Time.time;
                    CreateRoots(load.name);
                    // The index passed to OnLevelWasLoaded is the order in which this host first
                    // loaded the scene name, counted from 0. It is not the scene's build index,
                    // which is what Unity passes.
                    int index = SceneIndex(load.name);
                    foreach (Component c in LiveComponents())
                    {
                        if (c.awoken && c.go.activeInHierarchy)
                        {
                            Call(c, "OnLevelWasLoaded", true, index);
                        }
                    }
                }
                else
                {
                    loadedScenes.Add(load.name);
                    CreateRoots(load.name);
                }
                load.op.Finish();
            }
        }

        static int SceneIndex(string name)
        {
            if (!sceneIndex.Contains(name))
            {
                sceneIndex.Add(name);
            }
            return sceneIndex.IndexOf(name);
        }

        static void CreateRoots(string name)
        {
            SceneIndex(name);
            string previous = creatingScene;
            creatingScene = name;
            try
            {
                foreach (GameObject root in SceneRoots?.Invoke(name) ?? Array.Empty<GameObject>())
                {
                    if (root is not null && root.m_transform.m_parent is null && root.scene != DontDestroyScene)
                    {
                        root.scene = name;
                    }
                }
            }
            finally
            {
                creatingScene = previous;
            }
        }
    }
}
