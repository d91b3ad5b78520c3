using System;
using System.Collections.Generic;

namespace JalneRen
{
	/// <summary>
	/// Recycles objects instead of creating them anew. objects holds the ones handed out and not yet
	/// put back, in the order they were handed out; new ones are made by the factory only when no
	/// spare is left. The size is the number expected in use at once.
	/// </summary>
	public class ObjectPool<T>
	{
		public List<T> objects;

		private Stack<T> _spare;
		private Func<T> _create;

		public ObjectPool(Func<T> create, int size)
		{
			_create = create;
			objects = new List<T>(size);
			_spare = new Stack<T>(size);
		}

		public T GetObject()
		{
			T obj = _spare.Count > 0 ? _spare.Pop() : _create();
			objects.Add(obj);
			return obj;
		}

		public void PutObject(T obj)
		{
			if (objects.Remove(obj))
				_spare.Push(obj);
		}
	}
}
