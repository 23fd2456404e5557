/*
 * Provides the shared setup for the scene tests. One marker server is started for the whole test
 * process on a free loopback port. Each test then resets the player prefs, configures and builds
 * the host against that server, and drives it with text commands and real-time frame waits.
 * Parallel test runs are turned off because the host, PlayerPrefs and the recorded call list are
 * static and shared by every test.
 */
using Microsoft.Extensions.Hosting;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as the start does, against the marker server replacement.</summary>
public abstract class SceneTest
{
    protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "pelratec-tests-" + Environment.ProcessId);
    /// <summary>
    /// This initializer runs after DataPath because static initializers run in textual order.
    /// Passing null starts the server without a --data argument.
    /// </summary>
    protected static readonly string Server = StartServer(null);

    protected static string StartServer(string dataFolder)
    {
        // Port 0 lets the OS pick a free port, and the bound address is read back from app.Urls
        // after Start.
        List<string> args = new List<string> { "--urls", "http://127.0.0.1:0" };
        if (dataFolder != null)
        {
            args.AddRange(new[] { "--data", dataFolder });
        }
        var app = MarkerApp.Build(args.ToArray());
        app.Start();
        return app.Urls.First();
    }

    protected static List<string> Calls => AndroidJavaObject.calls;

    protected static void Start(string status = null, bool simulate = false, string server = null, params string[] prefs)
    {
        Host.Configure(server ?? Server, status, DataPath, simulate);
        PlayerPrefs.DeleteAll();
        // prefs is read as key, value pairs, so ("IsRecord", "1") stores IsRecord as 1.
        for (int i = 0; i < prefs.Length; i += 2)
        {
            PlayerPrefs.SetString(prefs[i], prefs[i + 1]);
        }
        Host.Build();
    }

    protected static void Run(string command)
    {
        Host.Execute(command);
    }

    /// <summary>Runs frames, at the pace of real time, until the condition holds.</summary>
    protected static void RunUntil(Func<bool> condition, float seconds = 10)
    {
        // With the default of 10 seconds this is at most 600 waits of 1/60 s. The final check
        // asserts whatever the condition is after the loop ends.
        for (int i = 0; i < seconds * 60 && !condition(); i++)
        {
            Host.Wait(1 / 60f);
        }
        Assert.True(condition());
    }
}
