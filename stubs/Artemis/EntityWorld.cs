// Stand-in for Artemis: written from Decked's calls only; see README.md.
using System.Collections.Generic;
using System.Linq;

using Artemis.Manager;
using Artemis.System;

namespace Artemis;

/// <summary>Holds the entities and runs the registered systems on Update and Draw.</summary>
public class EntityWorld
{
    /// <summary>The three flags tune internals this stand-in does not have; they change nothing.</summary>
    public EntityWorld(bool flag1, bool flag2, bool flag3)
    {
    }

    /// <summary>Kept for the callers; deleted entities are dropped at once, so no pool waits for cleanup.</summary>
    public int PoolCleanupDelay { get; set; }

    public SystemManager SystemManager { get; } = new();

    public EntityRegistry EntityManager { get; } = new();

    /// <summary>Starts every registered system's clock; call it after the last SetSystem.</summary>
    public void InitializeAll(bool flag)
    {
        foreach (EntitySystem system in SystemManager.UpdateSystems.Concat(SystemManager.DrawSystems))
        {
            system.Initialize();
        }
    }

    /// <summary>Runs the Update systems once each, in registration order.</summary>
    public void Update() => Run(SystemManager.UpdateSystems);

    /// <summary>Runs the Draw systems once each, in registration order.</summary>
    public void Draw() => Run(SystemManager.DrawSystems);

    public Entity CreateEntity() => EntityManager.Create();

    /// <summary>The live entity with this id, or null when absent or deleted.</summary>
    public Entity GetEntity(int id) => EntityManager.GetEntity(id);

    public void DeleteEntity(Entity entity) => EntityManager.Remove(entity);

    private void Run(List<EntitySystem> systems)
    {
        foreach (EntitySystem system in systems)
        {
            system.Run(this);
        }
    }
}
