/*
 * Gives CreatingSafeDictionary a factory that builds a new T with its parameterless constructor,
 * ignoring the key.
 */
namespace TORLAFEN
{
	public class SafeDefaultDictionary<TKey, T> : CreatingSafeDictionary<TKey, T> where T : new()
	{
		public SafeDefaultDictionary() : base(Create)
		{
		}
		static T Create(TKey key)
		{
		    return new T();
		}
	}
}
