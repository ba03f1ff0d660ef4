// Stand-in for Artemis: written from Decked's calls only; see README.md.
namespace Artemis.System;

/// <summary>Common base of the systems a SystemManager holds; the world runs each once per loop.</summary>
public abstract class EntitySystem
{
    internal virtual void Initialize()
    {
    }

    internal abstract void Run(EntityWorld world);
}
