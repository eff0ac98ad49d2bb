/*
 * Stable multi-key sorting: OrderBy and OrderByDescending build a one-key node, ThenBy variants
 * add a node whose Parent is the earlier one, and enumeration turns that chain into linked sorters
 * from the first key to the last. Each enumeration copies the source into an array, computes every
 * key once per sorter, and quick-sorts an index map rather than the elements. A tie falls through
 * to the next key and finally to original position, so equal elements keep source order. Nothing
 * is read until enumeration, and every enumeration reads the source again.
 */
using System;
using System.Collections.Generic;

namespace TORLAFEN
{
    public static class OrderedEnumerable
    {
        public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(IEnumerable<TSource> source,
                                                                         Func<TSource, TKey> keySelector)
        {
            // A null comparer is replaced with Comparer<TKey>.Default by the node constructor.
            return new OrderedEnumerable<TSource, TKey>(source, keySelector, null, false);
        }

        public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>( IOrderedEnumerable<TSource> source,
                                                                     Func<TSource, TKey> keySelector)
        {
            return source.CreateOrderedEnumerable(keySelector, null, false);
        }

        public static IOrderedEnumerable<TSource> OrderByDescending<TSource, TKey>( IEnumerable<TSource> source,
                                                                                    Func<TSource, TKey> keySelector)
        {
            return new OrderedEnumerable<TSource, TKey>(source, keySelector, null, true);
        }

        public static IOrderedEnumerable<TSource> ThenByDescending<TSource, TKey>( IOrderedEnumerable<TSource> source,
                                                                                   Func<TSource, TKey> keySelector)
        {
            return source.CreateOrderedEnumerable(keySelector, null, true);
        }

        public static IOrderedEnumerable<TSource> OrderThenBy<TSource, TKey>(IEnumerable<TSource> source,
                                                                     Func<TSource, TKey> keySelector)
        {
            // The choice depends on the runtime type: a sequence already implementing
            // IOrderedEnumerable gains a secondary key, anything else is sorted from scratch, so
            // chaining two calls sorts by the first key, then the second.
            var ordenumerable = source as IOrderedEnumerable<TSource>;
            return ordenumerable == null ? OrderBy( source, keySelector) : ThenBy( ordenumerable, keySelector );
        }

        public static IOrderedEnumerable<TSource> OrderThenByDescending<TSource, TKey>(IEnumerable<TSource> source,
                                                                     Func<TSource, TKey> keySelector)
        {
            var ordenumerable = source as IOrderedEnumerable<TSource>;
            return ordenumerable == null ? OrderByDescending( source, keySelector) : ThenByDescending( ordenumerable, keySelector);
        }
    }
    /// <summary>
    /// Base node of an ordering chain; Source is the unsorted input shared by every node of one
    /// chain, and Parent is the ordering applied before this one, null for the primary key.
    /// </summary>
    internal abstract class OrderedEnumerable<TElement> : IOrderedEnumerable<TElement>
    {
        protected IEnumerable<TElement> Source;
        protected OrderedEnumerable<TElement> Parent;

        internal abstract EnumerableSorter<TElement> GetEnumerableSorter( EnumerableSorter<TElement> next );

        /// <summary>
        /// The body runs only when enumeration starts; asking the last node for its sorter lets
        /// GetEnumerableSorter climb the Parent links and return the primary-key sorter at the
        /// head.
        /// </summary>
        public IEnumerator<TElement> GetEnumerator()
        {
            var buffer = new Buffer<TElement>( Source );
            // An empty source yields nothing without building sorters or calling any key selector.
            if( buffer.Count <= 0 )
                yield break;

            var sorter = GetEnumerableSorter( null );
            // map[i] is the position in buffer.Items of the i-th element in sorted order; the
            // elements themselves are never moved.
            var map = sorter.Sort( buffer.Items, buffer.Count );

            for( var i = 0; i < buffer.Count; i++ )
                yield return buffer.Items[ map[ i ] ];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        IOrderedEnumerable<TElement> IOrderedEnumerable<TElement>.CreateOrderedEnumerable<TKey>( Func<TElement, TKey> keySelector,
                                                                                         IComparer<TKey> comparer,
                                                                                         bool descending )
        {
            // The new node sorts the original Source, not this node's output, and records this
            // node as Parent so that its key only breaks ties left by this one.
            return new OrderedEnumerable<TElement, TKey>( Source, keySelector, comparer, descending ) { Parent = this };
        }
    }

    internal class OrderedEnumerable<TElement, TKey> : OrderedEnumerable<TElement>
    {
        private readonly bool _descending;
        private readonly IComparer<TKey> _comparer;
        private readonly Func<TElement, TKey> _keySelector;

        internal OrderedEnumerable( IEnumerable<TElement> source, Func<TElement, TKey> keySelector, IComparer<TKey> comparer,
                                  bool descending )
        {
            Parent = null;
            Source = source;
            _keySelector = keySelector;
            _comparer = comparer ?? Comparer<TKey>.Default;
            _descending = descending;
        }

        internal override EnumerableSorter<TElement> GetEnumerableSorter( EnumerableSorter<TElement> next )
        {
            var sorter = new EnumerableSorter<TElement, TKey>( _keySelector, _comparer, _descending, next);
            // Sorters are built from the last key back to the first: for OrderBy(a).ThenBy(b), the
            // b node makes sorter b, the a node wraps it as sorter a with next b, and sorter a is
            // returned as the head.
            return Parent == null ? sorter : Parent.GetEnumerableSorter(sorter);
        }
    }

