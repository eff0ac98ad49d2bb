namespace TORLAFEN
{
	/// <summary>
	/// Reading a missing key makes its value with the factory and stores it, all under SyncRoot, so
	/// later reads of that key give the same object.
	/// </summary>
	public class CreatingSafeDictionary<TKey, T> : SafeDictionary<TKey, T>
	{
		private readonly Func<TKey, T> _create;
		public CreatingSafeDictionary(Func<TKey, T> create)
		{
			_create = create;
		}
		public new T this[TKey key]
		{
			get
			{
				lock (SyncRoot)
				{
					T value;
					if (!_list.TryGetValue(key, out value))
					{
						value = _create(key);
						_list[key] = value;
					}
					return value;
				}
			}
			set { base[key] = value; }
		}
	}
}
