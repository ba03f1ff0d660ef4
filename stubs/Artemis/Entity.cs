// Stand-in for Artemis: written from Decked's calls only; see README.md.
using System.Collections.Generic;
using System.Linq;

using Artemis.Interface;

namespace Artemis;

/// <summary>
/// A handle holding components. It keeps no reference to its world, so Components serialises as a
/// plain list.
/// </summary>
public class Entity
{
    private readonly List<IComponent> _components = new();

    internal Entity(int id) => Id = id;

    /// <summary>Never reused within a world.</summary>
    public int Id { get; }

    /// <summary>Ids are never reused, so the unique id is the Id itself, widened.</summary>
    public long UniqueId => Id;

    /// <summary>The components, in the order they were added.</summary>
    public IReadOnlyList<IComponent> Components => _components;

    /// <summary>Adds the component; one of the same type already present is replaced in place.</summary>
    public void AddComponent<T>(T component) where T : IComponent
    {
        int index = _components.FindIndex(c => c.GetType() == component.GetType());
        if (index >= 0)
        {
            _components[index] = component;
        }
        else
        {
            _components.Add(component);
        }
    }

    /// <summary>The component of type T, or null when the entity has none.</summary>
    public T GetComponent<T>() where T : IComponent => _components.OfType<T>().FirstOrDefault();

    public bool HasComponent<T>() where T : IComponent => _components.OfType<T>().Any();

    /// <summary>Removes the component of type T; does nothing when absent.</summary>
    public void RemoveComponent<T>() where T : IComponent => _components.RemoveAll(c => c is T);

    internal bool Has(global::System.Type type) => _components.Any(type.IsInstanceOfType);
}
