using System.Collections.Generic;

namespace JalneRen
{
	/// <summary>
	/// A weighted shuffle bag: each value goes in as many times as its weight. Next draws at random
	/// without putting back; once every item has been drawn the bag is full again.
	/// </summary>
	public class ShuffleBag<T>
	{
		private List<T> _items = new List<T>();
		private int _left = 0;

		public void Add(T value, int weight)
		{
			for (int i = 0; i < weight; i++)
			{
				_items.Add(value);
			}
			_left = _items.Count;
		}

		public T Next()
		{
			if (_left <= 0)
			{
				_left = _items.Count;
			}
			// Drawn items are swapped to the end, past _left, until the bag refills.
			int idx = NMRandom.Int(_left);
			_left--;
			T value = _items[idx];
			_items[idx] = _items[_left];
			_items[_left] = value;
			return value;
		}

		public int Size()
		{
			return _items.Count;
		}

		public void Clear()
		{
			_items.Clear();
			_left = 0;
		}
	}
}
