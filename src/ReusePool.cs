using System;
using System.Collections.Generic;

/// <summary>
/// Keeps released items for reuse; makes a new one with the factory when none is free.
/// </summary>
public class ReusePool<T>
{
	readonly Func<T> factory;
	readonly Stack<T> free = new Stack<T>();

	public ReusePool(Func<T> factory)
	{
		this.factory = factory;
	}

	public T AcquireReusable()
	{
		return free.Count > 0 ? free.Pop() : factory();
	}

	/// <summary>
	/// Puts the item back, calling PrepareForReuse first on an IReusable.
	/// </summary>
	public void ReleaseReusable(T item)
	{
		if (item is IReusable reusable)
			reusable.PrepareForReuse();
		free.Push(item);
	}
}
