/*
 * Describes one shop item as a ScriptableObject asset and holds its purchase rules. Prices live in
 * needCoinForBuyArray and needDiaForBuyArray, and the single-price properties read the first entry
 * of each. needValue picks the price that matches buyType. CanBuy checks that price against
 * TankManager's coin or dia balance. BuyProcess spends it and calls RewardProcess, which hands the
 * item to ShopManager. Lottery items are paid in dia when a dia price array is filled, otherwise
 * in coin. Compare orders items for sorting, and the JSON methods round-trip the public fields
 * through JsonUtility.
 */
using UnityEngine;
using AlsaVo;
using UnityEngine.Events;

[System.Serializable]
[CreateAssetMenu(menuName = "Data/Item")]
public class DataItem : ScriptableObject
{
    public string itemKey = "itemKey";

    public string itemNameKey = "itemName";
    public string itemInfoKey = "itemName";

    private const string itemNameTag = "TankItem";
    private const string itemInfoTag = "TankItemInfo";

    public int itemIndex;
    public ItemType itemType;

    public BuyType buyType;
    public BuyType pastBuyType;
    public int addGoodValue;
    public Sprite[] itemSprites;

    public double[] needCoinForBuyArray;
    public int[] needDiaForBuyArray;
    public int lotteryCount;

    public int grade;

    public virtual string itemName {
        get { return AlsaVo.Language.Instance.Get(itemNameTag, itemNameKey); }
    }
    public virtual string itemInfoString {
        get { return AlsaVo.Language.Instance.Get(itemInfoTag, itemNameKey); }
    }

    /// <summary>
    /// True for the direct buy types Coin, Dia, Cash and Ads, and for Lottery only when it has a
    /// coin or dia price; Quest and any other type count as not sold.
    /// </summary>
    public bool IsSellInShop
    {
        get
        {
            bool rst = false;
            if (buyType == BuyType.Coin || buyType == BuyType.Dia || buyType == BuyType.Cash || buyType == BuyType.Ads || IsPayWithDiaAndLottery || IsPayWithCoinAndLottery)
            {
                rst = true;
            }
            return rst;
        }
    }

