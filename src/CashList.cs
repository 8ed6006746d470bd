/*
 * Shows one cash-shop entry: a tinted border, up to itemImgs.Length item sprites, and either a get
 * label for an item not yet owned or a level line with the upgrade amount for an owned one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CashList : MonoBehaviour
{
    public Image boundaryImg;
    public Image[] itemImgs;

    public Text levelText;
    public Text contentText;

    private const string GetFormat = "<color=green>GET</color>";
    private const string LevelFormat = "Lv. {0} ▶\uFE0E <color=green>{1}</color>";
    private const string ContentFormat = "{0}\n<color=green>UPGRADE +{1}</color>";


    public void InitItemData(DataCash cashData, DataWeaponItem itemData, Color mainColor)
    {
        boundaryImg.color = mainColor;

        // Fills image slots in order and shows them; slots beyond the item's sprites are hidden.
        for (int i = 0; i < itemImgs.Length; i++)
        {
            if (i >= itemData.ItemSprites.Length)
            {
                itemImgs[i].gameObject.SetActive(false);
                continue;
            }

            itemImgs[i].gameObject.SetActive(true);
            itemImgs[i].sprite = itemData.ItemSprites[i];
        }


        if (!itemData.isHave)
        {
            levelText.text = GetFormat;
            contentText.text = itemData.itemName;
        }
        else
        {
            // For an owned item at level 3 with levelUpCount 2, the line shows level 3 and a green
            // 2. Both lines show levelUpCount itself, not a computed new level.
            levelText.text = string.Format(LevelFormat, itemData.itemLevel, cashData.levelUpCount);
            contentText.text = string.Format(ContentFormat, itemData.itemName, cashData.levelUpCount);
        }



    }
}