    /// <summary>
    /// One link per sort key; Sort is called on the head, which computes keys for the whole chain
    /// and compares through it.
    /// </summary>
    internal abstract class EnumerableSorter<TElement>
    {
        internal abstract void ComputeKeys( TElement[] elements, int count );
        internal abstract int CompareKeys( int index1, int index2 );

        internal int[] Sort( TElement[] elements, int count )
        {
            // Needs count of at least 1, which GetEnumerator ensures, because QuickSort reads a
            // pivot before it tests its range; for keys 3, 1, 2 the returned map is 1, 2, 0.
            var map = new int[ count ];
            ComputeKeys( elements, count );
            for( var i = 0; i < count; i++ )
                map[ i ] = i;

            QuickSort( map, 0, count - 1 );
            return map;
        }

        /// <summary>
        /// Hoare-style partitioning over positions in map, comparing the elements' precomputed keys
        /// instead of the elements.
        /// </summary>
        private void QuickSort( IList<int> map, int left, int right )
        {
            do
            {
                var i = left;
                var j = right;
                // The pivot is an element index taken from the middle of the range, not a key;
                // CompareKeys looks its key up.
                var x = map[ i + ( ( j - i ) >> 1 ) ];

                do
                {
                    // Scans from the left for an entry not below the pivot and from the right for
                    // one not above it; since CompareKeys returns 0 only for the same index, each
                    // scan stops at the pivot at the latest.
                    while( i < map.Count && CompareKeys( x, map[ i ] ) > 0 )
                        i++;

                    while( j >= 0 && CompareKeys( x, map[ j ] ) < 0 )
                        j--;

                    if( i > j )
                        break;

                    // Equal i and j means both scans stopped on the same entry, so there is
                    // nothing to swap and the pointers just move past it.
                    if( i < j )
                    {
                        var temp = map[ i ];
                        map[ i ] = map[ j ];
                        map[ j ] = temp;
                    }

                    i++;
                    j--;
                } while( i <= j );

                // Recurses into the smaller part and loops on the larger, which keeps recursion
                // depth near log2 of count even with poor pivots.
                if( j - left <= right - i )
                {
                    if( left < j )
                        QuickSort( map, left, j );

                    left = i;
                }
                else
                {
                    if( i < right )
                        QuickSort( map, i, right );

                    right = j;
                }
            } while( left < right );
        }
    }

    internal class EnumerableSorter<TElement, TKey> : EnumerableSorter<TElement>
    {
        private readonly Func<TElement, TKey> _keySelector;
        private readonly IComparer<TKey> _comparer;
        private readonly bool _descending;
        private readonly EnumerableSorter<TElement> _next;
        /// <summary>
        /// One key per original element position, filled by ComputeKeys; CompareKeys must not be
        /// called before ComputeKeys.
        /// </summary>
        private TKey[] _keys;

        internal EnumerableSorter( Func<TElement, TKey> keySelector, IComparer<TKey> comparer, bool descending,
                                   EnumerableSorter<TElement> next )
        {
            _keySelector = keySelector;
            _comparer = comparer;
            _descending = descending;
            _next = next;
        }

        internal override void ComputeKeys( TElement[] elements, int count )
        {
            // Each key is worked out once; the next sorter computes its own keys.
            _keys = new TKey[ count ];
            for( var i = 0; i < count; i++ )
                _keys[ i ] = _keySelector( elements[ i ] );

            if( _next != null )
                _next.ComputeKeys( elements, count );
        }

        internal override int CompareKeys( int index1, int index2 )
        {
            var c = _comparer.Compare( _keys[ index1 ], _keys[ index2 ] );
            // On a tie the next key decides; with no next key the source order stays.
            if( c == 0 )
                return _next == null ? index1 - index2 : _next.CompareKeys( index1, index2 );

            // Descending mirrors only the sign of a non-zero key comparison, giving -1 or 1;
            // position ties above still rise in source order, so descending stays stable. Keys 5
            // and 2 compare above 0, descending returns -1, and 5 comes first.
            return _descending ? ( c > 0 ? -1 : 1 ) : c;
        }
    }

    /// <summary>
    /// A one-time array copy of the source; Count holds the real element count, while Items can be
    /// longer than Count, or null when the source is empty.
    /// </summary>
    internal struct Buffer<TElement>
    {
        internal int Count;
        internal TElement[] Items;

        internal Buffer( IEnumerable<TElement> source )
        {
            var count = 0;
            TElement[] items = null;
            // An ICollection is copied at exact size in a single CopyTo; any other sequence is
            // read item by item into an array that starts at 4 slots and doubles to 8, 16 and so
            // on.
            var collection = source as ICollection<TElement>;
            if( collection != null )
            {
                count = collection.Count;
                if( count > 0 )
                {
                    items = new TElement[ count ];
                    collection.CopyTo( items, 0 );
                }
            }
            else
            {
                foreach( var item in source )
                {
                    if( items == null )
                        items = new TElement[ 4 ];
                    else if( items.Length == count )
                    {
                        // checked makes a doubling past int.MaxValue throw OverflowException
                        // instead of wrapping to a negative length.
                        var array = new TElement[ checked( count * 2 ) ];
                        Array.Copy( items, 0, array, 0, count );
                        items = array;
                    }

                    items[ count ] = item;
                    count++;
                }
            }

            Items = items;
            Count = count;
        }

        internal TElement[] ToArray()
        {
            if( Count == 0 )
                return new TElement[ 0 ];

            // When Items is exactly full the same array is returned, so the caller then shares it
            // with the buffer.
            if( Items.Length == Count )
                return Items;

            var array = new TElement[ Count ];
            Array.Copy( Items, 0, array, 0, Count );
            return array;
        }
    }
}
