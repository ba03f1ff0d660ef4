// Stand-in for Artemis: written from Decked's calls only; see README.md.
using System.Collections.Generic;
using System.Linq;

using Artemis.Utils;

namespace Artemis.Manager;

/// <summary>
/// The world's live entities, in creation order. Ids count up and are never reused. Results are
/// snapshots, so callers may delete entities or change components while iterating them.
/// </summary>
public class EntityRegistry
{
    private readonly SortedDictionary<int, Entity> _entities = new();
    private int _lastId;

    internal EntityRegistry()
    {
    }

    public IEnumerable<Entity> ActiveEntities => _entities.Values.ToList();

    /// <summary>The entities matching the aspect now.</summary>
    public Bag<Entity> GetEntities(Aspect aspect) => new(_entities.Values.Where(aspect.Matches).ToList());

    /// <summary>The live entity with this id, or null.</summary>
    public Entity GetEntity(int id) => _entities.GetValueOrDefault(id);

    /// <summary>The live entity with this unique id, or null.</summary>
    public Entity GetEntityByUniqueId(long uniqueId) =>
        uniqueId is >= int.MinValue and <= int.MaxValue ? GetEntity((int)uniqueId) : null;

    internal Entity Create()
    {
        var entity = new Entity(++_lastId);
        _entities.Add(entity.Id, entity);
        return entity;
    }

    internal void Remove(Entity entity) => _entities.Remove(entity.Id);
}
