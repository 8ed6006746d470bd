/*
 * When the asset bundle manager exists and names are listed, creates each named object from the
 * "prefabs" bundle under this transform, sets it to isActiveInAwake and appends it to prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabFromBundle : MonoBehaviour
{
	public bool isActiveInAwake;
	public List<string> prefabNames;
	public List<GameObject> prefabs;

	private void Awake()
	{
		if(!AssetBundleManager.Instance)
		{
			return;
		}
		if (prefabNames.Count < 1)
		{
			return;
		}

		for (int index = 0; index < prefabNames.Count; index++)
		{
			GameObject go = AssetBundleManager.Instance.CreateManagedObjByName(prefabNames[index], "prefabs", transform);
			go.SetActive(isActiveInAwake);
			prefabs.Add(go);
		}
	}
}
