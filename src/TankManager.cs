/*
 * Runs the player's tank as a scene-wide singleton: it shows and equips the current tank's slot
 * group, moves the tank each frame from joystick input, and wraps the saved coin, dia and progress
 * values. Tank choice, equipment and currency are read through
 * PlayerDataSaveManager.Instance.PlayerData, so currentUsedTankIndex decides which entry of
 * slotGroups every slot method works on. Game start and end arrive as EventManager events
 * registered in Start: start turns movement on through isTankAlive and adds a kinematic
 * Rigidbody2D, end turns it off, and DeadTank also hides the tank and moves it back to initPosTrs.
 * Slow, damage over time and the buffs each run in a coroutine that a later call may stop and
 * restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlsaVo;
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.Tank;
using PelranoScripts.UI;


public class TankManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later TankManager destroys its own GameObject.
    /// </summary>
    private static TankManager instance;

    /// <summary>
    /// State names passed to anim.Play; they must match state names in the tank's Animator
    /// controller.
    /// </summary>
    private const string playAnim = "Play";
    private const string idleAnim = "Idle";
    private const string deadAnim = "Dead";
    private const string damagedAnim = "TankDamaged";

    [Space]

    [SerializeField] private SpriteRenderer sr;
    [SerializeField] private SpriteRenderer shadowSr;
    [SerializeField] private GameObject[] tankChildObjs;

    [SerializeField] private TankSlotGroup[] slotGroups;
    [SerializeField] private TireAnimationController tireAnimationController;

    /// <summary>
    /// Hides MonoBehaviour.transform, so Update, InitTank and the effects use whatever Transform is
    /// assigned here, which need not be this component's own.
    /// </summary>
    public new Transform transform;
    [SerializeField] private GameObject tankSlotParent;
    [SerializeField] private Transform initPosTrs;

    [SerializeField] private IngameTank tank;
    [SerializeField] private Animator anim;
    [SerializeField] private Collider2D tankBodyCol;

    [SerializeField] GameObject controllingObj;
    [SerializeField] private Transform controllingTrs;

    private bool isSimulation;
    private bool isTankAlive;
    private bool isPlayingGame;

    private const string coingPrefab = "coinPrefab";
    private const string diaPrebs = "diaPref";

    /// <summary>
    /// One shared realtime wait for both goods coroutines; it keeps counting while Time.timeScale
    /// is 0.
    /// </summary>
    private WaitForSecondsRealtime waitForAddGoods = new WaitForSecondsRealtime(1f);

    private Coroutine addCoinCor;
    private Coroutine addDiaCor;

    /// <summary>
    /// Vector3.zero marks "not computed yet"; GoodsEffectPos fills it on first read.
    /// </summary>
    private Vector3 goodsEffectPos = Vector3.zero;

    /// <summary>
    /// Set true by the game-start event and false by the game-end events.
    /// </summary>
    public bool isOnGame = false;

    #region 초기화 함수.

    private Camera mainCamera;

    [SerializeField]
    Camera simulationCamera;
    /// <summary>
    /// Added to the tank at game start and destroyed at game end.
    /// </summary>
    private Rigidbody2D rigid;

    private Coroutine InitVisiableAreaCor;


    [SerializeField] private UnmoveableAreaGroup unmoveableAreaGruop;

    /// <summary>
    /// Corners of the current camera's view in world space; InitVisiableArea rewrites them, and the
    /// widened copies below are what CheckVisiable tests.
    /// </summary>
    [SerializeField] private Vector3 leftTopPos;
    [SerializeField] private Vector3 rightBotPos;
    private Vector3 leftTopOffsetPos;
    private Vector3 rightBotOffsetPos;

    #endregion

    #region 조이스틱 알고리즘 관련

    /// <summary>
    /// Per-second factor for the Lerp that turns controllingTrs toward the joystick or a reflected
    /// direction.
    /// </summary>
    [SerializeField] private float rotationSpeed = 1.0f;
    private Vector2 lastJoystickLimit = Vector2.zero;

    public float moveSpeed = 1.0f;
    public float extraMoveSpeed = 1.0f;

    private float joystickMoveSpeed;
    private Vector2 joystickDir;

    private Vector3 lastPos;

    #endregion

    #region 조이스틱이 꺽일 때 못가는 곳 가게하자

    private Vector3 viewPos;

    [SerializeField] private float rayLangth = 2;

    /// <summary>
    /// Seconds left in the back-off phase; Update sets it to 0.5 when the tank leaves the movable
    /// area and steers toward the world origin until it reaches 0.
    /// </summary>
    private float nowTimeToBack = 0f;

    /// <summary>
    /// 0 while the idle tire animation plays, 1 while the move animation plays, so each is started
    /// once per change instead of every frame.
    /// </summary>
    private int tireAnimIndex;

    /// <summary>
    /// Layers the two forward raycasts in Update treat as blocking.
    /// </summary>
    [SerializeField] private LayerMask unmovableArea;

    #endregion

    #region 디버그 용

    [SerializeField] private Vector3 rayHitPos;

    #endregion
    private float offset = 1.3f; //조이스틱에 딱 걸치지 않게 조금 여유분을 둔 것.

    public static TankManager Instance => instance;

    /// <summary>
    /// DestroyImmediate removes the duplicate in the same frame, and the return keeps it from
    /// taking over instance.
    /// </summary>
    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
    }

    /// <summary>
    /// Read from the save data on each access, so it changes as soon as IeUpdateTankSlot writes a
    /// new index.
    /// </summary>
    public int currentUsedTankIndex => PlayerDataSaveManager.Instance.PlayerData.currentUsedTankIndex;

    #region 전체 탱크 인덱스  부분

    /// <summary>
    /// The setter assigns nothing itself; it starts IeUpdateTankSlot, so the new tank is only in
    /// use one frame later.
    /// </summary>
    public DataTankAsItem TankData
    {
        get
        {
            return PlayerDataSaveManager.Instance.tankAsItems[PlayerDataSaveManager.Instance.PlayerData.currentUsedTankIndex];
        }
        set
        {
            StartCoroutine(IeUpdateTankSlot(value));
        }
    }

    IEnumerator IeUpdateTankSlot(DataTankAsItem value)
    {
        // The switch waits one frame before touching any slot group.
        yield return null;
        // The old group is hidden here, while TankData still resolves to the previous tank.
        slotGroups[TankData.linkedSlotGroupIndex].SetActive(false);
        // The new index is taken from value.linkedSlotGroupIndex; the lines below index slotGroups
        // both by currentUsedTankIndex and by TankData.linkedSlotGroupIndex, which name the same
        // group only when a tank's linked index equals its position in tankAsItems.
        PlayerDataSaveManager.Instance.PlayerData.currentUsedTankIndex = value.linkedSlotGroupIndex;
        tankSlotParent = slotGroups[currentUsedTankIndex].gameObject;
        slotGroups[TankData.linkedSlotGroupIndex].SetActive(true);
        slotGroups[TankData.linkedSlotGroupIndex].InitSpriteIfNeed(TankData.promotionLevelCheckSimulation);
        tireAnimationController.SetCurrentTireByTankData(TankData);
        sr.sprite = TankData.ItemSprites[0];

        shadowSr.sprite = TankData.ItemSprites[0];
        // tankBodyCol must be a BoxCollider2D, since the cast below yields null for any other
        // collider type.
        tankBodyCol.offset = TankData.colOffset;
        (tankBodyCol as BoxCollider2D).size = TankData.colSize;

        // Hides the simulation tank and recomputes the visible area from the main camera.
        IsSimulation = false;
        var tankSlotGroup = slotGroups[currentUsedTankIndex];
        ObtainSlotData[] slotDatas = TankData.slotDatas;
        // Restores the saved items into empty slots: entries without item data and occupied slots
        // are skipped, but a missing slot or a slot type mismatch ends the whole coroutine,
        // leaving later entries unequipped.
        for (int i = 0; i < slotDatas.Length; i++)
        {
            ObtainSlotData itemData = slotDatas[i];
            if (itemData.itemData == null) continue;
            TankSlot slot = tankSlotGroup.GetTankSlotByIndex(itemData.slotIndex);
            if (slot == null) yield break;

            if (slot.item != null) continue;

            if (!slot.SlotType.Equals(itemData.slotType)) yield break;

            if (itemData.itemData.IsEquipalbeRightNow)
            {
                slot.EquipItem(itemData.itemData);
            }
            else
            {
                // Clears the saved weapon at position i of slotDatas, not at the entry's
                // slotIndex.
                PlayerDataSaveManager.Instance.PlayerData.slotDatas[currentUsedTankIndex].weaponIndex[i] = -1;
            }
        }
    }

    #region 행동불능 로직

    /// <summary>
    /// Find returns the first matching slot in list order; the loop ends early once no equipped
    /// item passes the filter, and each chosen item is stopped for 5 seconds.
    /// </summary>
    public void ParalysisRandomWeapon(int count)
    {
        for (int i = 0; i < count; i++)
        {
            TankSlot target = TankSlotList.Find(slot => slot.item != null && !slot.item.IsStopAttackForWhile);
            if (target == null)
                return;
            ParalysisWeapon(target.item, 5);
        }

        return;
    }

    /// <summary>
    /// A null item is ignored.
    /// </summary>
    public void ParalysisWeapon(EquipableItem equipableItem, float duration)
    {
        if (equipableItem == null)
            return;
        equipableItem.StopAttackForAWhile(duration);
    }

    /// <summary>
    /// Fills each slot whose data has mountingWeaponIndex -1 with the best remaining weapon of that
    /// slot's type; an occupied slot or no available weapon skips the entry, while a missing slot
    /// or type mismatch ends the method for all later entries.
    /// </summary>
    public void AutoSetIntoEmptySlot()
    {
        var tankSlotGroup = slotGroups[currentUsedTankIndex];
        foreach (ObtainSlotData itemData in TankData.slotDatas)
        {
            if (itemData.mountingWeaponIndex == -1)
            {
                TankSlot slot = tankSlotGroup.GetTankSlotByIndex(itemData.slotIndex);
                if (slot == null) return;

                if (slot.item != null) continue;

                if (!slot.SlotType.Equals(itemData.slotType)) return;

                DataWeaponItem target = GetBestWeaponItemFromLeftItemsByType(slot.SlotType);

                if (target == null) continue;

                slot.EquipItem(target);
            }
        }

        return;
    }

    #endregion

    DataWeaponItem GetBestWeaponItemFromLeftItemsByType(ItemType type) =>
        WeaponBtnManager.Instance.GetDataWeaponItemAmongRestOfItems(type);

    #endregion

    #region 아이템 교체 코드

    /// <summary>
    /// Non-null while IeUpdateEquipItem runs, so at most one swap is in progress.
    /// </summary>
    Coroutine updateItemCor;
    // The slot that the running swap has emptied for its one-frame wait, and the item it puts back.
    TankSlot swappingSlot;
    DataWeaponItem swappingItem;

    /// <summary>
    /// Starts a re-equip of updateItem in every current slot holding it, stopping any earlier swap
    /// first.
    /// </summary>
    public void UpdateEquipedItem(DataWeaponItem updateItem, bool isSave = false)
    {
        // A swap stopped during its one-frame wait puts its item back first, so no slot stays
        // unequipped.
        if (updateItemCor != null)
        {
            StopCoroutine(updateItemCor);
            if (swappingSlot != null)
            {
                swappingSlot.EquipItem(swappingItem);
                swappingSlot = null;
            }
        }

        updateItemCor = StartCoroutine(IeUpdateEquipItem(updateItem, isSave));
    }

    /// <summary>
    /// Each slot whose item data equals updateItem and has the same itemIndex and itemType is
    /// unequipped and re-equipped one frame later; several matching slots are handled in turn, one
    /// frame each.
    /// </summary>
    IEnumerator IeUpdateEquipItem(DataWeaponItem updateItem, bool isSave = false)
    {
        var nowSlots = slotGroups[currentUsedTankIndex].tankSlots;

        for (int i = 0; i < nowSlots.Count; i++)
        {
            // The first null entry ends the scan, so slots after it are never checked.
            if (nowSlots[i] == null)
                break;

            if (nowSlots[i].item != null && nowSlots[i].item.GetItemData().Equals(updateItem))
            {
                var equippedData = nowSlots[i].item.GetItemData();

                if (equippedData.itemIndex == updateItem.itemIndex && equippedData.itemType.Equals(updateItem.itemType))
                {
                    nowSlots[i].UnEquipItem();
                    swappingSlot = nowSlots[i];
                    swappingItem = updateItem;
                    // Between these two lines the slot is empty; swappingSlot lets
                    // UpdateEquipedItem put the item back if this coroutine is stopped during the
                    // wait.
                    yield return null;
                    swappingSlot = null;
                    nowSlots[i].EquipItem(updateItem);
                }
            }
        }

        if (isSave)
        {
            PlayerDataSaveManager.Instance.Save(false);
        }

        updateItemCor = null;
    }

    /// <summary>
    /// Unequips every item in the current group up to the first null slot.
    /// </summary>
    public void TrashAllItemOnNowTank()
    {
        var nowSlots = slotGroups[currentUsedTankIndex].tankSlots;

        for (int i = 0; i < nowSlots.Count; i++)
        {
            if (nowSlots[i] == null)
                break;

            if (nowSlots[i].item != null)
            {
                nowSlots[i].UnEquipItem();
            }
        }
    }

    #endregion

    /// <summary>
    /// Looked up on every access, so it follows tank changes.
    /// </summary>
    public List<TankSlot> TankSlotList => slotGroups[currentUsedTankIndex].tankSlots;
    public double TankMaxHp => TankData.GetTankHp();

    #region 시뮬레이션 탱크 

    public SimultaionTank simulationTank => SimultaionTank.Instance;
    /// <summary>
    /// Setting either value always toggles the simulation tank and recomputes the bounds from the
    /// matching camera.
    /// </summary>
    public bool IsSimulation
    {
        get { return isSimulation; }
        set
        {
            isSimulation = value;
            simulationTank.gameObject.SetActive(isSimulation);
            InitVisiableArea(isSimulation);
        }
    }

    #endregion

    public bool IsTankAlive => isTankAlive;
    public bool IsPlayingGame { get { return isPlayingGame; } private set { isPlayingGame = value; } }

    public void PlayTankDamagedAnimation()
    {
        anim.Play(damagedAnim);
    }

    #region 코인 밎 다이아

    /// <summary>
    /// The setter clamps the stored value: -5 becomes 0, and positive infinity becomes
    /// double.MaxValue.
    /// </summary>
    public double Coin
    {
        get
        {
            return PlayerDataSaveManager.Instance.PlayerData.Coin;
        }
        set
        {
            if (value < 0) value = 0;
            else if (value >= double.MaxValue) value = double.MaxValue;

            PlayerDataSaveManager.Instance.PlayerData.Coin = value;
        }
    }

    public int Dia
    {
        get
        {
            return PlayerDataSaveManager.Instance.PlayerData.Dia;
        }
        set
        {
            // Negative balances down to -100000 are kept: 150000 is stored as 100000 and -200000
            // as -100000.
            value = Mathf.Clamp(value, -100000, 100000);
            PlayerDataSaveManager.Instance.PlayerData.Dia = value;
        }
    }

    public int AdsShowCount
    {
        get
        {
            return PlayerDataSaveManager.Instance.PlayerData.AdsShowCount;
        }
        set
        {
            PlayerDataSaveManager.Instance.PlayerData.AdsShowCount = value;
        }
    }

    /// <summary>
    /// The coin change and save happen before the coroutine's first yield, so a stopped earlier
    /// call has already applied its value; only its delayed view update is skipped, and the newer
    /// call's update shows the total.
    /// </summary>
    public void AddCoin(double value, bool isSave = true)
    {
        if (addCoinCor != null)
        {
            StopCoroutine(addCoinCor);
        }

        addCoinCor = StartCoroutine(IeAddCoin(value, isSave));
    }

    IEnumerator IeAddCoin(double value, bool isSave = true)
    {
        // The effect gets a tenth of value truncated to int: adding 25 passes 2.
        GoodsEffectManager.Instance.StartEffect(GoodsEffectPos, 0, (int)(value * 0.1));
        Coin += value;
        if (isSave)
        {
            PlayerDataSaveManager.Instance.Save(false);
        }

        // Listeners hear of the change at once, while the coin views update one realtime second
        // later.
        EventManager.Instance.EventPost(ConstValue.EventCoinChanged, this);

        yield return waitForAddGoods;

        CoinViewManager.Instance.UpdateCoinViews(Coin);

        addCoinCor = null;
    }

    /// <summary>
    /// Cached screen point at 50% width and 35% height of the main camera's viewport; on a
    /// 1080x1920 screen it is (540, 672, 0).
    /// </summary>
    public Vector3 GoodsEffectPos
    {
        get
        {
            if (goodsEffectPos.Equals(Vector3.zero))
            {
                goodsEffectPos = viewToScreenPos(new Vector3(0.5f, 0.35f, 0f));
            }

            return goodsEffectPos;
        }
    }

    public int BestAreaIndex
    {
        get
        {
            return PlayerDataSaveManager.Instance.PlayerData.BestPlanetIndex;
        }
        set
        {
            // Kept between 0 and 200: 250 is stored as 200, -3 as 0.
            PlayerDataSaveManager.Instance.PlayerData.BestPlanetIndex = Mathf.Clamp(value, 0, 200);
        }
    }

    public int CurrentPlanetIndex
    {
        get
        {
            // Stored in PlayerPrefs under its own key, not in PlayerData, and 0 when never set.
            return PlayerPrefs.GetInt("CurrentPlanetIndex0", 0);
        }
        set
        {
            PlayerPrefs.SetInt("CurrentPlanetIndex0", value);
        }
    }

    /// <summary>
    /// Works like AddCoin; isOnlyLocalSave is passed through to Save.
    /// </summary>
    public void AddDia(int value, bool isSave = true, bool isOnlyLocalSave = false)
    {
        if (addDiaCor != null)
        {
            StopCoroutine(addDiaCor);
        }

        addDiaCor = StartCoroutine(IeAddDia(value, isSave, isOnlyLocalSave));
    }

    IEnumerator IeAddDia(int value, bool isSave = true, bool isOnlyLocalSave = false)
    {
        GoodsEffectManager.Instance.StartEffect(GoodsEffectPos, 1, value);
        Dia += value;
        if (isSave)
        {
            PlayerDataSaveManager.Instance.Save(isOnlyLocalSave);
        }

        EventManager.Instance.EventPost(ConstValue.EventCoinChanged, this);

        yield return waitForAddGoods;

        CoinViewManager.Instance.UpdateDiaViews(Dia);

        addDiaCor = null;

    }

    private Vector3 viewToScreenPos(Vector3 viewPos)
    {
        return MainCamera.ViewportToScreenPoint(viewPos);
    }

    /// <summary>
    /// A negative price calls BanCheck and fails. Otherwise the price is taken only when the
    /// balance covers it, and the views update at once: with 50 dia, price 30 leaves 20 and returns
    /// true, price 60 shows the not-enough message and returns false with the balance unchanged.
    /// </summary>
    public bool SpendDia(int price, bool isNeedSave = true, bool isOnlyLocalSave = false)
    {
        if (price < 0)
        {
            BanCheck.Instance.Ban(20, true);
            return false;
        }

        if (price <= Dia)
        {
            Dia -= price;
            CoinViewManager.Instance.UpdateDiaViews(Dia);
            EventManager.Instance.EventPost(ConstValue.EventCoinChanged, this);

            if (isNeedSave)
            {
                PlayerDataSaveManager.Instance.Save(isOnlyLocalSave);
            }
            return true;
        }
        else
        {
            MessageManager.Instance.Open(ConstValue.notEnoughDiaMsg, 3f);
            return false;
        }
    }

    /// <summary>
    /// Same flow as SpendDia for coins; a price of 0 always succeeds and still posts the change
    /// event.
    /// </summary>
    public bool SpendCoin(double price, bool isNeedSave = true, bool isOnlyLocalSave = false)
    {
        if (price < 0)
        {
            BanCheck.Instance.Ban(21, true);
            return false;
        }
        if (price <= Coin)
        {
            Coin -= price;
            CoinViewManager.Instance.UpdateCoinViews(Coin);
            EventManager.Instance.EventPost(ConstValue.EventCoinChanged, this);

            if (isNeedSave)
            {
                PlayerDataSaveManager.Instance.Save(isOnlyLocalSave);
            }

            return true;
        }
        else
        {

            MessageManager.Instance.Open(ConstValue.notEnoughCoinMsg, 3f);
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Caches Camera.main on first use and queries it again if the cached camera has been
    /// destroyed, since Unity's null check treats destroyed objects as null.
    /// </summary>
    private Camera MainCamera
    {
        get
        {
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            return mainCamera;
        }
    }

    void Start()
    {
        Application.targetFrameRate = 60;

        // The normal end and the forced end run the same handler; the tank-destroy event only
        // plays the dead animation and the explosion effect.
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, (poster) =>
        {
            EventListenInGameStart();
        }));

        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(gameObject, (poster) =>
        {
            EventListenInGameEnd();
        }));

        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, new EventData(gameObject, (poster) =>
        {
            EventListenInGameEnd();
        }));

        EventManager.Instance.AddListener(ConstValue.EventTankDestory, new EventData(gameObject, (poster) =>
        {
            anim.Play(deadAnim);

            tank.ShowEffect((int)EEffectType.BombExpload, 0, transform, setDirAsHead: true);
        }));
    }

    /// <summary>
    /// SetTankSpeed with no argument resets extraMoveSpeed to 1 for the new game, and the kinematic
    /// body moves only through the transform.
    /// </summary>
    public void EventListenInGameStart()
    {
        AudioManager.Instance.PlayBgmByIndex(1);
        isOnGame = true;
        anim.Play(playAnim);
        isTankAlive = true;
        IsPlayingGame = true;

        IsSimulation = false;
        SetTankSpeed();

        tank.GetComponent<Collider2D>().enabled = true;
        rigid = tank.gameObject.AddComponent<Rigidbody2D>();
        rigid.bodyType = RigidbodyType2D.Kinematic;
    }

    /// <summary>
    /// IsPlayingGame stays true here; only InitTank, reached through DeadTank, clears it.
    /// </summary>
    public void EventListenInGameEnd()
    {
        AudioManager.Instance.PlayBgmByIndex(0);
        Destroy(rigid);
        isTankAlive = false;
        isOnGame = false;
    }

    /// <summary>
    /// Resets Time.timeScale to 1, then hides the tank and moves it back to its start pose with the
    /// idle animation.
    /// </summary>
    public void DeadTank()
    {
        Time.timeScale = 1;
        isTankAlive = false;
        SetTankActive(false);
        InitTank();

        anim.Play(idleAnim);
    }

    /// <summary>
    /// Position and scale go to the transform field, rotation to controllingObj.
    /// </summary>
    private void InitTank()
    {
        IsPlayingGame = false;
        transform.position = initPosTrs.position;
        controllingObj.transform.rotation = initPosTrs.rotation;
        transform.localScale = initPosTrs.localScale;

        tank.GetComponent<Collider2D>().enabled = false;

    }

    public void SetTankActive(bool isActive)
    {
        this.sr.enabled = isActive;
        tankSlotParent.SetActive(isActive);
        tankBodyCol.enabled = isActive;

        for (int i = 0; i < tankChildObjs.Length; i++)
        {
            tankChildObjs[i].SetActive(isActive);
        }
    }

    /// <summary>
    /// Counts equipped items up to the first null slot.
    /// </summary>
    public int GetEquipedTankSlotCount()
    {
        int count = 0;
        var nowSlots = slotGroups[currentUsedTankIndex].tankSlots;
        for (int i = 0; i < nowSlots.Count; i++)
        {
            if (nowSlots[i] == null) break;
            if (nowSlots[i].item != null)
                count++;


        }
        return count;
    }

    public bool IsTankHasAnyWeapone()
    {
        return GetEquipedTankSlotCount() > 0;
    }

    public int GetHiddenSlotCount()
    {
        return slotGroups[currentUsedTankIndex].CountOfHiddenSlot;
    }

    /// <summary>
    /// Equipped visible slots plus the current group's hidden slot count.
    /// </summary>
    public int GetEquipedAllSlotCount()
    {
        return GetEquipedTankSlotCount() + GetHiddenSlotCount();
    }

    public void SetTankSpeed(float speed = 1f)
    {
        extraMoveSpeed = speed;
    }

    /// <summary>
    /// Viewport (0,1) and (1,0) are the top-left and bottom-right corners, taken 10 units in front
    /// of the camera; the offset then widens the box outward, so corners (-5, 9) and (5, -9) become
    /// (-6.3, 10.3) and (6.3, -10.3).
    /// </summary>
    public void InitVisiableArea(bool isSimulation)
    {
        if (!isSimulation)
        {
            leftTopPos = MainCamera.ViewportToWorldPoint(new Vector3(0, 1, 10));
            rightBotPos = MainCamera.ViewportToWorldPoint(new Vector3(1, 0, 10));
        }
        else
        {
            leftTopPos = simulationCamera.ViewportToWorldPoint(new Vector3(0, 1, 10));
            rightBotPos = simulationCamera.ViewportToWorldPoint(new Vector3(1, 0, 10));
        }

        leftTopOffsetPos = leftTopPos + new Vector3(-offset, offset, 0);
        rightBotOffsetPos = rightBotPos + new Vector3(offset, -offset, 0);

        InitJoyStickArea();
    }

    public void InitJoyStickArea()
    {
        unmoveableAreaGruop.UpdateArea();
    }

    /// <summary>
    /// A new call cancels a pending one; the delay runs in scaled time.
    /// </summary>
    public void InitVisiableArea(bool isSimulation, float delay)
    {
        if (InitVisiableAreaCor != null)
        {
            StopCoroutine(InitVisiableAreaCor);
        }

        InitVisiableAreaCor = StartCoroutine(IeInitVisiableArea(isSimulation, delay));
    }

    IEnumerator IeInitVisiableArea(bool isSiumultaion, float delay)
    {
        yield return new WaitForSeconds(delay);

        InitVisiableArea(isSiumultaion);

        InitVisiableAreaCor = null;
    }

    /// <summary>
    /// Strictly inside the widened box: with the corners above, (6.3, 0) is outside.
    /// </summary>
    public bool CheckVisiable(Vector3 currentPos)
    {
        bool isVisiableArea = leftTopOffsetPos.x < currentPos.x
               && rightBotOffsetPos.x > currentPos.x
               && leftTopOffsetPos.y > currentPos.y
               && rightBotOffsetPos.y < currentPos.y;

        return isVisiableArea;
    }

    void Update()
    {
        #region 먼저 움직이기 전에 예외처리 먼저.

        // No movement or tire animation while the tank is not alive.
        if (IsTankAlive == false) return;

        // With no joystick input the tires switch to idle once and the tank stays put.
        if (JoystickController.vector.Equals(Vector2.zero))
        {
            if (tireAnimIndex != 0)
            {
                tireAnimIndex = 0;
                tireAnimationController.PlayIdleAnim();
            }
            return;
        }
        #endregion

        if (tireAnimIndex != 1)
        {
            tireAnimIndex = 1;
            tireAnimationController.PlayMoveAnim();
        }

        #region 조이스틱 기반 회전/이동 알고리즘

        joystickMoveSpeed = JoystickController.moveSpeed;
        joystickDir = JoystickController.vector.normalized;

        // During back-off the tank faces the world origin and drives toward it without raycasts;
        // every move in Update multiplies joystick speed, frame time, moveSpeed, slowRate,
        // extraMoveSpeed and tankSpeed, so 1 × 0.016 × 1 × 0.5 × 1 × 2 moves 0.016 units.
        if (nowTimeToBack > 0f)
        {
            controllingTrs.up = Vector3.zero - controllingTrs.position;


            transform.Translate(controllingTrs.up * joystickMoveSpeed * Time.deltaTime * moveSpeed * slowRate * extraMoveSpeed * TankData.tankSpeed, Space.World);

            nowTimeToBack -= Time.deltaTime;
            return;
        }
        else
        {
            // Two rays start 0.35 units forward and 0.35 units to either side of controllingTrs
            // and look ahead half of rayLangth for blocking layers.
            RaycastHit2D hit1 = Physics2D.Raycast(controllingTrs.position + (-controllingTrs.right + controllingTrs.up) * 0.35f,
                controllingTrs.up,
                rayLangth * 0.5f, unmovableArea);
            RaycastHit2D hit2 = Physics2D.Raycast(controllingTrs.position + (controllingTrs.right + controllingTrs.up) * 0.35f,
                controllingTrs.up,
                rayLangth * 0.5f, unmovableArea);

            #region 이동 불가 지역 회피

            // Both clear: move forward, then turn gradually toward the joystick direction.
            if (hit1.collider == null && hit2.collider == null)
            {
                transform.Translate(controllingTrs.up * joystickMoveSpeed * Time.deltaTime * moveSpeed * slowRate * extraMoveSpeed * TankData.tankSpeed, Space.World);
                controllingTrs.up = Vector3.Lerp(controllingTrs.up, joystickDir,
                    rotationSpeed * Time.deltaTime);
            }
            else if (hit1.collider != null && hit2.collider != null)
            {
                // Both blocked: face the opposite way and move that way in the same frame.
                controllingTrs.up = -controllingTrs.up;
                transform.Translate(controllingTrs.up * joystickMoveSpeed * Time.deltaTime * moveSpeed * slowRate * extraMoveSpeed * TankData.tankSpeed, Space.World);

            }
            else
            {
                // Exactly one ray hit, and this picks it; the tank turns toward the direction to
                // the hit point reflected about its normal, at 0.4 times the rotation speed, and
                // does not move this frame.
                RaycastHit2D hit = hit2.collider != null ? hit2 : hit1.collider != null ? hit1 : hit2;

                Vector3 dir = (Vector3)hit.point - transform.position;

                Vector3 normal = hit.normal;
                Vector3 refleted = Vector3.Reflect(dir, normal);

                float RotSpeed = 0.4f;

                controllingTrs.up = Vector3.Lerp(controllingTrs.up, refleted, rotationSpeed * RotSpeed * Time.deltaTime);
            }

            #endregion

            // Leaving the movable area starts half a second of back-off.
            if (unmoveableAreaGruop.CheckIsInsideOfArea(transform.position, -1) == false)
            {
                nowTimeToBack = 0.5f;
            }
        }

        lastPos = transform.position;
        #endregion
    }

    private void SwitchTank(DataTankAsItem _tankData)
    {
        this.sr.sprite = _tankData.ItemSprites[0];
        shadowSr.sprite = TankData.ItemSprites[0];
    }


    #region 디버프 및 버프 기능

    private Coroutine slowCor;
    /// <summary>
    /// Movement multiplier; 1 means no slow.
    /// </summary>
    float slowRate = 1;

    /// <summary>
    /// While a slow runs, a new rate at or below the active one is ignored: with 0.5 active, 0.3 is
    /// ignored and 0.7 restarts the slow at 0.7 for the full duration.
    /// </summary>
    public void Slow(float slowRate, float duration = 0.8f)
    {
        if (slowRate <= this.slowRate && slowCor != null)
            return;

        if (slowCor != null)
        {
            StopCoroutine(slowCor);
        }

        slowCor = StartCoroutine(IeSlowCuz(slowRate, duration));

        DamageUiManager.Instance.ShowTextUI(ConstValue.slowMsg, transform.position);
    }

    /// <summary>
    /// Duration is counted in scaled frame time, after which the rate returns to 1.
    /// </summary>
    IEnumerator IeSlowCuz(float slowRate, float duration = 0.8f)
    {
        this.slowRate = slowRate;
        float nowTime = 0;

        while (nowTime < duration)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }

        this.slowRate = 1f;

        slowCor = null;
    }

    private Coroutine dmgCuzCor;

    /// <summary>
    /// 일정 간격으로 탱크에 지속 데미지를 주는 함수.
    /// </summary>
    /// <param name="dmgCuzPower"></param>
    public void DamageCuz(int dmgCuzPower)
    {
        if (dmgCuzCor != null)
        {
            StopCoroutine(dmgCuzCor);
        }

        dmgCuzCor = StartCoroutine(IeDamageCuz(dmgCuzPower));
    }

    /// <summary>
    /// Deals five hits through IngameTank.Instance, one each time the collected time passes 0.5 s;
    /// the timer resets to 0 rather than subtracting, so each gap is slightly over 0.5 s, and a new
    /// call restarts the count.
    /// </summary>
    IEnumerator IeDamageCuz(int dmgCuzPower)
    {
        float nowTime = 0;
        float maxTime = 0.5f;

        int currentDmgCount = 0;
        int cuzDmgCount = 5;

        while (currentDmgCount < cuzDmgCount)
        {
            nowTime += Time.deltaTime;
            if (nowTime > maxTime)
            {
                nowTime = 0;

                IngameTank.Instance.Damaged(dmgCuzPower);
                currentDmgCount++;
            }
            yield return null;
        }
    }

    #endregion

    #region 타워 버프 코드
    private Coroutine powerUpCor;

    public float PowerUpRate = 1;

    /// <summary>
    /// A new call replaces the rate and restarts the full duration; PowerUpRate returns to 1 when
    /// it ends.
    /// </summary>
    public void PowerUp(float upRate, float duration)
    {
        if (powerUpCor != null)
        {
            StopCoroutine(powerUpCor);
        }

        powerUpCor = StartCoroutine(IePowerUp(upRate, duration));
    }

    IEnumerator IePowerUp(float upRate, float duration)
    {
        PowerUpRate = upRate;
        float nowTime = 0;

        while (nowTime < duration)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }

        PowerUpRate = 1f;

        powerUpCor = null;
    }

    private Coroutine shootTimeCor;

    public float AttackSpeedRate = 1;

    /// <summary>
    /// Same pattern as PowerUp for AttackSpeedRate.
    /// </summary>
    public void AttackSpeedUp(float attackSpeedRate, float duration)
    {
        if (shootTimeCor != null)
        {
            StopCoroutine(shootTimeCor);
        }

        shootTimeCor = StartCoroutine(IeAttackSpeedUp(attackSpeedRate, duration));
    }

    IEnumerator IeAttackSpeedUp(float attackSpeedRate, float duration)
    {
        AttackSpeedRate = attackSpeedRate;
        float nowTime = 0;

        while (nowTime < duration)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }

        AttackSpeedRate = 1f;

        shootTimeCor = null;
    }
    #endregion
}
