/*
 * Wraps any value in a Maybe; a null reference becomes an empty one.
 */
namespace BRIRETO.CommLib
{
    public static class ObjectExtensions
    {
        public static Maybe<T> ToMaybe<T>( this T item )
        {
            return new Maybe<T>( item );
        }
    }
}
