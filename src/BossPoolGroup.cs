/*
 * Collects BossPool children into its list when the list is empty.
 */
using System;
using System.Linq;
using UnityEngine;

public class BossPoolGroup : PoolGroup<BossPool>
{
	private void OnValidate()
	{
		if (pools.Count < 1)
		{
			pools = GetComponentsInChildren<BossPool>().ToList();
		}
	}
}
