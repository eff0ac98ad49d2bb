/*
 * Wraps a dictionary container so that most operations run under one shared SyncRoot lock, and
 * adds conditional removal, extraction, replacement and snapshot copies. SafeDictionary<TKey,
 * TValue> fixes the container to Dictionary. Members that return collections either copy them
 * under the lock (Keys, CopyValues, CopyDictionary) or hold the lock while the caller enumerates
 * (the Locked properties, ForEach). Compound operations such as TryAdd and ReplaceIf check and
 * change inside one lock, so no other locked call can interleave.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TORLAFEN
{
    public class SafeDictionary<TKey, TValue> : SafeDictionary<TKey, TValue, Dictionary<TKey, TValue>>
    {
        public SafeDictionary() {}
        /// <summary>
        /// Replaces the empty container made by the field initializer with a copy of other's
        /// entries.
        /// </summary>
        public SafeDictionary(IDictionary<TKey, TValue> other) { _list = new Dictionary<TKey, TValue>(other); }
    }
    public class SafeDictionary<TKey, TValue, Container> where Container : IDictionary<TKey, TValue>, new()
    {
        /// <summary>
        /// Public so callers can lock the same object around several calls; Monitor is reentrant,
        /// so the members' own locks nest inside it.
        /// </summary>
        public object SyncRoot { get; } = new object();
        protected Container _list = new Container();
        public Container List { get { return _list; } }

        //#######################################################
        //#MAIN API#
        //#HINT :        main properties that should be used when accessing lists
        //#NOTES:        LockedKeys, LockedValues, LocledDictionary are used in foreach blocks and will stop the rest of the code until the block is finished!
        //#       ForEach works similar, but with a code delegate instead of a foreach block, and stops operation after the list is visited
        //#OPERATIONS: almost every access to the list needs to be using one of these properties
        //#ERROR HANDLING: this are mostly equivalent to the standard dictionary 
        //#######################################################
        public int Count { get { return _list.Count; } }
        /// <summary>
        /// A missing key reads as default(TValue) instead of throwing, so a stored default and an
        /// absent key look the same.
        /// </summary>
        public TValue this[TKey key] { get { TValue v = default(TValue); lock(SyncRoot)_list.TryGetValue(key, out v); return v; } set { lock(SyncRoot)_list[key] = value; } }
        public void Add(TKey key, TValue value) { lock (SyncRoot) _list.Add(key, value); }//throws ArgumentException if the element already exists
        /// <summary>
        /// Returns the existing value and leaves it untouched, or adds the new one and returns
        /// default(TValue); a stored default looks the same as a successful add.
        /// </summary>
        public TValue TryAdd(TKey key, TValue value) { lock (SyncRoot) { if (_list.ContainsKey(key)) return _list[key]; _list.Add(key, value); return default(TValue); } }
        /// <summary>
        /// Returns notfound when key is absent; otherwise returns true only if pred accepted the
        /// value and the entry was removed.
        /// </summary>
        public bool RemoveIf(TKey key, Predicate<TValue> pred, bool notfound) { lock (SyncRoot) { if (_list.ContainsKey(key)) { if (pred(_list[key])) { _list.Remove(key); return true; } return false; } return notfound; } }
        /// <summary>
        /// Keys are gathered first and removed afterwards because removing from a Dictionary while
        /// enumerating it throws InvalidOperationException. Returns whether anything was removed.
        /// </summary>
        public bool RemoveAllIf(Predicate<TValue> pred)
        {
            lock (SyncRoot)
            {
                var list = new List<TKey>();
                foreach (KeyValuePair<TKey, TValue> pair in _list)
                    if (pred(pair.Value)) list.Add(pair.Key);
                foreach (TKey key in list)
                    _list.Remove(key);
                return list.Count > 0;
            }
        }
        /// <summary>
        /// Same as the value overload, but pred sees the key too.
        /// </summary>
        public bool RemoveAllIf(Predicate<KeyValuePair<TKey, TValue>> pred)
        {
            lock (SyncRoot)
            {
                var list = new List<TKey>();
                foreach (KeyValuePair<TKey, TValue> pair in _list)
                    if (pred(pair)) list.Add(pair.Key);
                foreach (TKey key in list)
                    _list.Remove(key);
                return list.Count > 0;
            }
        }
        public bool ContainsKey(TKey key) { lock (SyncRoot) return _list.ContainsKey(key); }
        public void Clear() { lock (SyncRoot) _list.Clear(); }
        public bool Remove(TKey key) { lock (SyncRoot) return _list.Remove(key); }
        public TValue Extract(TKey key) { return Extract(key, default(TValue)); }
        /// <summary>
        /// For example, Extract(k, -1) on an absent k returns -1 and changes nothing.
        /// </summary>
        public TValue Extract(TKey key, TValue notfound)
        {
            TValue myValue = notfound;
            lock (SyncRoot)
                if (_list.ContainsKey(key))
                {
                    myValue = _list[key];
                    _list.Remove(key);
                }
            return myValue;
        }
        /// <summary>
        /// pred runs inside RemoveAllIf's lock and fills results in enumeration order; removal
        /// happens only after every predicate has run.
        /// </summary>
        public IEnumerable<TValue> ExtractIf(Predicate<TValue> pred)
        {
            var results = new List<TValue>();
            RemoveAllIf(
                delegate(TValue x)
                {
                    if (pred(x))
                    {
                        results.Add(x);
                        return true;
                    }
                    return false;
                });
            return results;
        }
        public IEnumerable<TValue> ExtractIf(Predicate<KeyValuePair<TKey, TValue>> pred)
        {
            var results = new List<TValue>();
            RemoveAllIf(
                delegate(KeyValuePair<TKey, TValue> x)
                {
                    if (pred(x))
                    {
                        results.Add(x.Value);
                        return true;
                    }
                    return false;
                });
            return results;
        }
        /// <summary>
        /// For an absent key, valueWhenNotFound decides, and true adds newValue under key.
        /// </summary>
        public bool ReplaceIf(TKey key, Predicate<TValue> pred, TValue newValue, bool valueWhenNotFound)
        {
            lock (SyncRoot)
            {
                bool success = _list.ContainsKey(key) ? pred(_list[key]) : valueWhenNotFound;
                if (success)
                    _list[key] = newValue;
                return success;
            }
        }
        /// <summary>
        /// A snapshot taken under the lock; later changes don't reach the returned list.
        /// </summary>
        public List<TValue> CopyValues { get { lock (SyncRoot) return new List<TValue>(_list.Values); } }
        public ICollection<TValue> SyncValues { get { return _list.Values; } }//do not use
        #region FOREACH-hangers
        //usage: foreach(var x in _dictionary.LockedValues) ... the lock is held until the enumeration ends
        public IEnumerable<TKey> LockedKeys  { get  { lock (SyncRoot) foreach (var x in _list.Keys) yield return x; } }
        /// <summary>
        /// The lock is taken at the first MoveNext, not when the property is read. It is released
        /// when the loop ends or breaks, because foreach disposes the iterator, and other threads
        /// calling locked members block meanwhile.
        /// </summary>
        public IEnumerable<TValue> LockedValues { get  { lock (SyncRoot) foreach (var x in _list.Values) yield return x; } }                
        public IEnumerable<KeyValuePair<TKey, TValue>> LockedDictionary { get  { lock (SyncRoot) foreach (var pair in _list) yield return pair; } }
        #endregion
        
        //Additional API
        public List<TValue> ClearValues() { lock (SyncRoot) { var list = new List<TValue>(_list.Values); _list.Clear(); return list; } }
        /// <summary>
        /// The copy and the clear happen under one lock, so no locked call can add an entry between
        /// them and lose it.
        /// </summary>
        public Dictionary<TKey, TValue> ClearDictionary() { lock (SyncRoot) { var list = new Dictionary<TKey, TValue>(_list); _list.Clear(); return list; } }
        public Dictionary<TKey, TValue> CopyDictionary() { lock (SyncRoot) { return new Dictionary<TKey, TValue>(_list); } }
        /// <summary>
        /// Returns a snapshot of the keys, unlike the container's live Keys.
        /// </summary>
        public List<TKey> Keys { get { lock (SyncRoot) return new List<TKey>(_list.Keys); } }
        
        /// <summary>
        /// Each entry becomes key:value followed by a newline.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            lock(SyncRoot)
                foreach (var pair in _list)
                    sb.AppendFormat("{0}:{1}\n", pair.Key, pair.Value);
            return sb.ToString();
        }

        /// <summary>
        /// action runs while the lock is held. It may call this object's members on the same
        /// thread, but changing the container mid-enumeration makes Dictionary's enumerator throw.
        /// </summary>
        public void ForEach(Action<KeyValuePair<TKey, TValue>> action) { lock(SyncRoot)foreach (var it in _list) action(it); }
        /// <summary>
        /// this[key] takes SyncRoot again on the same thread, which Monitor allows; an absent key
        /// passes default(TValue) to action.
        /// </summary>
        public void Execute(TKey key, Action<TValue> action) { lock(SyncRoot)action(this[key]); }
        public bool TryGetValue(TKey key, out TValue val) { lock (SyncRoot) return _list.TryGetValue(key, out val); } 
    }
}
