// Stand-in for Artemis: written from Decked's calls only; see README.md.
using System.Collections;
using System.Collections.Generic;

namespace Artemis.Utils;

/// <summary>A read-only list of results, fixed when it was made.</summary>
public class Bag<T> : IEnumerable<T>
{
    private readonly List<T> _items;

    internal Bag(List<T> items) => _items = items;

    public int Count => _items.Count;

    public T this[int index] => _items[index];

    public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
