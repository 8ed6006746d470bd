/*
 * A shop button for a DataItem that shows one price button matching how the item is paid: coin,
 * dia, cash or ads. InitBtn stores the item and calls UpdateUI. The overrides here fill the title
 * and detail text and choose the price button, and they ignore the color argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoodsBtnInShop : ItemBtnInShop
{
    private const string cashFormat = "$ {0}";
    private const string diaFormat = "{0} DIA";

    [SerializeField] BtnPriceView coinBuyObj;
    [SerializeField] BtnPriceView diaBuyObj;
    [SerializeField] BtnPriceView adsBtnObj;
    [SerializeField] Text diaText;


    public override void InitBtn(DataItem data)
    {
        this.itemData = data;
        UpdateUI();
    }

    protected override void UpdateBtnUI(Color backgroundColor)
    {
        InitButtonByType();
    }

    protected override void UpdateTitleAndDetailTextUI()
    {
        titleText.text = itemData.itemName;
        detailText.text = itemData.itemInfoString;
    }


    private void InitButtonByType()
    {
        // Coin-and-lottery and dia-and-lottery items are priced as plain coin or dia, the same
        // choice GoodsAlert makes.
        BuyType buyTypeToUse = itemData.IsPayWithCoinAndLottery ? BuyType.Coin :
            itemData.IsPayWithDiaAndLottery ? BuyType.Dia :
            itemData.buyType;

        switch (buyTypeToUse)
        {
            case BuyType.Coin:
                adsBtnObj.gameObject.SetActive(false);
                diaBuyObj.gameObject.SetActive(false);
                coinBuyObj.gameObject.SetActive(true);
                coinBuyObj.UpdatePriceView(itemData.needValue);
                break;
            case BuyType.Ads:
                adsBtnObj.gameObject.SetActive(true);
                coinBuyObj.gameObject.SetActive(false);
                diaBuyObj.gameObject.SetActive(false);
                break;
            // Cash reuses the coin price button, which shows the store's localized price string
            // for itemKey instead of a number.
            case BuyType.Cash:
                adsBtnObj.gameObject.SetActive(false);
                diaBuyObj.gameObject.SetActive(false);
                coinBuyObj.gameObject.SetActive(true);
                coinBuyObj.UpdatePriceView(IAPManager.GetLocalPriceString(itemData.itemKey));
                break;
            case BuyType.Dia:
                adsBtnObj.gameObject.SetActive(false);
                diaBuyObj.gameObject.SetActive(true);
                coinBuyObj.gameObject.SetActive(false);
                diaBuyObj.UpdatePriceView(itemData.needValue.ToString("N0"));
                break;
            // Quest and Lottery change no button, so whichever buttons were active before stay as
            // they were.
            case BuyType.Quest:
                break;
            case BuyType.Lottery:
                break;
        }
    }
}
