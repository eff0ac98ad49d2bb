/*
 * Guards a BitArray so each read and write locks on the array instance itself. The copy
 * constructor builds a separate BitArray from the other instance's bits.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace TORLAFEN
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SafeBitArray
    {
        readonly protected BitArray Array;
        public SafeBitArray(int length) { Array = new BitArray(length); }
        public SafeBitArray(SafeBitArray other) { Array = new BitArray(other.Array); }
        /// <summary>
        /// Routes through Get and Set, so indexer access locks too.
        /// </summary>
        public bool this[int index]{
            get{ return Get(index); }
            set{ Set(index, value); }
        }
        public int Count { get { lock (Array)return Array.Count; } }
        public bool Get(int index){ lock (Array) return Array.Get(index); }
        public void Set(int index, bool value) { lock (Array) Array.Set(index, value); }
        public void SetAll(bool value) { lock (Array) Array.SetAll(value); }
    }
}
