
/*
 * Contract for storing an object by its type T and getting it back by T.
 */
namespace BRIRETO.CommLib
{
    public interface IContainer
    {
        T Get<T>();
        void Register<T>(T obj);
    }
}
