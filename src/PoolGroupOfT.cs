/*
 * Generic base for pool groups, indexing a list of pools; out-of-range indexes throw.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class PoolGroup<T> : MonoBehaviour where T : Component
{
	public List<T> pools;

	public int Count { get { return pools.Count; } }

	public T GetPoolByIndex(int index)
	{
		return pools[index];
	}
}
