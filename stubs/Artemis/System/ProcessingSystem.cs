// Stand-in for Artemis: written from Decked's calls only; see README.md.
namespace Artemis.System;

/// <summary>A system that fetches its own entities; ProcessSystem runs once per Update or Draw.</summary>
public abstract class ProcessingSystem : EntitySystem
{
    public abstract void ProcessSystem();

    internal override void Run(EntityWorld world) => ProcessSystem();
}
