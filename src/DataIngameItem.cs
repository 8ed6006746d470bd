/*
 * A ScriptableObject that defines an in-game item. Each read of ItemInfo looks up the item's
 * description text in the language table, using itemInfoTag as the key.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "Data/IngameItem")]
public class DataIngameItem : ScriptableObject
{
	public IngameItemType type;
	public int index;
	public Sprite itemSprite;
	public int value;

	const string lanKey = "ingameItem";
	public string ItemInfo { 
		get {
			return AlsaVo.Language.Instance.Get(lanKey, itemInfoTag); 
		} 	
	}
	public string itemInfoTag = string.Empty;
	public int lifeTime = 5;
	public string colorKey = string.Empty;

	public override int GetHashCode()
	{
		// XOR makes this symmetric across fields, so value 1 with lifeTime 5 hashes the same as
		// value 5 with lifeTime 1.
		return 23843235 ^ value ^ lifeTime ^ index;
	}
}
