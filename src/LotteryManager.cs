/*
 * Runs the diamond-paid lottery panel, in which the player opens slots until one item has shown up
 * three times and that item is then awarded. A try is set up in order: OnClickBuyLottery checks
 * the connection flag, the tutorial state and the diamond balance, then SetLotteryTryActive plays
 * the intro and InitRewardItmes fills rewardItemsDic with how many copies of each item may still
 * be drawn. Each OnClickLotterySlot draws one copy from that pool and counts it in opendItemsDic.
 * On a third match, IeGiveRewardToClient reveals the remaining slots, grants the item, adjusts the
 * saved LotteryRate and then offers a rebuy. The try count and rate are kept in the saved player
 * data rather than in this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PelranoScripts.UI;

/// <summary>
/// Scene-wide singleton; slots register themselves through AddLotterySlot and call back into
/// OnClickLotterySlot.
/// </summary>
public class LotteryManager : MonoBehaviour {
    private static LotteryManager instance;

    [SerializeField]
    private TicketViewSlot[] ticketViews;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text detailText;

    [SerializeField]
    private Button goLotteryBtn;
    [SerializeField]
    private Button backBtn;
    [SerializeField]
    private Text lotteryPriceText;

    /// <summary>
    /// Shown only while no try is running (SetLotteryTryActive sets it to the inverse), so
    /// OnClickBackBtn uses its state to tell the panel screen from an active try.
    /// </summary>
    public GameObject RewardBtnsObj;
    [SerializeField]
    private LotteryBtn btnPrefab;
    private List<LotteryBtn> lotteryBtns;

    [SerializeField]
    private Transform lotteryBtnRoot;

    public List<LotterySlot> lotterySlots;

    /// <summary>
    /// How many times each item has been revealed in the current try; reaching 3 for any item
    /// triggers the reward.
    /// </summary>
    private Dictionary<DataItem, int> opendItemsDic = new Dictionary<DataItem, int> ();
    /// <summary>
    /// Copies of each item still available to draw this try. Keys stay in the dictionary when their
    /// count reaches zero.
    /// </summary>
    private Dictionary<DataItem, int> rewardItemsDic = new Dictionary<DataItem, int> ();
    private ItemType[] uniqueTypes = { ItemType.Tank, ItemType.MainGun, ItemType.SubGun, ItemType.Drone };
    /// <summary>
    /// The promotion ticket picked for the current try. It is also the value returned when a draw
    /// or type lookup finds nothing.
    /// </summary>
    private DataItem otherReward;

    public static LotteryManager Instance {
        get { return instance; }
    }

    public Sprite unopendLotterySprite;
    public Sprite[] opendLotterySprites;
    private List<DataWeaponItem> uniqueItems;

    private WaitForSeconds waitForNextBtn;

    private void Awake () {
        // A second manager destroys its whole game object at once, so Instance keeps pointing at
        // the first one.
        if (instance) {
            DestroyImmediate (this.gameObject);
            return;
        }
        instance = this;
    }

    private const int lotteryMaxCountToGet = 3;
    private bool HasPaidForOpen = true;

    [SerializeField]
    private GameObject usedMarkObj;

    public int LotteryTryCount {
        get => PlayerDataSaveManager.Instance.PlayerData.LotteryTryCount;
        set => PlayerDataSaveManager.Instance.PlayerData.LotteryTryCount = value;
    }

    /// <summary>
    /// Percent chance, 0 to 100, that a try puts a not-yet-exhausted unique item into the pool as
    /// its winning item instead of the ticket.
    /// </summary>
    public int LotteryRate {
        get => PlayerDataSaveManager.Instance.PlayerData.LotteryRate;
        private set {
            // The clamp keeps the saved value inside the range that InitRewardItmes compares a
            // 0–100 roll against.
            value = Mathf.Clamp (value, 0, 100);
            PlayerDataSaveManager.Instance.PlayerData.LotteryRate = value;
        }
    }

    private bool hasRewardGet;
    /// <summary>
    /// True from the moment a reward is granted until the next InitRewardItmes. While it is set,
    /// further slot clicks are refused and the rebuy prompt is allowed.
    /// </summary>
    private bool HasRewardGet {
        get => hasRewardGet;
        set {
            hasRewardGet = value;
        }
    }

    private int DiaPriceForLottery {
        get {
            return 80;
        }
    }

    private int DiaPriceForRebuy {
        get {
            return 70;
        }
    }

    public bool IsLotteryPanelOn{
        get => canvas.enabled;
    }
    /// <summary>
    /// uniqueItems and lotteryBtns exist only after the save data has finished loading, so the
    /// button routines need this coroutine to have completed first.
    /// </summary>
    private IEnumerator Start () {
        yield return new WaitUntil (() => PlayerDataSaveManager.Instance.IsLoadAll);
        // Only weapons sold through the lottery and with a positive lotteryCount can become
        // special rewards.
        uniqueItems = PlayerDataSaveManager.Instance.allWeaponDatas.ToList ().
        FindAll (obj => obj.buyType.Equals (BuyType.Lottery) && obj.lotteryCount > 0);
        uniqueItems.Sort (Compare);
        lotteryBtns = new List<LotteryBtn> ();
        for (int i = 0; i < uniqueItems.Count; i++) {
            var addingBtn = Instantiate (btnPrefab, lotteryBtnRoot);
            lotteryBtns.Add (addingBtn);
            addingBtn.InitData (uniqueItems[i]);
        }
    }

    /// <summary>
    /// The arguments are swapped, so the sort runs in the reverse of DataWeaponItem's own ordering.
    /// </summary>
    public int Compare (DataWeaponItem x, DataWeaponItem y) {
        return y.Compare (x);
    }

    /// <summary>
    /// Staggers the button intro animations 0.1 s apart, including a wait before the first one. The
    /// WaitForSeconds is built once and reused.
    /// </summary>
    private IEnumerator IeBtnItroAnimPlay () {
        if (waitForNextBtn == null) {
            waitForNextBtn = new WaitForSeconds (0.1f);
        }
        for (int i = 0; i < lotteryBtns.Count; i++) {
            yield return waitForNextBtn;
            lotteryBtns[i].PlayIntroAnim ();
        }
    }

    private void UpdateAllBtns () {
        for (int i = 0; i < lotteryBtns.Count; i++) {
            lotteryBtns[i].UpdateUI ();
        }
        for (int i = 0; i < ticketViews.Length; i++) {
            ticketViews[i].UpdateAmount();
        }
    }
    public void PostClickOther(){
        EventManager.Instance.EventPost(ConstValue.EventClickOther);
    }
    private void PlayBtnsIntro () {
        StartCoroutine (IeBtnItroAnimPlay ());
    }

    public void OnClickLotteryBtnFromMain () {
        InitBtnPrice ();
        PostClickOther();
        canvas.enabled = true;
        PlayBtnsIntro ();
    }

    private void InitBtnPrice () {
        lotteryPriceText.text = DiaPriceForLottery.ToString ("N0");
    }

    /// <summary>
    /// When the tutorial panel is up, this does nothing. From the panel screen it closes the
    /// canvas. During a try it refuses to leave until the reward has been granted. Otherwise it
    /// ends the try and refreshes the buttons and ticket counts.
    /// </summary>
    public void OnClickBackBtn () {
        if (TutorialManager.Instance.IsTutoPanelOn)
            return;
        if (RewardBtnsObj.activeInHierarchy) {
            PostClickOther();
            canvas.enabled = false;
            return;
        }
        if(isOnTryLotteryNow && !HasRewardGet)
        {
            MessageManager.Instance.Open(ConstValue.exitAfterUseLotteryAllMsg, 3f);
            return;
        }
        SetLotteryTryActive (false);
        UpdateAllBtns ();
    }

    /// <summary>
    /// The list is created lazily, and a slot that registers twice is stored only once.
    /// </summary>
    public void AddLotterySlot (LotterySlot addSlot) {
        if (lotterySlots == null) {
            lotterySlots = new List<LotterySlot> ();
        }
        if (lotterySlots.Contains (addSlot))
            return;
        lotterySlots.Add (addSlot);
    }

    /// <summary>
    /// Guard order matters: a try that has already paid out, a slot that is already open, and
    /// clicks made while the reveal coroutine is running are all rejected before a copy is drawn
    /// from the pool.
    /// </summary>
    public void OnClickLotterySlot (LotterySlot clickedSlot) {
        if (!HasPaidForOpen){
            MessageManager.Instance.Open(ConstValue.exitAfterUseLotteryAllMsg, 3f);
            return;
        }
        if (HasRewardGet){
            MessageManager.Instance.Open(ConstValue.tryOtherLotteryMsg, 3f);
            return;
        }
        if (clickedSlot.IsOpend)
            return;
        if (isOpeningReward)
            return;
        var popedReward = PopRewardItemFromDic ();
        AddOpendItemInDic (popedReward);
        // Only the try's main item gets three copies in the pool, so it is the only item whose
        // count can reach 3 here.
        if (GetCountOfSameItem (popedReward) >= 3) {
            // isOpeningReward locks out further clicks during the reveal. Clearing
            // isAlreadyBoughtLottery lets OnClickBuyLottery charge for the next try.
            isOpeningReward = true;
            isAlreadyBoughtLottery = false;
            clickedSlot.OpenSlot (popedReward, 1);
            StartCoroutine (IeGiveRewardToClient (clickedSlot));
        } else {
            clickedSlot.OpenSlot (popedReward, 0);
        }
    }

    private void GiveRewardToClient (DataItem rewardItem) {

        // Rate example: winning a ticket at rate 30 raises it to 32. Winning a weapon at 30 lowers
        // it to 15. At rate 8 the weapon branch gives Max(4, 5), which is 5, so this branch never
        // goes below 5.
        if (rewardItem.itemType.Equals(ItemType.Ticket)){
            LotteryRate = LotteryRate + 2;
        }else{
            LotteryRate = (int)Mathf.Max(LotteryRate * 0.5f, 5f);
        }

        HasRewardGet = true;
        AudioManager.Instance.PlaySfxByIndex ((int)SfxClipName.REWARD);
        AlertManager.Instance.RewardAlert (String.Format (ConstValue.rewardGetFormat, rewardItem.itemName), rewardItem);
        if (rewardItem is DataWeaponItem) {
            (rewardItem as DataWeaponItem).PlusLotteryCount ();
        }
        rewardItem.RewardProcess();
        AutoShowRebuyPanel();
    }

    /// <summary>
    /// Waits one frame, then plays the open-done animation, shows the used mark, and reveals every
    /// other slot before granting the reward. The tutorial checks run only after the grant.
    /// </summary>
    private IEnumerator IeGiveRewardToClient (LotterySlot rewardSlot) {
        yield return null;
        lotterPanelAnim.Play(lotterPanelOpenDoneKey);
        usedMarkObj.SetActive(true);
        yield return StartCoroutine(IeOpenRestOfSlot(rewardSlot));
        GiveRewardToClient (rewardSlot.slotItemData);
        // At tutorial step 8, a tank promotion ticket hands off to the promotion tutorial. At step
        // 7 the step is advanced and saved right away.
        if (TutorialManager.Instance.TutorialIndex == 8 &&
            rewardSlot.slotItemData.itemType.Equals (ItemType.Ticket) &&
            (rewardSlot.slotItemData as DataPromotionTicket).promotionType.Equals (ItemType.Tank)) {
            WeaponBtnManager.Instance.DoPromotionTuto ();
        } else if (TutorialManager.Instance.TutorialIndex == 7) {
            TutorialManager.Instance.TutorialIndex++;
            PlayerDataSaveManager.Instance.Save ();
        }
    }

    private IEnumerator IeOpenRestOfSlot (LotterySlot rewardSlot) {
        // Listening slots that show the same item as the winning slot switch to the reward
        // highlight.
        EventManager.Instance.EventPost (ConstValue.EventLotteryRewardPicked, rewardSlot);
        // Realtime waits keep the 0.1 s reveal pacing even when the time scale is changed.
        WaitForSecondsRealtime waitForOpenNextRestSlot = new WaitForSecondsRealtime (0.1f);
        yield return waitForOpenNextRestSlot;
        for (int i = 0; i < lotterySlots.Count; i++) {
            if (!lotterySlots[i].IsOpend) {
                // Keys with zero copies left are still listed, so after InitRewardItmes the
                // unopened slots show random items from this try's pool. The opened items are used
                // only if the pool has no keys at all.
                var keyList = rewardItemsDic.Keys.ToList ();
                if (keyList == null || keyList.Count < 1) {
                    keyList = opendItemsDic.Keys.ToList ();
                }
                var showItem = keyList[UnityEngine.Random.Range (0, keyList.Count)];
                lotterySlots[i].OpenSlot (showItem, 2, showItem.ItemSprites);
                yield return waitForOpenNextRestSlot;
                AudioManager.Instance.PlaySfxByIndex (5);
            }
        }
        yield return waitForOpenNextRestSlot;
    }

    private void AddOpendItemInDic (DataItem openedItem) {
        if (opendItemsDic == null) {
            opendItemsDic = new Dictionary<DataItem, int> ();
        }
        if (!opendItemsDic.ContainsKey (openedItem)) {
            opendItemsDic.Add (openedItem, 1);
        } else {
            opendItemsDic[openedItem]++;
        }

    }

    private bool CheckOpendThreeSameItem (DataItem opendItem) {
        if (opendItemsDic == null)
            return false;
        if (!opendItemsDic.ContainsKey (opendItem))
            return false;
        if (opendItemsDic[opendItem] < 3)
            return false;
        return true;
    }

    private int GetCountOfSameItem (DataItem compareItem) {
        if (opendItemsDic == null)
            return 0;
        if (!opendItemsDic.ContainsKey (compareItem))
            return 0;
        return opendItemsDic[compareItem];
    }

    /// <summary>
    /// Every registered slot goes back to closed, with no item and no highlight.
    /// </summary>
    public void ResetAllLotterySlot () {
        for (int i = 0; i < lotterySlots.Count; i++) {
            lotterySlots[i].ResetSlot ();
        }
    }

    bool isOnTryLotteryNow;
    private readonly string lotterPanelIntroKey = "LotteryIntro";
    private readonly string lotterPanelOutroKey = "LotteryOutro";
    private readonly string lotterPanelOpenDoneKey = "OpenDone";
    [SerializeField]
    private Animator lotterPanelAnim;
    /// <summary>
    /// Starting a try plays the intro and hides the panel's buttons. Ending one plays the outro,
    /// replays the button intros, and closes every slot.
    /// </summary>
    public void SetLotteryTryActive (bool IsActive) {
        isOnTryLotteryNow = IsActive;
        lotterPanelAnim.Play(IsActive? lotterPanelIntroKey : lotterPanelOutroKey);
        RewardBtnsObj.SetActive(!IsActive);
        if (!IsActive)
        {
            PlayBtnsIntro();
            ResetAllLotterySlot();
        }
        goLotteryBtn.gameObject.SetActive (!IsActive);
    }
    bool isAlreadyBoughtLottery;
    /// <summary>
    /// Free at tutorial step 7 while the tutorial panel is on. Otherwise the try costs 80 diamonds,
    /// or 70 for a rebuy. A second purchase is refused until the current try has paid out.
    /// </summary>
    public void OnClickBuyLottery (bool isRebuy = false) {
        PostClickOther();
        if (!AlsaVo.Init.HasBeenUnconnected)
        {
            if (TutorialManager.Instance.IsTutoPanelOn && TutorialManager.Instance.TutorialIndex == 7)
            {
                isAlreadyBoughtLottery = true;
                LotteryTryCount++;
                SetLotteryTryActive (true);
                InitRewardItmes (true);
                return;
            }
            // The same price expression is used for both the check and the spend, so a rebuy is
            // checked against 70.
            if (TankManager.Instance.Dia >= (isRebuy ? DiaPriceForRebuy : DiaPriceForLottery))
            {
                if (!isAlreadyBoughtLottery)
                {
                    isAlreadyBoughtLottery = true;
                    LotteryTryCount++;
                    TankManager.Instance.SpendDia (isRebuy ? DiaPriceForRebuy : DiaPriceForLottery);
                    SetLotteryTryActive (true);
                    InitRewardItmes ();
                }else{
                    MessageManager.Instance.Open(ConstValue.exitAfterUseLotteryAllMsg, 3f);
                }
            } else {
                MessageManager.Instance.Open (ConstValue.notEnoughDiaMsg, 3f);
            }
        } else
        {
            MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3f);
        }
    }

    /// <summary>
    /// Builds the pool for one try: the main item gets 3 copies. Up to three more unique items that
    /// are not exhausted get 2 copies each, taken in list order among those not yet in the pool.
    /// The ticket gets 2 copies, and it also fills in when no unique item is left to add.
    /// </summary>
    private void InitRewardItmes (bool isTuto = false) {

        if (rewardItemsDic == null) {
            rewardItemsDic = new Dictionary<DataItem, int> ();
        } else {
            // Both dictionaries are emptied so that counts from the previous try cannot complete a
            // match in this one.
            rewardItemsDic.Clear ();
        }
        if (opendItemsDic == null) {
            opendItemsDic = new Dictionary<DataItem, int> ();
        }
        if (opendItemsDic.Count > 0)
        {
            opendItemsDic.Clear();
        }
        isOpeningReward = false;
        HasRewardGet = false;
        usedMarkObj.SetActive(false);

        int ticketIndex = UnityEngine.Random.Range (0, PlayerDataSaveManager.Instance.dataPromotionTickets.Count);
        // Random.Range on integers excludes its upper bound, so the roll is 0 to 100. At rate 10,
        // 11 of the 101 values succeed. At rate 0, only a roll of 0 does.
        bool trySpecialReward = UnityEngine.Random.Range (0, 101) <= PlayerDataSaveManager.Instance.PlayerData.LotteryRate;
        if (isTuto) {
            ticketIndex = 0;
            trySpecialReward = false;
        }

        otherReward = PlayerDataSaveManager.Instance.dataPromotionTickets[ticketIndex];
        DataItem ticketItem = otherReward;
        DataItem anotherOpendItem = otherReward;
        DataItem useDataOnThisRoll = otherReward;
        var notSoldOutItems = uniqueItems.FindAll((item) => !item.IsOutOfLottery);
        // When every unique item is exhausted, the ticket becomes the main item with 3 copies.
        if (notSoldOutItems != null && notSoldOutItems.Count > 0) {
            if (trySpecialReward) {
                useDataOnThisRoll = notSoldOutItems[UnityEngine.Random.Range (0, notSoldOutItems.Count)];
            }
        } else {
            useDataOnThisRoll = ticketItem;
        }
        PushRewardItemToDic (useDataOnThisRoll, lotteryMaxCountToGet);
        for (int i = 0; i < lotteryMaxCountToGet; i++) {
            // Find returns the first non-exhausted item not yet in the pool. Once none is left,
            // the ticket is pushed instead, and that push is ignored if the ticket is already
            // present.
            anotherOpendItem = notSoldOutItems.Find ((obj) => !rewardItemsDic.ContainsKey (obj));
            if (anotherOpendItem == null) {
                anotherOpendItem = ticketItem;
            }
            PushRewardItemToDic (anotherOpendItem, lotteryMaxCountToGet - 1);
        }
        PushRewardItemToDic (ticketItem, lotteryMaxCountToGet - 1);
    }

    /// <summary>
    /// Existing keys are left unchanged, so the first push for an item sets its copy count.
    /// </summary>
    private void PushRewardItemToDic (DataItem key, int value) {
        if (!rewardItemsDic.ContainsKey (key)) {
            rewardItemsDic.Add (key, value);
        }
    }

    /// <summary>
    /// Starts at a random key index and walks forward, wrapping to 0, until it finds a key with
    /// copies left, then takes one copy of it. With an empty pool it returns otherReward without
    /// drawing.
    /// </summary>
    private DataItem PopRewardItemFromDic () {
        DataItem result = otherReward;
        int keyAmount = rewardItemsDic.Count;
        int count = 0;
        int randomIndex = UnityEngine.Random.Range (0, keyAmount);
        while (keyAmount > count) {
            if (randomIndex >= keyAmount) {
                randomIndex = 0;
                continue;
            }
            DataItem tryKey = rewardItemsDic.Keys.ElementAt (randomIndex);
            if (rewardItemsDic[tryKey] > 0) {
                rewardItemsDic[tryKey]--;
                result = tryKey;
                break;
            } else {
                randomIndex++;
            }
        }
        return result;
    }

    private DataItem GetRandomUniqueItemForOnlyShowRestOfItem (ItemType exceptType) {
        DataItem result = otherReward;
        var randomTypesCount = UnityEngine.Random.Range (0, uniqueTypes.Length);
        for (int i = 0; i < randomTypesCount; i++) {
            if (!uniqueTypes[i].Equals (exceptType)) {
                GetItemByTypeDontCareSoldOut (uniqueTypes[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Picks a random non-exhausted unique item of the given type, or the try's ticket when there
    /// is none.
    /// </summary>
    private DataItem GetItemByType (ItemType itemType) {
        var selectedList = uniqueItems.FindAll ((obj) => !obj.IsOutOfLottery && (itemType.Equals (obj.itemType)));
        if (selectedList.Count <= 0)
            return otherReward;
        return selectedList[UnityEngine.Random.Range (0, selectedList.Count)];
    }

    private DataItem GetItemByTypeDontCareSoldOut (ItemType itemType) {
        var selectedList = uniqueItems.FindAll ((obj) => (itemType.Equals (obj.itemType)));
        if (selectedList.Count <= 0)
            return otherReward;
        return selectedList[UnityEngine.Random.Range (0, selectedList.Count)];
    }

    Coroutine autoRebuyCor;
    /// <summary>
    /// Any pending rebuy prompt is stopped first, so that only one is ever waiting.
    /// </summary>
    void AutoShowRebuyPanel () {
        if (autoRebuyCor != null)
            StopCoroutine (autoRebuyCor);
        autoRebuyCor = StartCoroutine (IeAutoShowRebuyPanel ());
    }

    /// <summary>
    /// The first frame is skipped so that the reward alert opened in GiveRewardToClient is already
    /// counted before the wait for all alerts to close. The prompt is skipped if the try was ended
    /// in the meantime.
    /// </summary>
    private IEnumerator IeAutoShowRebuyPanel () {
        yield return null;
        yield return new WaitUntil (() => !AlertManager.Instance.IsAnyAlertOn);
        if(isOnTryLotteryNow)
            OnClickUsedMark ();
    }

    /// <summary>
    /// Offers a rebuy only after a reward has been granted. Closing either alert runs
    /// OnClickBackBtn, and a balance below 70 (the rebuy price) leads to the shop instead.
    /// </summary>
    public void OnClickUsedMark(){
        if (!HasRewardGet) {
            return;
        }
        AlertManager.Instance.CallbackAlert (ConstValue.lotteryRebuyMsg, ConstValue.rebuyMsg,
            () => {
                if (TankManager.Instance.Dia < 70) {
                    AlertManager.Instance.CallbackAlert (ConstValue.notEnoughDiaMsg, ConstValue.goToShopToBuyDia,
                        () => {
                            StartCoroutine (IeGoToCashShop ());
                            AlertManager.Instance.MakeSureOtehrAlertOff ();
                        }, ConstValue.clostMsg,
                        OnClickBackBtn, true, -1);
                    return;
                }
                ResetAllLotterySlot ();
                OnClickBuyLottery (true);
            }, ConstValue.clostMsg,
            OnClickBackBtn,
                true, DiaPriceForRebuy);
    }

    [SerializeField]
    GameObject blockPanel;

    /// <summary>
    /// The block panel covers input from the moment the shop is requested until it has opened on
    /// the treasure group and then closed again.
    /// </summary>
    private IEnumerator IeGoToCashShop () {
        blockPanel.SetActive (true);
        OtherButtonManager.Instance.OnClickShopBtn ();
        yield return new WaitUntil (() => ShopManager.Instance.IsShopActive);
        ShopManager.Instance.OnClickShopBtnInGroup (ItemType.Treasure);
        yield return new WaitUntil (() => !ShopManager.Instance.IsShopActive);
        blockPanel.SetActive (false);
    }

    private bool isOpeningReward;
}
