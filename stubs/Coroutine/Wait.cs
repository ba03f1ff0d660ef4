// Stand-in for Coroutine: written from Decked's calls only; see README.md.
using System;

namespace Coroutine;

/// <summary>What a coroutine yields: resume it once this many seconds of ticks have passed (zero: next tick).</summary>
public readonly struct Wait
{
    internal readonly double Seconds;

    public Wait(double seconds) => Seconds = seconds;

    public Wait(TimeSpan time) : this(time.TotalSeconds)
    {
    }
}
