/*
 * A minimal dictionary contract whose Keys and Values come back as List objects.
 */
using System.Collections.Generic;

namespace TORLAFEN
{
    public interface IBaseDictionary<TKey, TValue>
    {
        int Count { get; }
        TValue this[TKey key] { get; set; }
        bool ContainsKey(TKey key);
        bool TryGetValue(TKey key, out TValue val);
        List<TKey> Keys { get; }
        List<TValue> Values { get; }
    }
}
