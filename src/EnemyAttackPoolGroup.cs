/*
 * Collects EnemyAttackPool children in the editor when the list is empty.
 */
using System;
using System.Linq;
using UnityEngine;

public class EnemyAttackPoolGroup : PoolGroup<EnemyAttackPool> 
{
	private void OnValidate()
	{
		if (pools.Count < 1)
		{
			pools = GetComponentsInChildren<EnemyAttackPool>().ToList();
		}
	}
}
