/*
 * Gives every test a fresh temporary folder as HOME and deletes it on disposal. It also offers
 * helpers that look up scene objects by name and capture console output. Test parallelization is
 * turned off because HOME and Console.Out are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs with HOME in a new temporary folder, so the game's data file lies under it.
public abstract class HomeFolder : IDisposable
{
    protected readonly string home = Directory.CreateTempSubdirectory().FullName;
    protected readonly DataOptions data = new DataOptions();
    protected string path => home + "/.lanrelia/project_xq/data.txt";

    protected HomeFolder()
    {
        Environment.SetEnvironmentVariable("HOME", home);
    }

    public void Dispose()
    {
        Directory.Delete(home, true);
    }

    protected static T Find<T>(string name)
    {
        // First throws if no object in PlayerLoop.objects has that name.
        return PlayerLoop.objects.First(o => o.name == name).GetComponent<T>();
    }

    protected static bool Shown(string name)
    {
        return PlayerLoop.objects.First(o => o.name == name).activeSelf;
    }

    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            // Restoring the earlier writer inside finally means an exception from action cannot
            // leave Console.Out pointing at this StringWriter.
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
