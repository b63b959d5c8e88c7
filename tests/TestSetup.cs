// The scripts share static state (HQ, each manager's ins), so tests run one at a time; and the
// input and output steps the tests of every scene share.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestHost
{
    public static void Press(KeyCode key)
    {
        Hold(key, 1);
    }

    public static void Hold(KeyCode key, int frames)
    {
        Host.PressKey(key);
        Host.Frames(frames);
        Host.ReleaseKey(key);
    }

    public static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
    {
        Assert.True((expected - actual).magnitude < within, Program.V(actual));
    }

    /// <summary>Everything Debug.Log writes while the action runs.</summary>
    public static string Logged(Action action)
    {
        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(stdout); }
        return log.ToString();
    }
}
