using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the host on a data folder (the first argument, "data" by default) and reads commands
/// from standard input until "quit".
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Configure(args.Length > 0 ? args[0] : "data");
        Host.Start().Run(Console.In);
    }

    /// <summary>
    /// What a player build reports: persistent data path, bundle id, version, screen size; the
    /// resources are the repository's Resources folder.
    /// </summary>
    public static void Configure(string dataFolder)
    {
        Engine.DataPath = Directory.CreateDirectory(dataFolder).FullName;
        Engine.ResourcesRoot = FindResources();
        Engine.Identifier = "com.ralnonia.colorbynumber";
        Engine.Version = "1.0";
        Engine.ScreenWidth = 1080;
        Engine.ScreenHeight = 1920;
    }

    static string FindResources()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Resources", "Database.asset")))
                    return Path.Combine(dir.FullName, "Resources");
        throw new DirectoryNotFoundException("No Resources/Database.asset above " + Directory.GetCurrentDirectory());
    }
}
