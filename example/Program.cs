// Example host: `dotnet run --project example -- master|player`, then typed commands (see README).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var data = Path.GetFullPath("data");
        var persistent = Path.GetFullPath("persistent");
        Directory.CreateDirectory(data);
        Directory.CreateDirectory(persistent);
        Scene.Build(args.Length > 0 && args[0] == "player", data, persistent);
        Engine.Frame();
        Console.Write(Scene.Show());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() == "") continue;
            Scene.Do(line);
            Console.WriteLine($"> {line}");
            Console.Write(Scene.Show());
        }
        Engine.Reset();
    }
}
