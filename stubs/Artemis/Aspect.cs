// Stand-in for Artemis: written from Decked's calls only; see README.md.
using System;
using System.Linq;

namespace Artemis;

/// <summary>
/// A condition on the components an entity has now: every type of each GetAll, and at least one
/// type of each GetOne. Chained calls AND together; each returns a new Aspect.
/// </summary>
public class Aspect
{
    private readonly Type[] _all;
    private readonly Type[][] _oneOfGroups;

    private Aspect(Type[] all, Type[][] oneOfGroups)
    {
        _all = all;
        _oneOfGroups = oneOfGroups;
    }

    /// <summary>No condition: matches every entity.</summary>
    public static Aspect Empty() => new(Array.Empty<Type>(), Array.Empty<Type[]>());

    public static Aspect All(params Type[] types) => Empty().GetAll(types);

    public static Aspect GetAll(Type first, params Type[] rest) => Empty().GetAll(rest.Prepend(first).ToArray());

    public Aspect GetAll(params Type[] types) => new(_all.Concat(types).ToArray(), _oneOfGroups);

    public Aspect GetOne(params Type[] types) => new(_all, _oneOfGroups.Append(types).ToArray());

    internal bool Matches(Entity entity) => _all.All(entity.Has) && _oneOfGroups.All(group => group.Any(entity.Has));
}
