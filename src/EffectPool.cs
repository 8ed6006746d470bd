/*
 * Pool of EffectController objects that can rename itself after its prefab once, in the editor.
 */
using UnityEngine;

public class EffectPool : GenericObjectPool<EffectController>
{
	[SerializeField]
	private bool nameChangeAsEffectName = true;

	private void OnValidate ()
	{
		if (poolingPrefab != null && nameChangeAsEffectName)
		{
			gameObject.name = poolingPrefab.name + "Pool";
			// Clearing the flag stops later renames.
			nameChangeAsEffectName = false;
		}
	}
}
