/*
 * Pool of BaseBullet objects; renames itself after its prefab only when the flag is ticked.
 */
using UnityEngine;

public class BulletPool : GenericObjectPool<BaseBullet>
{
	[SerializeField]
	private bool nameChangeAsBullet = false;

	private void OnValidate()
	{
		if (poolingPrefab != null && nameChangeAsBullet)
		{
			gameObject.name = poolingPrefab.name + "Pool";
			// Reset after one rename.
			nameChangeAsBullet = false;
		}
	}
}
