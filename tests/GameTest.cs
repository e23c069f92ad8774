/*
 * Base class for the game's xUnit tests. Each test gets its own temporary data directory, passed
 * to the engine through UNITY_PERSISTENT_DATA_PATH, and a captured console log, so assertions can
 * read saved files and printed messages. The constructor clears the environment switches and the
 * paid flag, then resets the engine. Start resets the engine again and clears the current user
 * before launching the program on the same directory, so calling it a second time acts as a
 * relaunch. Helpers drive the program by sending text commands through Program.Tap, and read back
 * UI text or visibility by object path. Tests run one at a time because they share process-wide
 * state: the environment, the console and static fields.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the program as the example builds it, on data of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Created for each test instance; Dispose deletes it recursively.
    /// </summary>
    protected readonly string data = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Answers every request with status 500 and is swapped in to make server calls fail.
    /// </summary>
    protected class Refusing : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.InternalServerError));
        }
    }

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
        Environment.SetEnvironmentVariable("FB_ACCESS_TOKEN", null);
        Environment.SetEnvironmentVariable("ADMOB_NO_VIDEO", null);
        Billing.Paid = false;
        // All game output goes to this writer, which Log exposes for assertions.
        Console.SetOut(log);
        Engine.Reset();
    }

    /// <summary>The program started (again) on the same data.</summary>
    protected void Start()
    {
        Engine.Reset();
        // Cleared so the relaunch does not keep the signed-in user held in the static field.
        Define.currentUser = null;
        Program.Start();
    }

    protected string Log { get { return log.ToString(); } }

    /// <summary>
    /// Holds the server's user records as JSON; reading it throws if nothing has been written yet.
    /// </summary>
    protected string ServerFile { get { return File.ReadAllText(Path.Combine(data, "server-users.json")); } }

    protected static void Tap(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Tap(line);
        }
    }

    protected static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    protected static bool Shown(string path)
    {
        return GameObject.Find(path).activeInHierarchy;
    }

    /// <summary>From a new start, or from scene authentication.</summary>
    protected void SignUp(string email = "ann@mail.com", string password = "secret1")
    {
        // Restarts only when not already on authentication, so it can follow a sign-out without
        // relaunching.
        if (Engine.Scene != "authentication")
        {
            Start();
        }
        Tap("type Email " + email, "type Password " + password, "type Name Ann", "Authentication SignUp");
    }

    protected void PlayOffline()
    {
        Start();
        Tap("Authentication PlayOffline");
    }

    /// <summary>Spins whole turns and ends the gesture.</summary>
    protected static void Spin(int turns)
    {
        // Turns are sent in degrees, so 9 turns become 3240, followed by the gesture-end command.
        Tap("Spinner OnRotationGesture " + turns * 360, "Spinner OnRotationGestureEnded");
    }

    public void Dispose()
    {
        Directory.Delete(data, true);
    }
}
