/*
 * Wraps an optional value: HasValue is set only when a non-null item is given, and reading Value
 * without one throws InvalidOperationException.
 */
namespace BRIRETO.CommLib
{
    public class Maybe<T>
    {
        public Maybe() { }
        public Maybe(T item)
        {
            _item = item;
            // A null item, or the parameterless constructor, leaves HasValue false, so new
            // Maybe<string>(null) acts like None; for a value type such as int every item counts,
            // 0 included.
            if (item != null)
                HasValue = true;
        }

        private readonly T _item;

        public static Maybe<T> None
        {
            get { return new Maybe<T>(); }
        }

        public T Value
        {
            get
            {
                if (HasValue)
                    return _item;
                throw new System.InvalidOperationException();
            }
        }

        public bool HasValue { get; private set; }
    }
}
