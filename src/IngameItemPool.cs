/*
 * Item pool whose editor flag renames the object after its prefab, then clears itself.
 */
using AlsaVo;
using UnityEngine;

public class IngameItemPool : GenericObjectPool<IngameItem>
{
	[SerializeField] bool nameChangeAsItem;
	void OnValidate()
	{
		if (nameChangeAsItem)
		{
			gameObject.name = poolingPrefab.name + "Pool";
			nameChangeAsItem = false;
		}
	}
}
