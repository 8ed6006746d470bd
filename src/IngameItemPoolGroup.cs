/*
 * Pool group that, in the editor, fills an empty pool list from child item pools.
 */
using System.Linq;
using AlsaVo;
using UnityEngine;

public class IngameItemPoolGroup : PoolGroup<IngameItemPool>
{
	void OnValidate()
	{
		if (pools.Count < 1)
		{
			pools = GetComponentsInChildren<IngameItemPool>().ToList();
		}
	}
}
