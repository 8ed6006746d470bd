/*
 * Holds one DataWeaponItem and exposes its sprites, index and name. SetItemData replaces the data,
 * and subclasses can override it to react to the change.
 */
using UnityEngine;

[System.Serializable]
public class Item : MonoBehaviour
{
    [SerializeField] protected DataWeaponItem data;

    public Sprite GetItemSpriteByIndex(int index = 0){
        // The index must be below GetCountOfSprites(), or the array access throws.
        return data.ItemSprites[index];
    }
    public int GetCountOfSprites()
    {
        return data.ItemSprites.Length;
    }

    public DataWeaponItem GetItemData()
    {
        return data;
    }

    public int GetItemIndex()
    {
        return data.itemIndex;
    }

    public string GetItemName()
    {
        return data.itemName;
    }

    public virtual void SetItemData(DataWeaponItem data)
    {
        this.data = data;
    }
}
