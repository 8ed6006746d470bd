/*
 * Collects EnemyPool children in the editor when the list is empty.
 */
using System;
using System.Linq;
using UnityEngine;

public class EnemiesPoolGroup : PoolGroup<EnemyPool>
{
	private void OnValidate()
	{
		if(pools.Count < 1)
		{
			pools = GetComponentsInChildren<EnemyPool>().ToList();
		}
	}
}
