// Stand-in for Artemis: written from Decked's calls only; see README.md.
using System.Diagnostics;

namespace Artemis.System;

/// <summary>
/// Calls Process for every entity matching the aspect on every run, with the time since the
/// system's previous run (since InitializeAll for the first) in TimeSpan ticks.
/// </summary>
public abstract class DelayedEntityProcessingSystem : EntitySystem
{
    private readonly Aspect _aspect;
    private long _lastRun;

    protected DelayedEntityProcessingSystem(Aspect aspect) => _aspect = aspect;

    public abstract void Process(Entity entity, long accumulatedDelta);

    internal override void Initialize() => _lastRun = Stopwatch.GetTimestamp();

    internal override void Run(EntityWorld world)
    {
        long now = Stopwatch.GetTimestamp();
        long delta = Stopwatch.GetElapsedTime(_lastRun, now).Ticks;
        _lastRun = now;
        foreach (Entity entity in world.EntityManager.GetEntities(_aspect))
        {
            Process(entity, delta);
        }
    }
}
