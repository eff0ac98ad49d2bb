/*
 * Maps int keys to values by keeping a list of non-overlapping inclusive ranges sorted by start,
 * with one value per range. IndexOf binary-searches the range starts and then checks whether the
 * preceding range covers the key. Its result is either a range index or the complement of an
 * insertion point, and Add, Contains, the indexer and TryGet all rely on it. Add keeps runs of
 * consecutive keys with equal values together by growing, shrinking or splitting ranges.
 */
using System;
using System.Collections.Generic;

namespace TORLAFEN
{
    public class RangeMap<T>
    {
        /// <summary>
        /// Kept sorted by StartRange with no two ranges overlapping; the BinarySearch in IndexOf
        /// depends on both.
        /// </summary>
        readonly List<Range> _list = new List<Range>();
        public void Add(int key, T value)
        {
            int index = 0;
            Range tr;
            // With an empty list index stays 0, so the first key goes in at the front as a
            // single-key range.
            if (_list.Count > 0)
            {
                index = IndexOf(key);
                if (index >= 0)
                {
                    Range range = _list[index];
                    // The key already holds this value, so nothing changes; this is the static
                    // object.Equals, so two nulls match.
                    if (Equals(range.Value, value))
                        return;
                    // A one-key range can take the new value in place without restructuring.
                    if (range.StartRange == range.EndRange)
                    {
                        range.Value = value;
                        return;
                    }
                    // The range gives up its first key and the new single-key range is inserted at
                    // index, before it: 3-9 with key 3 becomes 3-3 followed by 4-9.
                    if (key == range.StartRange)
                    {
                        range.StartRange += 1;
                    }
                    else if (key == range.EndRange)
                    {
                        // The range loses its last key and index moves past it, so 3-9 with key 9
                        // becomes 3-8 followed by 9-9.
                        range.EndRange -= 1;
                        index += 1;
                    }
                    else
                    {
                        // Splitting the middle, e.g. range 3-9 with key 5: it shrinks to 3-4 and
                        // 6-9 goes in after it at index+1; the key's own range 5 is then inserted
                        // at that same index, so it lands between them.
                        int end = range.EndRange;
                        range.EndRange = key - 1;
                        tr = new Range
                        {
                            StartRange = key + 1,
                            EndRange = end,
                            Value = range.Value,
                        };
                        index += 1;
                        _list.Insert(index, tr);
                    }
                }
                else
                {
                    // The key falls in a gap, and ~index recovers the insertion point. A neighbour
                    // with the same value is grown instead of adding an entry: 3-4 holding v plus
                    // key 5 with v gives 3-5. The left neighbour is tried first and the method
                    // returns as soon as one neighbour grows.
                    index = ~index;
                    if (index > 0)
                    {
                        tr = _list[index - 1];
                        if (tr.EndRange == key - 1 && Equals(tr.Value, value))
                        {
                            tr.EndRange = key;
                            return;
                        }
                    }
                    // A right neighbour starting at key+1 with the same value is grown downward,
                    // so 6-9 becomes 5-9.
                    if (index < _list.Count)
                    {
                        tr = _list[index];
                        if (tr.StartRange == key + 1 && Equals(tr.Value, value))
                        {
                            tr.StartRange = key;
                            return;
                        }
                    }
                }
            }
            // Reached for an empty list, for a gap with no matching neighbour, or after a range
            // was shrunk or split; index is the position that keeps the list ordered.
            tr = new Range
            {
                StartRange = key,
                EndRange = key,
                Value = value,
            };
            _list.Insert(index, tr);
        }
        /// <summary>
        /// Returns the index of the range containing key, or a negative value whose complement is
        /// the insertion point. With 3-9 and 12-12: key 5 gives BinarySearch ~1, range 3-9 covers
        /// 5, so the result is 0; key 10 is past 9, so the result is ~1 (-2).
        /// </summary>
        int IndexOf(int key)
        {
            // The probe only needs StartRange because CompareTo looks at nothing else.
            Range t = new Range() { StartRange = key };
            int i = _list.BinarySearch(t);
            if (i >= 0)
                return i;
            i = ~i;
            if (i > 0)
            {
                Range tr = _list[i - 1];
                if (key <= tr.EndRange)
                    return i - 1;
            }
            return ~i;
        }
        public bool Contains(int key) { return IndexOf(key) >= 0; }
        public T this[int key]
        {
            get
            {
                int index = IndexOf(key);
                // Unmapped keys throw instead of returning default; TryGet is the non-throwing
                // read.
                if (index < 0)
                    throw new IndexOutOfRangeException();
                return _list[index].Value;
            }
            set
            {
                // Assigning goes through Add, so it can split or grow ranges.
                Add(key, value);
            }
        }
        public bool TryGet(int key, out T value)
        {
            value = default(T);
            int index = IndexOf(key);
            if (index < 0)
                return false;
            value = _list[index].Value;
            return true;
        }

        public override string ToString() { return string.Join("\n", _list.ConvertAll(x => x.ToString()).ToArray()); }
        internal class Range : IComparable<Range>
        {
            public int StartRange;
            public int EndRange;
            public T Value;

            public override string ToString() { return string.Format("{0}-{1}, {2}", StartRange, EndRange, Value); }

            /// <summary>
            /// Orders by start only, which is all IndexOf's BinarySearch needs while ranges don't
            /// overlap.
            /// </summary>
            public int CompareTo(Range other)
            {
                return StartRange.CompareTo(other.StartRange);
            }
        }
    }

}
