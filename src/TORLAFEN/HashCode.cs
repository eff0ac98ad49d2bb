/*
 * Folds hash codes as result * 23 + hash from a seed of 17; nulls are skipped when ingoreNulls is
 * true, otherwise they add 0 but still multiply, so (null, x) and (x) differ.
 */
namespace TORLAFEN
{
    public static class HashCode
    {
        public static int Generate( bool ingoreNulls = true, params object[] objs )
        {
            var result = 17;
            foreach( var o in objs )
                if( !ingoreNulls || o != null )
                    result = result * 23 + ( o == null ? 0 : o.GetHashCode() );

            return result;
        }
    }
}
