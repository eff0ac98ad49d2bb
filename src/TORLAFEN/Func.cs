
/*
 * Declares TORLAFEN's own Func delegates, taking no argument or one.
 */
namespace TORLAFEN
{
    public delegate TResult Func<TResult>();

    public delegate TResult Func<T, TResult>( T arg );
}
