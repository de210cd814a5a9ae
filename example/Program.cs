// The engine's part of starting the game: what the first scene would hold, then the frame loop.
// Usage: dotnet run --project example -- [seconds of game time, default 10]
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

class Program
{
    static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;

        // the start scene: its director, GM, and the singleton services (each on its own object, as a scene holds them)
        new GameObject("StartSceneDirector").AddComponent<StartSceneDirector>();
        new GameObject("GM").AddComponent<GM>();
        foreach (var t in typeof(GM).Assembly.GetTypes().Where(IsSingletonService).OrderBy(t => t.Name))
            new GameObject(t.Name).AddComponent(t);

        FrameLoop.Run(seconds);

        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name + ", frames: " + Time.frameCount + ", time: " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s" + (FrameLoop.QuitRequested ? ", quit" : ""));
        Console.WriteLine("objects: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.name)));
        return 0;
    }

    static bool IsSingletonService(Type t)
    {
        if (t.IsAbstract || t.IsGenericTypeDefinition) return false;
        for (var b = t.BaseType; b != null; b = b.BaseType)
            if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(SingletonBehaviour<>)) return true;
        return false;
    }
}
