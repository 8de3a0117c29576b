extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the player starts it, against the server stand-in on a free port, with PlayerPrefs in a
/// folder of its own.
/// </summary>
sealed class Session : IDisposable
{
    public readonly server::GameServerStandIn.GameServer Server;
    public readonly StringWriter Screen = new StringWriter();
    readonly StringWriter serverText = new StringWriter();
    readonly TextWriter serverWriter;
    public readonly Player Player;
    readonly System.Collections.Generic.List<Exception> scriptErrors = new System.Collections.Generic.List<Exception>();
    readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Session()
    {
        EngineHost.Reset();
        EngineHost.DataFolder = dataFolder;
        // A fresh process: the first GameManager is the one that stays.
        typeof(GameManager).GetField("count", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        typeof(WELTAREL.Advertisement.ADmanager).GetField("count", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);

        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new server::GameServerStandIn.GameServer(port);
        serverWriter = TextWriter.Synchronized(serverText);
        Server.Log = serverWriter;
        Server.Start();
        Global.IP = Server.GameUrl;
        WELTAREL.Advertisement.ADmanager.ServerIP = Server.Url + "Moregames/";

        EngineHost.Log = Screen;
        EngineHost.ScriptException = scriptErrors.Add;
        Player = new Player(Screen);
    }

    /// <summary>PlayerPrefs as an earlier install of the seeded player left them.</summary>
    public Session SavedPlayer(string password = "abcdefgh12")
    {
        PlayerPrefs.SetString("CHECK_USER_ID", "1000000001");
        PlayerPrefs.SetString("CHECK_USER_PW", password);
        PlayerPrefs.SetInt("SAVE_CH", 1);
        PlayerPrefs.Save();
        return this;
    }

    /// <summary>Starts the player and waits for the title's server check.</summary>
    public Session ToTitle()
    {
        Player.Start();
        Until(() => Player.FindObject("TitleVC") != null && ServerLog.Contains("check_version"));
        Player.Run(0.3);
        return this;
    }

    /// <summary>Logs in from the title through the developer login and waits until GameMain shows the airports and
    /// the clock runs.</summary>
    public Session LogInDev(string nickname = "Tester")
    {
        Do("type TitleVC/inputNickname " + nickname);
        Do("send TitleVC OnInputNickname");
        Do("send TitleVC OnLoginDev");
        Until(() => Scene == "GameMain" && Gl.CurrentTime != 0 && Player.FindObject("AirportObjectManager") != null);
        return this;
    }

    /// <summary>What the server stand-in printed: a line a request, with its fields and reply.</summary>
    public string ServerLog
    {
        get
        {
            lock (serverWriter)
            {
                return serverText.ToString();
            }
        }
    }

    /// <summary>The seeded player as the server stand-in holds it.</summary>
    public server::GameServerStandIn.Player Tester
    {
        get { return Server.World.FindById(server::GameServerStandIn.World.SeedId); }
    }

    public Global Gl
    {
        get { return SceneLoader.gl; }
    }

    public string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    public MessageBox Box
    {
        get { return EngineHost.AllObjects.SelectMany(o => o.GetComponents<MessageBox>()).LastOrDefault(); }
    }

    public void Do(string command)
    {
        Player.Execute(command);
    }

    public void Until(Func<bool> condition, double seconds = 20)
    {
        Assert.True(Player.RunUntil(condition, seconds), "timed out; the screen:\n" + Screen);
    }

    public void UntilBox(int type, int index)
    {
        Until(() => Box != null);
        Assert.Equal(type, Box.type);
        Assert.Equal(index, Box.index);
    }

    /// <summary>The text shown by the Text at a path ("RequestSlots/textRequestSlotNum").</summary>
    public static string Text(string path)
    {
        return Player.FindObject(path).GetComponent<Text>().text;
    }

    /// <summary>What the action printed to the console (the addresses the game opens).</summary>
    public static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    public void Dispose()
    {
        Server.Stop();
        EngineHost.Reset();
        Global.SocialID = string.Empty;
        try
        {
            Directory.Delete(dataFolder, true);
        }
        catch (IOException)
        {
        }
        // A script that threw went on as Unity would, but the run is broken.
        Assert.Empty(scriptErrors);
    }
}
