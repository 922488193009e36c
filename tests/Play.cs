using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's scenes and frame loop and reads what it prints.
public static class Play
{
    private static StringWriter printed = new StringWriter();

    public static void Begin(string scene)
    {
        printed = new StringWriter();
        Console.SetOut(printed);
        Player.Begin(scene);
    }

    // Runs the commands and gives what they printed.
    public static string Do(params string[] commands)
    {
        int from = printed.GetStringBuilder().Length;
        foreach (string command in commands)
            Player.Command(command);
        return printed.ToString().Substring(from);
    }

    // Runs frames until the condition holds, at most max of them.
    public static void Until(Func<bool> condition, int max = 300000)
    {
        for (int i = 0; !condition(); i++) {
            Assert.True(i < max, "the condition never held");
            Player.Frame();
        }
    }

    public static string Shows(string name)
    {
        return Player.Draws(GameObject.Find(name));
    }
}
