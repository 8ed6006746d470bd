/*
 * Shows a purchase prompt for one DataItem. InitAlert stores the item, sets the message, shows the
 * price through GoodsView and fills the item images. Confirming the alert buys the stored item
 * through ShopManager before the base alert handling runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoodsAlert : BaseAlert
{
    [SerializeField] protected DataItem dataItem;
    [SerializeField] protected Image[] itemImgs;
    [SerializeField] protected Image itemBoundary;
    [SerializeField] private GoodsView goodsView;

    public DataItem ItemData => dataItem;

    [SerializeField]
    public override void InitAlert(string message, DataItem dataItem)
    {
        this.dataItem = dataItem;
        alertText.text = message;
        // Items paid with coin or dia plus lottery show that currency; all other items show their
        // own buyType.
        if (dataItem.IsPayWithCoinAndLottery)
        {
            goodsView.SetView(dataItem.needValue, BuyType.Coin,false);
        }
        else if (dataItem.IsPayWithDiaAndLottery)
        {
            goodsView.SetView(dataItem.needValue, BuyType.Dia, false);
        }
        else
        {
            goodsView.SetView(dataItem.needValue, dataItem.buyType, false);
        }
        
        UpdateImageUI();
    }

    private void UpdateImageUI()
    {
        for (int i = 0; i < itemImgs.Length; i++)
        {
            // Image slots beyond the item's sprite count are hidden, and this method never
            // re-activates the slots it shows.
            if (i < dataItem.ItemSprites.Length)
            {
                itemImgs[i].sprite = dataItem.ItemSprites[i];
            }
            else
            {
                itemImgs[i].gameObject.SetActive(false);
            }
        }
    }

    public override void OnClickBtnOnAlert()
    {
        ShopManager.Instance.BuyDataItem(dataItem);
        base.OnClickBtnOnAlert();
    }
}
