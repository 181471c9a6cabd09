using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one process-wide player loop: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the start does: the start's scenes on the engine stand-in, driven by the device's commands,
// against the game server stand-in on a loopback port.
public static class GameRun
{
    private static readonly Lazy<string> server = new Lazy<string>(StartServer);

    public static string ServerUrl => server.Value;

    // Boots the game from scene 0 with the given data folder (a new empty one when null) and runs until the splash
    // has logged in; returns the data folder, so that a test can restart on it.
    public static string Boot(string dataDir = null)
    {
        StandInDevice.Reset();
        // A new run of the app: the store that PurchaseManager keeps in a static field belonged to the last run.
        typeof(PurchaseManager).GetField("storeController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Environment.SetEnvironmentVariable("GAME_API_URL", ServerUrl + "/api");
        Environment.SetEnvironmentVariable("GAME_COUPON_URL", ServerUrl + "/coupons");
        Program.RegisterScenes();
        SceneManager.LoadScene(0);
        Do("wait 5");
        return dataDir;
    }

    // Boots and goes from the splash to the main screen, skipping the intro on a first run.
    public static string ToMain(string dataDir = null)
    {
        dataDir = Boot(dataDir);
        Do("tap UISplash.OnClickStart", "wait 3", "tap UIIntro.OnClickSkip", "wait 5");
        return dataDir;
    }

    // Counts today's missions done, so that no mission reward lands in the middle of a job's payment.
    public static void FinishTodaysMissions()
    {
        DailyMissionList missions = GameObjectSingleton<DataManager>.Instance.DailyMissionList;
        missions.liveDatas.ForEach(m => m.clear = true);
        missions.allClearRewarded = true;
    }

    // Runs device commands as the start reads them; returns what they printed.
    public static string Do(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string command in commands)
            {
                StandInDevice.Command(command);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static string Show() => Do("show");

    // Runs the server's entry point on a background thread, on a free loopback port.
    private static string StartServer()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        MethodInfo entry = Assembly.Load("GameServer").EntryPoint;
        new Thread(() => entry.Invoke(null, new object[] { new[] { "--urls", url } })) { IsBackground = true }.Start();
        using (HttpClient client = new HttpClient())
        {
            for (int i = 0; i < 200; i++)
            {
                try
                {
                    client.GetAsync(url + "/api/v1/config").Wait();
                    return url;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(50);
                }
            }
        }
        throw new TimeoutException("the game server did not start");
    }
}
