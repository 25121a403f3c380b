using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds objects as a scene would and plays frames on the stand-in engine's loop, with the log
/// captured; the engine's statics are reset around each test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    protected SceneTest()
    {
        Engine.Reset();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
    }

    protected string Log => log.ToString();

    protected static GameObject Make(string name, float x = 0, float y = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y);
        return gameObject;
    }

    /// <summary>A holder whose children are the waypoints, in order.</summary>
    protected static Transform Path(params Vector3[] points)
    {
        var holder = Make("Path").transform;
        foreach (var point in points)
        {
            Make("Waypoint", point.x, point.y).transform.parent = holder;
        }
        return holder;
    }

    protected static void Play(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(1f / 60f);
        }
    }
}
