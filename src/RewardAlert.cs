/*
 * Alert that shows a message together with an item's sprites and keeps that item for readers of
 * ItemData.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardAlert : BaseAlert
{
    [SerializeField] protected DataItem dataItem;
    [SerializeField] protected Image[] itemImgs;
    [SerializeField] protected Image itemBoundary;
    [SerializeField] protected Text itemInfoText;
    public DataItem ItemData
    {
        get
        {
            return dataItem;
        }
    }

    public override void InitAlert(string message, DataItem dataItem)
    {
        this.dataItem = dataItem;
        alertText.text = message;
        UpdateImageUI();
    }

    /// <summary>
    /// Image slots up to the item's sprite count get its sprites. Later slots are hidden: 3 images
    /// and 1 sprite fill image 0 and hide images 1 and 2.
    /// </summary>
    private void UpdateImageUI()
    {
        for(int i = 0; i < itemImgs.Length; i++)
        {
            if(i < dataItem.ItemSprites.Length)
            {
                itemImgs[i].sprite = dataItem.ItemSprites[i];
            }
            else
            {
                itemImgs[i].gameObject.SetActive(false);
            }
        }
    }

    #region UnityBuildIns
    public override void OnClickBtnOnAlert()
    {
        base.OnClickBtnOnAlert();
    }
    #endregion
}
