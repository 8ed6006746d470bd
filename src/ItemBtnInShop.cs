/*
 * A shop entry for one item. InitBtn stores the DataItem, routes the entry, info and buy buttons
 * to ShopManager, and draws the images, name, obtain counts, price, currency icon and sold-out
 * state. Start subscribes to the weapon-button update event so the entry redraws each time it is
 * posted, and fills the localized sold-out label. UpdateUI is the shared redraw path, and
 * subclasses can override its steps.
 */
using AlsaVo;
using UnityEngine;
using UnityEngine.UI;


public class ItemBtnInShop : MonoBehaviour
{
    public DataItem itemData;
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    protected Text detailText;
    [SerializeField]
    private Button thisBtn;
    [SerializeField]
    private Button infoBtn;
    [SerializeField]
    private Image[] itemImgs;//0탄약 , 1무기
    [SerializeField]
    private Button buyBtn;

    [SerializeField]
    private Text btnTitleText;

    [SerializeField]
    private GameObject soldOutObj;

    [SerializeField]
    private Image imageRankIcon;

    [SerializeField]
    protected Text coinText;


    [SerializeField]
    private Text soulOutText;


    /// <summary>
    /// Only weapon items can be sold out; any other item type reports false.
    /// </summary>
    public bool IsSoldOut
    {
        get
        {
            if (itemData is DataWeaponItem)
            {
                return ((DataWeaponItem)itemData).IsSoldOut;
            }
            else
            {
                return false;
            }
        }
    }

    [SerializeField]
    private Image goodsImg;
    [Space]
    [SerializeField]
    private Sprite[] goodsSprites;
    protected void Start()
    {
        // UpdateUI reads itemData, so this listener relies on InitBtn having run before the event
        // is posted.
        EventManager.Instance.AddListener(ConstValue.EventWeaponBtnNeedToUpdate, new EventData(this.gameObject, (arg0) => {
            this.UpdateUI();
        }));
        UpdateTitleText();

    }

    public ItemType GetBtnType()
    {
        return itemData.itemType;
    }

    public bool IsHave()
    {
        return itemData.isHave;
    }

    #region UI 초기화
    public virtual void InitBtn(DataItem data)
    {
        this.itemData = data;
        // All three buttons lead to the same ShopManager call with this item.
        infoBtn.onClick.AddListener(OnClickBtnInShop);
        thisBtn.onClick.AddListener(OnClickBtnInShop);
        buyBtn.onClick.AddListener(OnClickBtnInShop);
        UpdateUI();

    }
    public bool isPayAble;
    private const string obtainCountFormat = "{0} / {1}";
    private const string coinFormat = "{0}coin";
    private const string cashFormat = "{0}Dia";

    /// <summary>
    /// Resets the buy label and the grade icon, then redraws the rest with the weapon background
    /// colour.
    /// </summary>
    public virtual void UpdateUI()
    {
        ItemType itemType = itemData.itemType;
        if (btnTitleText != null)
        {
            btnTitleText.text = ConstValue.buyStr;
        }

        if (imageRankIcon != null)
        {

            imageRankIcon.sprite = ColorSetting.GetRankSprite(itemData.grade);
        }
        UpdateAllUI(ColorSetting.weaponBackgroundColor);

    }
    protected virtual void UpdateAllUI(Color backGroundColor)
    {
        UpdateImageUI();
        UpdateTitleAndDetailTextUI();
        UpdateBtnUI(backGroundColor);
    }

    private void UpdateImageUI()
    {
        // Slots beyond the item's sprite count are hidden. With two slots and one sprite, slot 0
        // shows the sprite and slot 1 is turned off.
        for (int i = 0; i < this.itemImgs.Length; i++)
        {
            if (i < itemData.ItemSprites.Length)
            {
                itemImgs[i].gameObject.SetActive(true);
                itemImgs[i].sprite = itemData.ItemSprites[i];
            }
            else
            {
                itemImgs[i].gameObject.SetActive(false);
            }
        }
    }
    protected virtual void UpdateTitleAndDetailTextUI()
    {
        titleText.text = itemData.itemName;
        int obtainCount;
        int maxObtainCount;
        // For weapons the lottery share is removed from both counts. With 5 obtained (2 of them
        // from the lottery) and a max of 10 (4 of them lottery slots), the text shows "3 / 6".
        if(itemData is DataWeaponItem)
        {
            obtainCount = ((DataWeaponItem)itemData).currentObtainCount - ((DataWeaponItem)itemData).currentFromLotteryCount;
            maxObtainCount = ((DataWeaponItem)itemData).maxObtainCount - ((DataWeaponItem)itemData).lotteryCount;
        }
        else
        {
            obtainCount = itemData.currentObtainCount;
            maxObtainCount = itemData.maxObtainCount;
        }
        detailText.text = string.Format(obtainCountFormat, obtainCount, maxObtainCount);

    }
    protected virtual void UpdateBtnUI(Color backgroundColor)
    {
        // Requires itemData to be a DataWeaponItem; otherwise the as cast gives null, and the next
        // line reads from it.
        var weaponItem = itemData as DataWeaponItem;
        isPayAble = weaponItem.CanBuy();

        coinText.text = StringNumber.ToStringInt(weaponItem.needValue, true);
        // Coin plus lottery shows the coin icon first, then dia plus lottery shows the dia icon.
        // The item's own buyType is used only when neither applies.
        BuyType buyType = weaponItem.IsPayWithCoinAndLottery
                        ? BuyType.Coin
                        : weaponItem.IsPayWithDiaAndLottery
                            ? BuyType.Dia
                            : weaponItem.buyType;
        switch (buyType)
        {
            case BuyType.Coin:
                // goodsSprites is indexed by the BuyType value, so its order has to follow the
                // enum.
                goodsImg.sprite = goodsSprites[(int)BuyType.Coin];
                break;
            case BuyType.Dia:
                goodsImg.sprite = goodsSprites[(int)BuyType.Dia];
                break;
        }

        // A sold-out entry swaps the buy button for the sold-out marker.
        if (IsSoldOut)
        {
            soldOutObj.SetActive(true);
            buyBtn.gameObject.SetActive(false);


        }
        else
        {
            goodsImg.gameObject.SetActive(true);
            soldOutObj.SetActive(false);
            buyBtn.gameObject.SetActive(true);
        }

        // The price colour reflects the CanBuy result taken during this redraw.
        coinText.color = ColorSetting.GetBuyAbleTextColor(isPayAble);

        thisBtn.image.color = backgroundColor;
    }


    #endregion
    #region 아이템 수령 보유 및 보조기능
    public void OnClickBtnInShop()
    {
        ShopManager.Instance.OnClickBtn(itemData);
    }
    #endregion

    public int Compare(DataItem target)
    {
        return itemData.Compare(target);
    }

    #region 로컬라이징
    private void UpdateTitleText()
    {
        if (soulOutText != null)
        {
            soulOutText.text = AlsaVo.Language.Instance.Get("ConstValue", "soldOut");
        }
    }

    #endregion
}
