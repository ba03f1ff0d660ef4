// Stand-in for Artemis: written from Decked's calls only; see README.md.
using System.Collections.Generic;

using Artemis.System;

namespace Artemis.Manager;

/// <summary>Keeps the systems of each game loop in registration order.</summary>
public class SystemManager
{
    internal readonly List<EntitySystem> UpdateSystems = new();
    internal readonly List<EntitySystem> DrawSystems = new();

    internal SystemManager()
    {
    }

    public void SetSystem(EntitySystem system, GameLoopType loopType)
    {
        (loopType == GameLoopType.Draw ? DrawSystems : UpdateSystems).Add(system);
    }
}
