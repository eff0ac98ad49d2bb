/*
 * Exposes a locked snapshot of the values as a List through Values.
 */
using System.Collections.Generic;

namespace TORLAFEN
{
    public class SafeBaseDictionary<TKey, TValue> : SafeDictionary<TKey, TValue, Dictionary<TKey, TValue> >, IBaseDictionary<TKey, TValue>
    {
		public List<TValue> Values { get { return CopyValues; } }
    }
}
