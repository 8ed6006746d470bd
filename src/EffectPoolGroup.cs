/*
 * Collects EffectPool children in the editor when the list is empty.
 */
using System;
using System.Linq;
using UnityEngine;

public class EffectPoolGroup : PoolGroup<EffectPool>
{
	private void OnValidate ()
	{
		if (pools.Count < 1 )
		{
			pools = GetComponentsInChildren<EffectPool>().ToList();
		}
	}
}
