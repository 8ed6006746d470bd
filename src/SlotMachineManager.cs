/*
 * Runs a timed roulette. A free spin opens once the saved next-roulette time has passed; otherwise
 * a rewarded ad can be watched once the separate ad cooldown has passed. Claiming a chance pushes
 * the roulette time forward and saves. StartRolling then scrolls a three-slot reward strip upward,
 * moving the highlighted roulette slot on each time the strip passes one slot height. The strip
 * slows over four seconds, and the spin grants the item last highlighted. IsHaveChanceToRolling
 * and IsRollingNow gate the buttons, and Start waits for loaded player data before building the
 * slots.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;
using AlsaVo;

using static AlsaVo.User;

public class SlotMachineManager : MonoBehaviour
{
    #region fields, property, singleton 
    private static SlotMachineManager instance;
    public static SlotMachineManager Instance => instance;
    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }
    /// <summary>
    /// Both cooldown times live in the saved player data, so they persist only when
    /// PlayerDataSaveManager.Save is called, as the claim paths do.
    /// </summary>
    public DateTime nextRouletteTime
    {
        get => PlayerDataSaveManager.Instance.PlayerData.NextRouletteTime;
        set => PlayerDataSaveManager.Instance.PlayerData.NextRouletteTime = value;
    }
    public DateTime nextAdsAbleTime
    {
        get => PlayerDataSaveManager.Instance.PlayerData.NextRouletteAdsTime;
        set => PlayerDataSaveManager.Instance.PlayerData.NextRouletteAdsTime = value;
    }
    #endregion

    #region 시간관련 fields, property 및 메소드
    [SerializeField] int waitHoursForNextRoulette = 12;
    [SerializeField] int waitHoursForNextAds = 1;
    /// <summary>
    /// Set when a chance is claimed and cleared when a spin starts. While it is true, the claim and
    /// back buttons only flash the guide.
    /// </summary>
    bool IsHaveChanceToRolling = false;
    bool IsRollingByAds = false;
    private void UpdateOtherPanel()
    {
        // 켤수 있는지 여부에 따른 버튼 색깔 및 하단 텍스트 비활성화
        bool isTimeOut = IsHaveChanceToRolling;
        bool isAvailableByWaiting = IsAvailabeTimeToTurnOn();

        // onText shows while a claimed chance is unused, and offText shows otherwise.
        onText.gameObject.SetActive(isTimeOut);
        offText.gameObject.SetActive(!isTimeOut);
        UpdateBtnTimeText();

        // There are three button states. If the free wait is over, it shows the middle text and
        // plain button. If the ad cooldown is over, it shows the left and right texts with the ad
        // icon. If neither is over, the button is dimmed to half alpha.
        if (isAvailableByWaiting)
        {
            getChanceLongMidText.gameObject.SetActive(true);
            getChanceLeftText.gameObject.SetActive(false);
            getChanceRightText.gameObject.SetActive(false);
            getChanceBtnImgObj.SetActive(true);
            getChanceAdsImgObj.SetActive(false);
            getChanceCg.alpha = 1;
        }
        else if (IsAvailableTimeToWatchAds())
        {
            getChanceLongMidText.gameObject.SetActive(false);
            getChanceLeftText.gameObject.SetActive(true);
            getChanceRightText.gameObject.SetActive(true);
            getChanceBtnImgObj.SetActive(false);
            getChanceAdsImgObj.SetActive(true);
            getChanceCg.alpha = 1;
        }
        else
        {
            getChanceLongMidText.gameObject.SetActive(false);
            getChanceLeftText.gameObject.SetActive(true);
            getChanceRightText.gameObject.SetActive(true);
            getChanceBtnImgObj.SetActive(true);
            getChanceAdsImgObj.SetActive(false);
            getChanceCg.alpha = 0.5f;
        }

    }
    private void UpdateBtnTimeText()
    {
        // 시간 남는 동안 텍스트 업데이트
        DateTime now = DateTime.Now;
        // Uses the TimeSpan Hours and Minutes components. With 2 h 5 m left it shows the hour
        // format with 2 and 5, and with 40 m left the minute format. Under a minute, or an already
        // passed time with negative components, falls through to the seconds text.
        TimeSpan timeSpan = nextRouletteTime - now;

        int leftHour = timeSpan.Hours;
        int leftMin = timeSpan.Minutes;

        if (leftHour > 0)
        {
            getChanceRightText.text = string.Format(ConstValue.leftHourFormat, leftHour, leftMin);
            return;
        }
        if (leftMin > 0)
        {
            getChanceRightText.text = string.Format(ConstValue.leftMinFormat, leftMin);
            return;
        }
        getChanceRightText.text = ConstValue.leftSecondsFormat;
    }
    const float minSeconds = 60f;
    const float hourSeconds = 3600f;
    /// <summary>
    /// Cached and reused by IeUpdateRouletteUI to refresh the panel once per minute.
    /// </summary>
    WaitForSeconds waitForNextCheck = new WaitForSeconds(minSeconds);

    /// <summary>
    /// Restarts both cooldowns together: with the serialized defaults, the free spin opens 12 hours
    /// from now and the ad 1 hour from now.
    /// </summary>
    public void ResetRouletteTimeFromNow()
    {
        SetRouletteTryTimeFromNow();
        SetRoletteAdsTimeFromNow();
    }
    private void SetRouletteTryTimeFromNow() => nextRouletteTime = DateTime.Now.AddHours(waitHoursForNextRoulette);
    private void SetRouletteTimeToNow() => nextRouletteTime = DateTime.Now;
    private void SetRoletteAdsTimeFromNow() => nextAdsAbleTime = DateTime.Now.AddHours(waitHoursForNextAds);
    public bool IsAvailabeTimeToTurnOn()
    {
        // Requires the stored time to be strictly earlier than now; every setter here writes local
        // DateTime.Now-based times.
        return nextRouletteTime < DateTime.Now;
    }
    private bool IsAvailableTimeToWatchAds()
    {
        return nextAdsAbleTime < DateTime.Now;
    }
    #endregion

    #region 각종 버튼시 이벤트 관리 메서드
    public bool IsRoulettePageOn => rouletteCanvas.enabled;
    public void OnClickWetherTryingRoulette(bool isTryByAds = false)
    {
        bool isTimeOut = IsAvailabeTimeToTurnOn();
        // Checks run in order. A spin in progress shows a wait message, and an unused chance only
        // flashes the guide. After that the free timer is tried before the ad path.
        if (IsRollingNow)
        {
            MessageManager.Instance.Open(ConstValue.waitForEndOfRollingRouletteMsg, 3f);
            return;
        }
        if (IsHaveChanceToRolling)
        {
            ShowRollingBtnGuide();
            return;
        }
        if (isTimeOut)
        {
            // Claiming restarts the free-spin wait and saves before the spin is started.
            SetRouletteTryTimeFromNow();
            PlayerDataSaveManager.Instance.Save(true, true);
            IsHaveChanceToRolling = true;
            UpdateOtherPanel();
            screenPanelAnim.SetTrigger(screenTurnOnKey);
            IsRollingByAds = isTryByAds;
            // OnClickRollingRoulette can still refuse, for example after a lost connection. In
            // that case the chance stays held for a later tap.
            OnClickRollingRoulette();
        }
        else if (IsAvailableTimeToWatchAds())
        {
            // After the ad, the free timer is set to now and the ad cooldown restarted. This
            // method then runs again one frame later with isTryByAds true, so it normally takes
            // the time-out branch and records the spin as ad-driven.
            AlsavoMopubManager.Instance.RvShow(() =>
            {
                SetRouletteTimeToNow();
                SetRoletteAdsTimeFromNow();
                PlayerDataSaveManager.Instance.Save(true, true);
                UpdateOtherPanel();
                StartCoroutine(IeDoActionNextFrame(OnClickWetherTryingRoulette));

                if (!PlayerNeedToWatchAds.Instance.IsPlayerCleanAds)
                    FirebaseLogEvent(EVENT_TYPE.SHOW_ADS_ROULETTE);
            });
        }
    }

    /// <summary>
    /// Used only by the ad path, where the true passed to the callback becomes isTryByAds.
    /// </summary>
    IEnumerator IeDoActionNextFrame(Action<bool> callback)
    {
        yield return null;
        callback?.Invoke(true);
    }
    Coroutine guideCor = null;
    private void ShowRollingBtnGuide()
    {
        // Tapping again while the flash runs restarts it from the beginning.
        if (guideCor != null)
        {
            StopCoroutine(guideCor);
        }
        guideCor = StartCoroutine(IeGuideRouletteBtn());
    }
    /// <summary>
    /// Flashes onText white, orange, white, orange at 0.2 s each, about 0.8 s in total, ending on
    /// orange.
    /// </summary>
    IEnumerator IeGuideRouletteBtn()
    {
        Color orangeColor = ColorSetting.GetFreeGoodsColor(true);
        yield return StartCoroutine(IeRollingBtnImgColorTo(Color.white));
        yield return StartCoroutine(IeRollingBtnImgColorTo(orangeColor));
        yield return StartCoroutine(IeRollingBtnImgColorTo(Color.white));
        yield return StartCoroutine(IeRollingBtnImgColorTo(orangeColor));
        guideCor = null;
    }
    IEnumerator IeRollingBtnImgColorTo(Color colorTo)
    {
        float nowTime = 0;
        float maxTime = 0.2f;

        Color lastColor = colorTo;
        Color currentColor = onText.color;
        while (nowTime < maxTime)
        {
            // Lerps from the already-moved color each frame with a growing t, so the change eases
            // out. The final assignment snaps to the exact target.
            currentColor = Color.Lerp(currentColor, lastColor, nowTime / maxTime);

            onText.color = currentColor;

            nowTime += Time.deltaTime;
            yield return null;
        }

        onText.color = lastColor;
    }
    #endregion

    #region UI 오브젝트 버튼 결합
    [Space(20)]
    [SerializeField] private Text onText;
    [SerializeField] private Text offText;

    [SerializeField] private Image rollingBtnImg;

    [SerializeField] private Text getChanceLeftText;
    [SerializeField] private Text getChanceRightText;

    [SerializeField] private Text getChanceLongMidText;

    [SerializeField] private CanvasGroup getChanceCg;

    [SerializeField] private GameObject getChanceBtnImgObj;
    [SerializeField] private GameObject getChanceAdsImgObj;

    [Space(20)]
    [SerializeField] private Button getSlotChanceBtn;
    [Space(20)]
    [SerializeField] private Button tryRouletteBtn;
    #endregion

    /// <summary>
    /// The getter reads activeInHierarchy, so it reports false whenever a parent of the empty
    /// placeholder is inactive, even if the placeholder itself is active.
    /// </summary>
    public bool IsEmpty
    {
        get => rewardSlotEmptyObj.activeInHierarchy;
        set
        {
            rewardSlotEmptyObj.SetActive(value);
            rewardScrollRootObj.SetActive(!value);
        }
    }


    RectTransform rewardScrollRootRectTrs;
    /// <summary>
    /// The buttons are rewired first, then the coroutine waits for loaded player data. The panel
    /// reads saved cooldown times and the slots come from RouletteItems.
    /// </summary>
    IEnumerator Start()
    {
        rewardScrollRootRectTrs = rewardScrollRootObj.GetComponent<RectTransform>();

        getSlotChanceBtn.onClick.RemoveAllListeners();
        getSlotChanceBtn.onClick.AddListener(OnClickTryRoulette);
        tryRouletteBtn.onClick.RemoveAllListeners();
        tryRouletteBtn.onClick.AddListener(OnClickRollingRoulette);

        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);

        UpdateOtherPanel();
        InitSlotMachine();
    }

    private void OnClickTryRoulette()
    {
        OnClickWetherTryingRoulette();
    }

    Coroutine updateCor = null;
    /// <summary>
    /// Any earlier refresh loop is stopped so only one runs. The loop ends on its own once the
    /// canvas is disabled, which it checks at most once a minute.
    /// </summary>
    public void OnClickRouletteBtnFromMain()
    {
        rouletteCanvas.enabled = true;
        UpdateOtherPanel();
        if (updateCor != null)
        {
            StopCoroutine(updateCor);
        }
        updateCor = StartCoroutine(IeUpdateRouletteUI());
    }

    IEnumerator IeUpdateRouletteUI()
    {
        while (rouletteCanvas.enabled)
        {
            UpdateOtherPanel();
            yield return waitForNextCheck;
        }
        updateCor = null;
    }

    #region UI 메서드

    [SerializeField] Canvas rouletteCanvas;

    [SerializeField] Animator screenPanelAnim;

    const string screenTurnOnKey = "TurnOn";
    const string screenTurnOffKey = "TurnOff";

    /// <summary>
    /// Leaving is blocked while a spin runs or a claimed chance is unused. The guide flash points
    /// to the roll button instead.
    /// </summary>
    public void OnClickBackBtn()
    {
        if (IsRollingNow || IsHaveChanceToRolling)
        {
            ShowRollingBtnGuide();
            return;
        }
        rouletteCanvas.enabled = false;
        screenPanelAnim.SetTrigger(screenTurnOffKey);
    }

    #endregion

    #region 룰렛 슬롯 및 보상 슬롯

    [SerializeField] RouletteSlot rouletteSlotPrefab;
    [SerializeField] GameObject rouletteSlotRootObj;
    [SerializeField] GameObject rewardSlotEmptyObj;
    List<RouletteSlot> rouletteSlots;

    [SerializeField] RouletteRewardSlot rewardSlotPrefab;
    [SerializeField] GameObject rewardScrollRootObj;
    List<RouletteRewardSlot> rewardSlots;

    /// <summary>
    /// Overwritten in InitRewardItems by the number of saved roulette items; all roulette index
    /// wrapping uses it.
    /// </summary>
    int rouletteSlotAmount = 12;
    [SerializeField] int rewardSlotAmount = 3;
    [SerializeField] DataItem[] randomSortedRewardItems;
    DataItem currentDataItem = null;

    const string rewardSlotNameForm = "rewardSlot_{0}";

    void InitSlotMachine()
    {
        InitRewardItems();
        CreateRoulettSlots();
        CreateRewardSlots();
    }

    void InitRewardItems()
    {
        // The roulette shows items in the saved list's order, and randomSortedRewardItems is a
        // plain array copy of that list.
        rouletteSlotAmount = PlayerDataSaveManager.Instance.RouletteItems.Count;
        RandomSortForReward();
    }
    void RandomSortForReward()
    {
        randomSortedRewardItems = PlayerDataSaveManager.Instance.RouletteItems.ToArray();
    }

    int GetRandIndex(List<int> checkedIndexs, int maxLimit)
    {
        int randomIndex = Random.Range(0, maxLimit);
        if (checkedIndexs.Contains(randomIndex))
        {
            randomIndex = GetRandIndex(checkedIndexs, maxLimit);
        }
        else
        {
            checkedIndexs.Add(randomIndex);
        }
        return randomIndex;
    }

    int Compare(DataItem x, DataItem y)
    {
        if (Random.Range(0, 2) != 0)
        {
            return 1;
        }

        return 0;
    }

    void CreateRoulettSlots()
    {
        if (rouletteSlots == null)
        {
            rouletteSlots = new List<RouletteSlot>();
        }
        else
        {
            rouletteSlots.Clear();
        }
        // Creates one roulette slot per saved item, indexed the same as randomSortedRewardItems.
        for (int i = 0; i < rouletteSlotAmount; i++)
        {
            DataItem dataItem = randomSortedRewardItems[i];
            RouletteSlot slot = Instantiate(rouletteSlotPrefab, rouletteSlotRootObj.transform);
            rouletteSlots.Add(slot);
            slot.InitSlot(0, dataItem);
        }
    }

    void CreateRewardSlots()
    {
        if (rewardSlots == null)
        {
            rewardSlots = new List<RouletteRewardSlot>();
        }
        else
        {
            rewardSlots.Clear();
        }
        // The reward slots form the scrolling strip. The empty placeholder is shown until the
        // first spin hides it.
        for (int i = 0; i < rewardSlotAmount; i++)
        {
            RouletteRewardSlot slot = Instantiate(rewardSlotPrefab, rewardScrollRootObj.transform);
            rewardSlots.Add(slot);
            slot.name = string.Format(rewardSlotNameForm, i);
        }
        IsEmpty = true;
    }
    #endregion

    #region 룰렛 돌리는부분
    public void OnClickRollingRoulette()
    {
        // Refuses to spin after a lost connection, without using up the held chance.
        if (Init.HasBeenUnconnected)
        {
            MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3f);
            return;
        }

        if (IsRollingNow)
        {
            return;
        }
        if (!IsHaveChanceToRolling)
        {
            MessageManager.Instance.Open(ConstValue.rouletteGuideMsg, 3f);
            return;
        }
        StartRolling();
    }

    /// <summary>
    /// Gives which strip slot shows the current item, cycling with each step. With 3 slots, after 4
    /// steps the current slot is 1 and the next is 2; after 2 steps they are 2 and 0.
    /// </summary>
    int CurrentRewardSlotIndex
    {
        get
        {
            return currentChangeCount % rewardSlotAmount;
        }
    }

    int NextRewardSlotIndex
    {
        get
        {
            return (CurrentRewardSlotIndex + 1) % rewardSlotAmount;
        }
    }
    int CurrentRouletteIndex
    {
        get
        {
            return currentIndex;
        }
        set
        {
            // Wraps the index, so with 12 slots 11 + 1 becomes 0.
            value %= rouletteSlotAmount;
            currentIndex = value;
        }
    }

    int NextRouletteIndex
    {
        get
        {
            return (CurrentRouletteIndex + 1) % rouletteSlotAmount;
        }
    }

    void StartRolling()
    {
        PlayerDataSaveManager.Instance.PlayerData.RouletteTryCount++;
        IsHaveChanceToRolling = false;
        UpdateOtherPanel();
        IsRollingNow = true;
        IsEmpty = false;
        // Clears the highlight left from the previous spin, which still sits at
        // CurrentRouletteIndex.
        UnSelectLastSlot();
        // The start index is drawn from every roulette slot, so any item can be won.
        CurrentRouletteIndex = Random.Range(0, rouletteSlotAmount);
        testRewardIndex = CurrentRouletteIndex;
        currentChangeCount = 0;
        SetCurrentRewardSlotAndNextSlot();
        StartCoroutine(IeRollingRoulette());
    }

    /// <summary>
    /// Fills the current strip slot with the current roulette item and the following strip slot
    /// with the next one, so the upcoming item is in place before the strip scrolls to it.
    /// </summary>
    void SetCurrentRewardSlotAndNextSlot()
    {
        SetRewardSlot(CurrentRewardSlotIndex, GetDataItemInSlotByIndex(CurrentRouletteIndex));
        SetRewardSlot(NextRewardSlotIndex, GetDataItemInSlotByIndex(NextRouletteIndex));
    }
    void SetRewardSlot(int index, DataItem dataItem)
    {
        rewardSlots[index].UpdateRewardSlot(dataItem);
    }

    DataItem GetDataItemInSlotByIndex(int index)
    {
        return rouletteSlots[index].dataItem;
    }
    void SelectRouletteSlot(int index)
    {
        // Unhighlights the previous slot, wrapping so that index 0 clears the last slot.
        int backIndex = index == 0 ? rouletteSlots.Count - 1 : index - 1;
        rouletteSlots[backIndex].UnSelect();
        rouletteSlots[index].Select();
        // The item highlighted here is what the spin awards when the animation ends.
        currentDataItem = rouletteSlots[index].dataItem;
        AudioManager.Instance.PlaySfxByIndex(1);
    }
    void UnSelectLastSlot()
    {
        rouletteSlots[CurrentRouletteIndex].UnSelect();
    }

    [Range(1, 10)][SerializeField] float rollingSpeed = 1f;
    [SerializeField] float rewardSlotHeight = 190f;

    IEnumerator IeRollingRoulette()
    {
        const float startTime = 0;
        const float maxTime = 4;
        float currentTime = startTime;

        float firstMoveSpeed = 600 * rollingSpeed;
        float finishMoveSpeed = 0;
        float currentMoveSpeed = firstMoveSpeed;
        while (currentTime <= maxTime)
        {
            // Each frame the speed moves toward 0 by a factor of deltaTime·t/4, so it decays
            // slowly at first and faster later. For example, at 60 fps and t = 2 s it drops about
            // 0.8 percent per frame from 600·rollingSpeed.
            currentMoveSpeed = Mathf.Lerp(currentMoveSpeed, finishMoveSpeed, Time.deltaTime * currentTime / maxTime);
            MoveRewardSlotTo(currentMoveSpeed);

            currentTime += Time.deltaTime;
            yield return null;
        }

        // After the strip eases back to zero, the reward is the last item selected during
        // scrolling.
        yield return StartCoroutine(IeLastRewardSlotToZero());
        screenPanelAnim.SetTrigger(screenTurnOffKey);
        IsRollingNow = false;
        DataItem getDataItem = currentDataItem;
        AudioManager.Instance.PlaySfxByIndex((int)SfxClipName.REWARD);

        AlertManager.Instance.RewardAlert(string.Format(ConstValue.rewardGetFormat, getDataItem.itemInfoString), getDataItem);

        getDataItem.RewardProcess(true, true);
        // Sends the server-side times along with the dia reward (0 for any other kind) and the ad flag.
        PlayerDataSaveManager.Instance.NewSaveRoulette(getDataItem.itemType.Equals(ItemType.Dia) ? getDataItem.addGoodValue : 0, IsRollingByAds,
            PlayerDataSaveManager.Instance.PlayerData.NextRouletteTimePostOnly,
            PlayerDataSaveManager.Instance.PlayerData.NextRouletteAdsTimePostOnly);

        UpdateOtherPanel();
    }

    void MoveRewardSlotTo(float moveSpeed)
    {
        rewardScrollRootRectTrs.anchoredPosition += (Vector2.up * moveSpeed * Time.deltaTime);

        CheckScrollPosAndSelectNext();
    }

    void CheckScrollPosAndSelectNext()
    {
        float moveHeight = rewardSlotHeight;

        // Moves one step per slot height. At 600 px/s and 60 fps the strip moves 10 px a frame, so
        // it passes 190 px on the 20th frame. Resetting y to 0 limits the strip to at most one
        // step per frame.
        if (rewardScrollRootRectTrs.anchoredPosition.y > moveHeight)
        {
            // 위로 이동했을때
            SetCurrentRewardSlotToLastSibilingIndex();
            // The roulette index and step count advance only after the passed strip slot has moved
            // to the end of the layout. The new current and next items are then filled into the
            // reordered slots.
            CurrentRouletteIndex++;
            currentChangeCount++;
            SelectRouletteSlot(CurrentRouletteIndex);

            SetCurrentRewardSlotAndNextSlot();

            rewardScrollRootRectTrs.anchoredPosition = Vector2.zero;
        }
    }

    bool IsRollingNow = false;

    void SetCurrentRewardSlotToLastSibilingIndex()
    {
        rewardSlots[CurrentRewardSlotIndex].SetLastSibling();
    }

    int currentChangeCount = 0;

    IEnumerator IeLastRewardSlotToZero()
    {
        float nowTime = 0;
        float maxTime = 2f;

        Vector2 moveTo = Vector2.zero;
        while (nowTime < maxTime)
        {
            // Eases the leftover offset back to zero over 2 s with a growing t, then snaps exactly
            // to zero.
            rewardScrollRootRectTrs.anchoredPosition = Vector2.LerpUnclamped(rewardScrollRootRectTrs.anchoredPosition, moveTo, nowTime / maxTime);

            nowTime += Time.deltaTime;
            yield return null;
        }

        rewardScrollRootRectTrs.anchoredPosition = moveTo;
    }
    int currentIndex = 0;

    int testRewardIndex = 0;
    #endregion
}