    public string GetJsonString()
    {
        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// Mixes the pricing and type fields by XOR from a fixed seed, so reordering prices leaves the
    /// result unchanged and two equal prices in one array cancel out. Coin prices are cast to int
    /// first, so 1.2 and 1.9 hash the same. itemKey, the name keys and the sprites take no part.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 23843235;
        hash = hash ^ addGoodValue;

        if (needCoinForBuyArray != null)
        {
            for (int i = 0; i < needCoinForBuyArray.Length; i++)
            {
                hash = hash ^ ((int)needCoinForBuyArray[i]).GetHashCode();
            }
        }
        if (needDiaForBuyArray != null)
        {
            for (int i = 0; i < needDiaForBuyArray.Length; i++)
            {
                hash = hash ^ needDiaForBuyArray[i].GetHashCode();
            }
        }
        hash = hash ^ lotteryCount;
        hash = hash ^ itemType.GetHashCode();
        hash = hash ^ buyType.GetHashCode();
        hash = hash ^ grade.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Both lottery flags can be true at once; CanBuy and BuyProcess test the dia flag first, so
    /// dia is charged in that case.
    /// </summary>
    public bool IsPayWithCoinAndLottery{
        get { return buyType.Equals(BuyType.Lottery) && (needCoinForBuyArray != null && needCoinForBuyArray.Length > 0); }
    }

    public bool IsPayWithDiaAndLottery
    {
        get { return buyType.Equals(BuyType.Lottery) && (needDiaForBuyArray != null && needDiaForBuyArray.Length > 0); }
    }


    /// <summary>
    /// Virtual so derived items can report a stored count; here it is fixed at 1, which makes
    /// isHave true.
    /// </summary>
    public virtual int currentObtainCount {
        get { return 1; }
    }

    public bool isHave
    {
        get { return currentObtainCount > 0; }
    }

    /// <summary>
    /// Counts one obtain per lottery draw and per price tier: lotteryCount 3 with two coin prices
    /// and no dia array gives 5.
    /// </summary>
    public int maxObtainCount
    {
        get
        {
            int maxCount = lotteryCount;
            if (needCoinForBuyArray != null)
            {
                maxCount += needCoinForBuyArray.Length;
            }
            if (needDiaForBuyArray != null)
            {
                maxCount += needDiaForBuyArray.Length;
            }
            return maxCount;
        }
    }

    public virtual Sprite[] ItemSprites
    {
        get { return itemSprites; }
    }

    /// <summary>
    /// Only the first price tier is used; a null or empty array gives 0.
    /// </summary>
    public virtual double needCoinForBuy
    {
        get
        {
            if(needCoinForBuyArray != null && needCoinForBuyArray.Length > 0)
            {
                return needCoinForBuyArray[0];
            }
            return 0f;
        }
    }
    public virtual int needDiaForBuy
    {
        get
        {
            if(needDiaForBuyArray != null && needDiaForBuyArray.Length > 0)
            {
                return needDiaForBuyArray[0];
            }
            return 0;
        }
    }

    /// <summary>
    /// Lottery returns the coin price when it is above 0, else the dia price, widened to double;
    /// any other buy type falls through to a fixed 111.
    /// </summary>
    public virtual double needValue {
        get
        {
            switch (buyType)
            {
                case BuyType.Coin:
                    return needCoinForBuy;
                case BuyType.Dia:
                    return needDiaForBuy;
                case BuyType.Lottery:
                    if(needCoinForBuy > 0)
                    {
                        return needCoinForBuy;
                    }
                    else
                    {
                        return needDiaForBuy;
                    }
            }
            return 111;
        }
    }

    /// <summary>
    /// Overwrites, on this existing instance, only the fields present in the JSON; GetJsonString
    /// produces the matching form.
    /// </summary>
    public void OverWriteByJsonStr(string jsonStr)
    {
        JsonUtility.FromJsonOverwrite(jsonStr, this);
    }

    public bool IsGoodsItem
    {
        get
        {
            return itemType.Equals(ItemType.Coin) || itemType.Equals(ItemType.Cash) || itemType.Equals(ItemType.Treasure) || itemType.Equals(ItemType.Ads) || itemType.Equals(ItemType.Dia) || itemType.Equals(ItemType.Ticket) || itemType.Equals(ItemType.RankBattle);
        }
    }

    /// <summary>
    /// Ads, Cash and Quest need no balance, so they always pass. A Lottery item with neither price
    /// array filled can't be bought.
    /// </summary>
    public virtual bool CanBuy()
    {
        switch (buyType)
        {
            case BuyType.Coin:
                return TankManager.Instance.Coin >= needValue;
            case BuyType.Dia:
                return TankManager.Instance.Dia >= needValue;
            case BuyType.Ads:
                return true;
            case BuyType.Cash:
                return true;
            case BuyType.Lottery:
                if (IsPayWithDiaAndLottery)
                {
                    return TankManager.Instance.Dia >= needDiaForBuy;
                }
                if (IsPayWithCoinAndLottery)
                {
                    return TankManager.Instance.Coin >= needValue;
                }
                return false;
            case BuyType.Quest:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true as soon as CanBuy passes, before any reward for Ads or Cash. The Ads reward and
    /// its alert run only inside the rewarded-video callback. Cash only starts an IAP purchase for
    /// itemKey, without calling RewardProcess here. Quest passes CanBuy but does nothing in this
    /// switch.
    /// </summary>
    public virtual bool BuyProcess()
    {
        if (CanBuy())
        {
            switch (buyType)
            {
                case BuyType.Coin:
                    TankManager.Instance.SpendCoin(needValue);
                    RewardProcess();
                    break;
                case BuyType.Dia:
                    // Dia prices are stored as int and only widened by needValue, so this cast
                    // gets the same amount back.
                    TankManager.Instance.SpendDia((int)needValue);
                    RewardProcess();
                    break;
                case BuyType.Ads:
                    AlsavoMopubManager.Instance.RvShow(
                        () =>
                        {
                            AlertManager.Instance.RewardAlert(ConstValue.adsRewardMsg, this);
                            RewardProcess();
                        });
                    break;
                case BuyType.Lottery:
                    if(IsPayWithDiaAndLottery)
                    {
                        TankManager.Instance.SpendDia(needDiaForBuy);
                        RewardProcess();
                    }
                    else if(IsPayWithCoinAndLottery)
                    {
                        TankManager.Instance.SpendCoin(needValue);
                        RewardProcess();
                    }
                    break;
                case BuyType.Cash:
                    IAPManager.Instance.BuyProductID(itemKey);
                    break;
                default:
                    break;
            }
            return true;
        }
        else
        {
            // On failure a message names the currency that was short; Cash and Quest show nothing.
            switch (buyType)
            {
                case BuyType.Coin:
                    MessageManager.Instance.Open(ConstValue.notEnoughCoinMsg, 3);
                    break;
                case BuyType.Dia:
                    MessageManager.Instance.Open(ConstValue.notEnoughDiaMsg, 3);
                    break;
                case BuyType.Lottery:
                    if (IsPayWithDiaAndLottery)
                    {
                        MessageManager.Instance.Open(ConstValue.notEnoughDiaMsg, 3);
                    }
                    else if (IsPayWithCoinAndLottery)
                    {
                        MessageManager.Instance.Open(ConstValue.notEnoughCoinMsg, 3);
                    }
                    break;
                case BuyType.Ads:
                    MessageManager.Instance.Open(ConstValue.noMoreAdsMsg, 3);
                    break;
                default:

                    break;
            }
            return false;

        }
    }

    public virtual bool CanPromotion()
    {
        return false;
    }

    /// <summary>
    /// Both flags pass unchanged to ShopManager.AddDataItem; by default a save is requested.
    /// </summary>
    public virtual void RewardProcess(bool isNeedSave = true, bool isNeedOnlyLocalSave = false)
    {
        ShopManager.Instance.AddDataItem(this, isNeedSave, isNeedOnlyLocalSave);
    }

    /// <summary>
    /// Returns a negative value when this item sorts before item. Ads items sort below everything
    /// else. Otherwise lower grade comes first. Within one grade, items with the same buy type are
    /// ordered by addGoodValue, and a Coin item comes before one of another type. Example: grade 2
    /// Coin against grade 2 Dia gives -1, and the reverse gives 1.
    /// </summary>
    public virtual int Compare(DataItem item)
    {
        if (buyType == BuyType.Ads)
        {
            // Two Ads items compare equal.
            return item.buyType == BuyType.Ads ? 0 : -1; // -1 is lowest grade
        }
        if (item.buyType == BuyType.Ads)
        {
            return 1;
        }

        if (grade.CompareTo(item.grade) == 0)
        {
            if (buyType.Equals(item.buyType))
            {
                return addGoodValue.CompareTo(item.addGoodValue);
            }
            else
            {
                if (buyType.Equals(BuyType.Coin))
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
        }
        return grade.CompareTo(item.grade);
    }
}
