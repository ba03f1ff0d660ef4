// Stand-in for Coroutine: written from Decked's calls only; see README.md.
using System.Collections.Generic;

namespace Coroutine;

/// <summary>
/// Runs coroutines that yield Waits. Start runs a coroutine to its first yield at once; each Tick
/// counts down the running waits and resumes the coroutines whose wait is over.
/// </summary>
public static class CoroutineHandler
{
    private static readonly List<Running> Active = new();

    public static void Start(IEnumerator<Wait> coroutine)
    {
        var running = new Running(coroutine);
        if (running.Step())
        {
            Active.Add(running);
        }
    }

    /// <summary>
    /// Advances every running coroutine by the given seconds. Coroutines started during the tick
    /// are left for the next one.
    /// </summary>
    public static void Tick(double seconds)
    {
        foreach (Running running in Active.ToArray())
        {
            running.SecondsLeft -= seconds;
            if (running.SecondsLeft <= 0 && !running.Step())
            {
                Active.Remove(running);
            }
        }
    }

    private sealed class Running(IEnumerator<Wait> coroutine)
    {
        public double SecondsLeft;

        /// <summary>Runs to the next yield; false once the coroutine has finished.</summary>
        public bool Step()
        {
            if (!coroutine.MoveNext())
            {
                return false;
            }

            SecondsLeft = coroutine.Current.Seconds;
            return true;
        }
    }
}
