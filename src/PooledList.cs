using System.Collections.Generic;

/// <summary>
/// A List taken from a shared pool; ReturnToPool gives it back for the next ToPooledList.
/// </summary>
public class PooledList<T> : List<T> {

	private static Stack<PooledList<T>> pool = new Stack<PooledList<T>>();

	public static PooledList<T> Get() {
		lock (pool) {
			return pool.Count > 0 ? pool.Pop() : new PooledList<T>();
		}
	}

	/// <summary>
	/// The list is always emptied; clearItems is kept for callers that pass it.
	/// </summary>
	public void ReturnToPool(bool clearItems) {
		Clear();
		lock (pool) {
			pool.Push(this);
		}
	}

	public void ReturnToPool() {
		ReturnToPool(true);
	}
}

public static class PooledListExtensions {

	public static PooledList<T> ToPooledList<T>(this IEnumerable<T> items) {
		PooledList<T> list = PooledList<T>.Get();
		list.AddRange(items);
		return list;
	}
}
