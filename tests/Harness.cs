using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in, in-process on a free port; the game reaches it as its proxy.</summary>
public sealed class ServerFixture : IDisposable
{
    public static ServerStandIn Server;

    public ServerFixture()
    {
        Server = ServerStandIn.Start("http://127.0.0.1:0");
        HttpClient.DefaultProxy = new WebProxy(Server.Url);
    }

    public void Dispose()
    {
        Server.Dispose();
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ServerFixture> { }

/// <summary>
/// Runs the program as the host joins it: the scenes of example/ on the engine stand-in, a fresh
/// data folder a test, commands typed as a user types them.
/// </summary>
[Collection("game")]
public abstract class GameTest : IDisposable
{
    static string ready;
    protected Host host;
    protected string data;
    protected readonly List<string> log = new List<string>();
    protected readonly List<string> exceptions = new List<string>();

    protected GameTest()
    {
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        log.Add(condition);
        if (type == LogType.Exception)
            exceptions.Add(condition + "\n" + stackTrace);
    }

    protected static ServerStandIn Server { get { return ServerFixture.Server; } }

    /// <summary>
    /// Starts the app on a new data folder: empty for a first start, else a copy of one that has
    /// been through the first start already.
    /// </summary>
    protected Host Start(bool firstStart = false)
    {
        // Every test runs on this one device, which keeps its id: its notices start unviewed again.
        Server.Viewed.Clear();
        data = Path.Combine(Path.GetTempPath(), "cbn-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        if (!firstStart)
        {
            if (ready == null)
            {
                string folder = data + "-ready";
                Directory.CreateDirectory(folder);
                Launch(folder);
                Do("wait 4");
                Do("pause");
                ready = folder;
            }
            foreach (string file in Directory.GetFiles(ready))
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
        }
        return Launch(data);
    }

    /// <summary>Starts the app again on the same data folder, as a new process would.</summary>
    protected Host Restart()
    {
        return Launch(data);
    }

    Host Launch(string folder)
    {
        Engine.Reset();
        // Statics of the scripts outlive an in-process restart; a new process starts with these.
        Web.ImagesFolder = "http://ralnonia.example/projects/";
        Game.mute = false;
        Audio.time = Audio.output = 0;
        ((List<Vector2Int>)typeof(Transitions).GetField("portionList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Program.Configure(folder);
        host = Host.Start();
        Do("wait 2");
        return host;
    }

    /// <summary>Runs one typed command; a command the host refuses, or a script's exception, fails the test.</summary>
    protected string Do(string command)
    {
        string output = host.Execute(command);
        Assert.DoesNotContain("error:", output);
        Assert.Empty(exceptions);
        return output;
    }

    protected static T Find<T>(string path) where T : Component
    {
        return Host.Find(path).GetComponent<T>();
    }

    protected static bool Active(string path)
    {
        return Host.Find(path).gameObject.activeInHierarchy;
    }

    /// <summary>Opens picture (category 4, picture 0) from the home view and colours it in scene 1.</summary>
    protected void OpenGame(string thumbnail = "Canvas/Menu/Categories/Content/#1/Strip/#0")
    {
        Do("tap " + thumbnail);
        Do("tap Canvas/Picture/Start");
        Do("wait 8");
        Assert.Equal(1, Application.loadedLevel);
    }

    protected static string DataFile(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }
}
