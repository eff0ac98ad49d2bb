
/*
 * Declares two parameterless delegates, one returning nothing, one returning TResult.
 */
namespace BRIRETO.CommLib
{
    public delegate void Net4Action();

    public delegate TResult MyFunc<TResult>();
}
