/*
 * Pool of IngameBoss objects that can rename itself after its prefab once, in the editor.
 */
using UnityEngine;

public class BossPool : GenericObjectPool<IngameBoss>
{
	[SerializeField]
	private bool nameChangeAsPoolingObj = true;

	private void OnValidate ()
	{
		if (poolingPrefab != null && nameChangeAsPoolingObj)
		{
			gameObject.name = poolingPrefab.name + "Pool";
			// Clearing the flag stops later renames, so a manual rename is kept.
			nameChangeAsPoolingObj = false;
		}
	}
}
