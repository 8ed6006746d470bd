/*
 * Runs the shop screen as a singleton. Once player data has loaded, Start builds one button per
 * weapon and goods item listed for sale, then closes the shop. The shop is open when its canvas is
 * enabled, while the menu group and the category grid are shown and hidden by animator clips and
 * read back through their canvas-group alpha. Choosing a category shows only the matching buttons,
 * sorts them and resets the scroll content, and the back button closes the innermost open layer. A
 * polling coroutine fades the scrollbar out when scrolling stops, and AddDataItem passes bought
 * goods to the tank, the weapon list or the tickets, saving only when asked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;
public partial class ShopManager : MonoBehaviour
{
    #region Singleton
    static ShopManager instance;
    public static ShopManager Instance { get { return instance; } }
    #endregion
    [SerializeField]
    Canvas cs;
    /// <summary>
    /// Filled only by CreateItemBtnFromArray; GetPayAbleItemAmount counts from this list.
    /// </summary>
    List<DataWeaponItem> weaponItemsInShop = new List<DataWeaponItem>();

    [SerializeField] ItemBtnInShop prefab;
    [SerializeField] GoodsBtnInShop goodsPrefab;
    /// <summary>
    /// Kept in the order set by Sort, which also sets the buttons' sibling order under the root.
    /// </summary>
    List<ItemBtnInShop> itemBtns = new List<ItemBtnInShop>();
    List<GoodsBtnInShop> goodsBtns = new List<GoodsBtnInShop>();

    [SerializeField] Transform itemBtnRootTrs;
    [SerializeField] RectTransform itemBtnRootRect;

    [SerializeField] CanvasGroup btnGroup;
    [SerializeField] Animator btnGroupAnim;

    [SerializeField] GameObject needInternetConnectionMsgObj;

    const string menuBtnIntro = "ShopBtnIntro";
    const string menuBtnOutro = "ShopOutro";

    [SerializeField] CanvasGroup shopBtnGroup;
    [SerializeField] Animator shopBtnGroupAnim;

    const string shopBtnintro = "ItemShopBtnIntro";
    const string shopBtnOutro = "ItemShopBtnOutro";

    btnInShopMenu[] btnInShops;

    Vector2 contentLastPos = Vector2.zero;

    /// <summary>
    /// Created on first use and reused by IeShopBtnRootPosTo.
    /// </summary>
    WaitForSecondsRealtime waitForBackPos;

    /// <summary>
    /// Handle to the scroll-polling coroutine, so ScrollBarValueCheck can restart it instead of
    /// running two.
    /// </summary>
    Coroutine checkScollMoveCor;

    [SerializeField] CanvasGroup scrollBarCg;
    [SerializeField] Scrollbar scrollbar;

    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;
    }

    private bool BtnGroupActive
    {
        // Visible means alpha above zero. The setter only starts a clip, so the getter still
        // reports the old state until the clip changes alpha.
        get { return btnGroup.alpha > 0; }
        set
        {
            // Button labels are refreshed on both show and hide.
            UpdateItemBtnInShopUI();
            if (value)
            {
                btnGroupAnim.Play(menuBtnIntro);

            }
            else
            {
                btnGroupAnim.Play(menuBtnOutro);
            }
        }
    }
    /// <summary>
    /// The category grid. The click-other event is posted only when the grid is shown.
    /// </summary>
    private bool ShopBtnGroupActive
    {
        get { return shopBtnGroup.alpha > 0; }
        set
        {
            // Category alert badges are refreshed on every show and hide.
            UpdateAlertInBtnUI();
            if (value)
            {
                EventManager.Instance.EventPost(ConstValue.EventClickOther, this);
                shopBtnGroupAnim.Play(shopBtnintro);
            }
            else
            {
                shopBtnGroupAnim.Play(shopBtnOutro);
            }
        }
    }

    public int GetPayAbleItemAmount(ItemType type)
    {
        // Counts shop weapons that can be bought and are not sold out, of the given type; All
        // counts every type. With two such main guns and one drone, MainGun gives 2 and All gives
        // 3.
        int returnValue = 0;

        for(int i=0;i<weaponItemsInShop.Count;i++)
        {
            if (weaponItemsInShop[i].CanBuy() && weaponItemsInShop[i].IsSoldOut == false)
            {
                if (weaponItemsInShop[i].itemType.Equals(type) || type.Equals(ItemType.All))
                    returnValue++;
            }
        }

        return returnValue;
    }
    
    public void UpdateAlertInBtnUI()
    {
        for(int i=0;i<btnInShops.Length;i++)
        {
            btnInShops[i].UpdateAlertUI();
        }
    }

    public void UpdateItemBtnInShopUI()
    {
        for(int i=0;i<itemBtns.Count;i++)
        {
            itemBtns[i].UpdateUI();
        }
    }

    private IEnumerator Start()
    {
        btnInShops = GetComponentsInChildren<btnInShopMenu>();
        // Creating the buttons needs the loaded weapon and treasure lists, so it waits until the
        // save manager reports that everything has loaded.
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
        CreateItemBtnInShop();
        // Closing here also sends both button groups into their hide clips.
        IsShopActive = false;
    }

    void CreateItemBtnInShop()
    {
        CreateItemBtnFromArray(PlayerDataSaveManager.Instance.allWeaponDatas);
        CreateGoodsItemBtnFromArray(PlayerDataSaveManager.Instance.treasureItems.ToArray());
    }
    void CreateItemBtnFromArray(DataItem[] dataItems)
    {
        for (int i = 0; i < dataItems.Length; i++)
        {
            DataItem item = dataItems[i];
            // Only items flagged for sale in the shop get a button; the rest are skipped.
            if (item.IsSellInShop)
            {
                var btn = Instantiate(prefab, itemBtnRootTrs);
                itemBtns.Add(btn);
                btn.InitBtn(item);
                weaponItemsInShop.Add(item as DataWeaponItem);
            }
        }
    }
    void CreateGoodsItemBtnFromArray(DataItem[] dataItems)
    {
        for(int i=0;i < dataItems.Length; i++)
        {
            DataItem item = dataItems[i];
            if (item.IsSellInShop)
            {
                // Goods buttons share the weapon buttons' root; the chosen category decides which
                // of them are visible.
                var btn = Instantiate(goodsPrefab, itemBtnRootTrs);
                goodsBtns.Add(btn);
                btn.InitBtn(item);
            }
        }
    }
    public void OnClickBackButton()
    {
        // The checks go from the topmost layer down, so one press closes only one thing: popup,
        // then alert, then lottery panel, then category grid, then the shop.
        if (PopUpManager.Instance.IsPopupOn())
        {
            PopUpManager.Instance.SetActivePopup(false);
        }
        else if (AlertManager.Instance.IsAnyAlertOn)
        {
            AlertManager.Instance.MakeSureOtehrAlertOff();
        }
        else if (LotteryManager.Instance.IsLotteryPanelOn)
        {
            // While the lottery panel is open, back closes the whole shop and not just the grid.
            ShopBtnGroupActive = false;
            BtnGroupActive = true;
            IsShopActive = false;
        }
        else if (ShopBtnGroupActive)
        {
            ShopBtnGroupActive = false;
            BtnGroupActive = true;
        }
        else if (IsShopActive)
        {
            IsShopActive = false;
        }
        else
        {
            // With nothing left to close, only the scrollbar polling restarts.
            ScrollBarValueCheck();
        }
    }

    IEnumerator IeShopBtnRootPosTo(Vector2 posTo)
    {
        if(waitForBackPos == null)
            waitForBackPos = new WaitForSecondsRealtime(0.2f);
        // The wait is in unscaled real time, so it is unaffected by Time.timeScale.
        yield return waitForBackPos;

        itemBtnRootRect.anchoredPosition = posTo;
    }
    /// <summary>
    /// One back closes the innermost layer, then the shop closes at once. Alerts and the category
    /// grid close through their clips on later frames, so a back repeated in this frame would find
    /// them still open.
    /// </summary>
    public void ExitShopRightNow()
    {
        if(IsShopActive == true)
        {
            OnClickBackButton();
            IsShopActive = false;
        }
    }

    public bool IsShopActive
    {
        // Whether the canvas is enabled is the only record of whether the shop is open.
        get { return cs.enabled; }
        set
        {
            cs.enabled = value;
            if (value)
            {
                // Opening always starts at the menu group with the category grid hidden.
                BtnGroupActive = true;
                ShopBtnGroupActive = false;
            }
            else
            {
                BtnGroupActive = false;
                ShopBtnGroupActive = false;
            }
        }
    }

    public void OnClickShopBtnInGroup(ItemType type)
    {
        int amount = 0;
        // The treasure category shows goods instead of weapons and needs a connection.
        if (type.Equals(ItemType.Treasure))
        {
            if (CheckNoInternetConnection() == true)
            {
                SetActiveNoConnectionMsg(true);
            }
            else
            {
                SetActiveNoConnectionMsg(false);
                for (int i = 0; i < goodsBtns.Count; i++)
                {
                    var btnType = goodsBtns[i].GetBtnType();
                    bool isActive = false;
                    // Coin, dia and ticket goods always show; rank-battle goods show only while
                    // the planet button is active in the hierarchy; goods of any other type stay
                    // hidden.
                    if (btnType.Equals(ItemType.Coin) ||
                    btnType.Equals(ItemType.Dia) ||
                    btnType.Equals(ItemType.Ticket))
                    {
                        isActive = true;
                    }
                    if(btnType.Equals(ItemType.RankBattle))
                    {
                        isActive = OtherButtonManager.Instance.planetBtn.gameObject.activeInHierarchy;
                    }
                    goodsBtns[i].gameObject.SetActive(isActive);
                    if (isActive)
                        amount++;
                }
                // Every weapon button is hidden, so only goods remain in the treasure view.
                for (int i = 0; i < itemBtns.Count; i++)
                {
                    itemBtns[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            SetActiveNoConnectionMsg(false);
            for (int i = 0; i < goodsBtns.Count; i++)
            {
                goodsBtns[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < itemBtns.Count; i++)
            {
                var btnType = itemBtns[i].GetBtnType();
                bool isActive = false;
                // In weapon categories, only buttons whose type matches exactly are shown.
                isActive = btnType.Equals(type);
                itemBtns[i].gameObject.SetActive(isActive);
                if (isActive)
                    amount++;
            }
        }

        // The switch to the grid happens in both branches, even while the no-connection message is
        // shown.
        BtnGroupActive = false;
        ShopBtnGroupActive = true;

        Sort();
        // More than four visible buttons pivot the content at its left edge so the list starts
        // from its first entry; four or fewer are centred. With 5 buttons pivot x is 0, with 3 it
        // is 0.5.
        itemBtnRootRect.pivot = new Vector2(amount > 4 ? 0 : 0.5f, 0.5f);
        // Resetting the position after the pivot change puts the list back at its start.
        itemBtnRootRect.anchoredPosition = Vector2.zero;
        ScrollBarValueCheck();
    }

    bool CheckNoInternetConnection()
    {
        return AlsaVo.Init.HasBeenUnconnected;
    }

    void SetActiveNoConnectionMsg(bool IsNoInternet)
    {
        needInternetConnectionMsgObj.SetActive(IsNoInternet);
        // The message and the button root are never shown together.
        itemBtnRootTrs.gameObject.SetActive(IsNoInternet == false);
        if (IsNoInternet == true)
        {
            needInternetConnectionMsgObj.GetComponent<Text>().text = ConstValue.NeedInternetConnection;
        }
    }

    public void OnClickBtn(DataItem data)
    {
        // Any type other than coin, dia, rank battle or ticket is treated as a weapon; the cast
        // throws if the data is not a DataWeaponItem.
        if (!data.itemType.Equals(ItemType.Coin)
            && !data.itemType.Equals(ItemType.Dia)
            && !data.itemType.Equals(ItemType.RankBattle)
            && !data.itemType.Equals(ItemType.Ticket))
        {
            PopUpManager.Instance.ShowPopUpForShopByWeaponItem((DataWeaponItem)data);
        }
        else
        {
            switch (data.itemType)
            {
                // Coin purchases go through a confirmation alert; dia, rank-battle and ticket
                // items are bought at once.
                case ItemType.Coin:
                    AlertManager.Instance.GoodsAlert(data.itemInfoString, data);
                    break;
                default:
                    data.BuyProcess();
                    break;
            }


        }
    }
    public void Sort()
    {
        // The order comes from each item's own Compare; SetSiblingIndex then makes the layout
        // follow the list, so list index 0 becomes the first child.
        itemBtns.Sort(Compare);
        for (int i = 0; i < itemBtns.Count; i++)
        {
            itemBtns[i].transform.SetSiblingIndex(i);
        }
        goodsBtns.Sort(Compare);
        for (int i = 0; i < goodsBtns.Count; i++)
        {
            goodsBtns[i].transform.SetSiblingIndex(i);
        }
    }
    public int Compare(ItemBtnInShop x, ItemBtnInShop y)
    {
        return x.itemData.Compare(y.itemData);
    }


    float lastValue = 0;
    /// <summary>
    /// Scrollbar alpha while the content is moving.
    /// </summary>
    float onTouchScrollAlpha = 0.5f;
    public void SetScrollBarAlpha()
    {
        float value = scrollbar.value;
        // A change under 0.01 since the last reading counts as stopped and starts a fade-out;
        // otherwise the bar shows at half alpha and any running fade is cancelled.
        if (Mathf.Abs(value - lastValue) < 0.01f)
        {
            if (scrollFadeCor != null)
            {
                StopCoroutine(scrollFadeCor);
            }
            scrollFadeCor = StartCoroutine(IeFadeOutScrollbar());
        }
        else
        {
            scrollBarCg.alpha = onTouchScrollAlpha;
            if (scrollFadeCor != null)
            {
                StopCoroutine(scrollFadeCor);
            }
        }
        // Kept for the next comparison; the polling coroutine reads and writes the same field.
        lastValue = value;
    }

    public void ScrollBarValueCheck()
    {
        // Restarting keeps at most one polling loop alive.
        if (checkScollMoveCor != null)
            StopCoroutine(checkScollMoveCor);
        checkScollMoveCor = StartCoroutine(IeOnScrollValueChanged());
    }

    IEnumerator IeOnScrollValueChanged()
    {
        // Polls every 0.2 seconds of scaled time while the category grid is visible; hiding the
        // grid ends the loop.
        WaitForSeconds waitForCheck = new WaitForSeconds(0.2f);
        yield return waitForCheck;
        while (shopBtnGroup.alpha > 0)
        {
            float value = scrollbar.value;
            if (Mathf.Abs(value - lastValue) < 0.01f)
            {
                // A fade starts only while the bar is still above 0.1 alpha, so a bar that is
                // already faded is not faded again on every poll.
                if (scrollBarCg.alpha > 0.1f)
                {


                    if (scrollFadeCor != null)
                    {
                        StopCoroutine(scrollFadeCor);
                    }
                    scrollFadeCor = StartCoroutine(IeFadeOutScrollbar());
                }
            }
            else
            {
                scrollBarCg.alpha = onTouchScrollAlpha;
                if (scrollFadeCor != null)
                {
                    StopCoroutine(scrollFadeCor);
                }
            }
            lastValue = value;

            yield return waitForCheck;
        }
        // Cleared so the handle does not point at a finished coroutine.
        checkScollMoveCor = null;
    }
    Coroutine scrollFadeCor;
    IEnumerator IeFadeOutScrollbar()
    {
        float nowTime = 0;
        float maxTime = 1.0f;
        float currentAlpha = scrollBarCg.alpha;
        // Stops after one second, at zero alpha, or when the grid hides; the bar is then set to 0
        // in every case.
        while (nowTime < maxTime && scrollBarCg.alpha > 0 && shopBtnGroup.alpha > 0)
        {
            // Lerping from the current value with a growing factor compounds each frame, so alpha
            // falls faster than linear: at t 0.5 a bar at 0.5 drops to 0.25.
            currentAlpha = Mathf.Lerp(currentAlpha, 0f, (nowTime / maxTime));
            scrollBarCg.alpha = currentAlpha;
            nowTime += Time.deltaTime;
            yield return null;
        }
        scrollBarCg.alpha = 0;


        scrollFadeCor = null;
    }
    public void AddDataItem(DataItem dataItem, bool isNeedSave = true, bool isOnlyLocalSave = false)
    {
        // Coin and dia go to the tank's currency totals, weapon types create a weapon button, and
        // tickets add themselves; any other type does nothing.
        if (dataItem.itemType.Equals(ItemType.Coin))
        {
            TankManager.Instance.AddCoin(dataItem.addGoodValue, isNeedSave);
        }
        else if (dataItem.itemType.Equals(ItemType.Dia))
        {
            TankManager.Instance.AddDia(dataItem.addGoodValue, isNeedSave, isOnlyLocalSave);
        }
        else if (dataItem.itemType.Equals(ItemType.MainGun)
            || dataItem.itemType.Equals(ItemType.SubGun)
            || dataItem.itemType.Equals(ItemType.Drone)
            || dataItem.itemType.Equals(ItemType.Tank)
            )
        {
            WeaponBtnManager.Instance.CreateWeaponBtnAndSort(dataItem as DataWeaponItem);
            // Saving happens only when isNeedSave is true; isOnlyLocalSave is passed through
            // unchanged.
            if (isNeedSave == true)
            {
                PlayerDataSaveManager.Instance.Save(isOnlyLocalSave, true);
            }
        }
        else if (dataItem.itemType.Equals(ItemType.Ticket))
        {
            (dataItem as DataPromotionTicket).Add();
            if (isNeedSave == true)
                PlayerDataSaveManager.Instance.Save(isOnlyLocalSave, true);
        }
        else if (dataItem.itemType.Equals(ItemType.RankBattle))
        {
            (dataItem as DataRankBattleTicket).Add();
            if (isNeedSave == true)
                PlayerDataSaveManager.Instance.Save(isOnlyLocalSave, true);
        }
    }

    public void BuyDataItem(DataItem dataItem)
    {
        dataItem.BuyProcess();
    }

    public void OnClickCheat()
    {
    }
}
