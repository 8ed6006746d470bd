/*
 * Pool of IngameEnemy objects that can rename itself after its prefab once, in the editor.
 */
using UnityEngine;

public class EnemyPool : GenericObjectPool<IngameEnemy>
{
	[SerializeField]
	private bool nameChangeAsEnemyName = true;

	private void OnValidate ()
	{
		if (poolingPrefab != null && nameChangeAsEnemyName)
		{
			gameObject.name = poolingPrefab.name + "Pool";
			// Clearing the flag stops later renames.
			nameChangeAsEnemyName = false;
		}
	}
}
