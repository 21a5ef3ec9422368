using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-ins keep the keys, the pointer and the console in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's own scene as a user does, through its typed commands.
static class scene
{
    public static main start()
    {
        main m = program.build();
        m.SendMessage("Start");
        return m;
    }

    public static void type(main m, params string[] lines)
    {
        foreach (string line in lines)
            program.command(m, line);
    }

    // A file dialog reads its path as the next line.
    public static void dialog(main m, string command, string path)
    {
        Console.SetIn(new StringReader(path + "\n"));
        type(m, command);
    }

    public static string temp(string extension)
    {
        return Path.Combine(Path.GetTempPath(), "lights-" + Guid.NewGuid() + extension);
    }

    // Every overlay pixel holds the half-clear white that cleartext paints.
    public static bool cleared(main m)
    {
        for (int x = 0; x < 800; x++)
            for (int y = 0; y < 160; y++)
                if (!m.renderdatas2.GetPixel(x, y).Equals(new Color(1, 1, 1, 0.5f)))
                    return false;
        return true;
    }

    public static T field<T>(main m, string name)
    {
        return (T)typeof(main).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
    }

    public static @record[] records(main m)
    {
        return field<@record[]>(m, "records");
    }
}
