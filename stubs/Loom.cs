// Stand-in for Loom, the helper that runs work on a worker thread and hands actions back to Unity's
// main thread.
using System;
using System.Threading.Tasks;
using UnityEngine;

public class Loom : MonoBehaviour
{
    /// <summary>The frames wait for the worker to finish.</summary>
    public static void RunAsync(Action action)
    {
        Task task = Task.Run(action);
        Engine.Wait(() => { task.Wait(); return true; });
    }

    /// <summary>Runs in the next frame.</summary>
    public static void QueueOnMainThread(Action action)
    {
        Engine.Post(action);
    }
}
