/*
 * An already sorted sequence that can take one more sort key, with its own comparer and direction.
 */
using System.Collections.Generic;

namespace TORLAFEN
{
    public interface IOrderedEnumerable<TElement> : IEnumerable<TElement>
    {
        IOrderedEnumerable<TElement> CreateOrderedEnumerable<TKey>( Func<TElement, TKey> keySelector, IComparer<TKey> comparer,
                                                                    bool descending );
    }
}
