/*
 * Fills a slot's image array from a DataItem's sprites, showing one image per sprite and hiding
 * the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageGroupInSlot : MonoBehaviour
{
    [SerializeField]
    private Image[] itemImgs;

    public virtual void UpdateUI(DataItem dataItem)
    {
        // For the None and None2 item types, every image is hidden and no sprite is assigned.
        if (dataItem.itemType.Equals(ItemType.None) || dataItem.itemType.Equals(ItemType.None2))
        {
            for (int i = 0; i < itemImgs.Length; i++)
            {
                itemImgs[i].gameObject.SetActive(false);
            }
            return;
        }

        for (int i = 0; i < itemImgs.Length; i++)
        {
            // Sprites beyond the length of itemImgs are ignored.
            if (i < dataItem.ItemSprites.Length)
            {
                itemImgs[i].sprite = dataItem.ItemSprites[i];
                itemImgs[i].gameObject.SetActive(true);
            }
            else
            {
                itemImgs[i].gameObject.SetActive(false);
            }
        }
    }
}
