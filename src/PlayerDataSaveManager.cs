/*
 * Holds the game's item, stage, rank, ticket and trophy definitions as a scene singleton and pairs
 * them with the player's save. At Start it merges all weapon definitions into one array and, when
 * loading is enabled, asks FileIOManager for the save. The load callback either builds a default
 * save and registers a new player, or pads the save's lists to the current definitions, migrates
 * older saves, syncs the user id, sets IsLoadAll and shows pending rewards, update notices and a
 * tutorial promotion. Saving, renaming and server overwrite choices are passed on to
 * FileIOManager. PlayerSaveData keeps each guarded counter beside an unserialized hash and refuses
 * a write when the two no longer match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlsaVo;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;
using PelranoScripts.UI;

public class PlayerDataSaveManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its own object in Awake, so
    /// Instance keeps pointing at the first one.
    /// </summary>
    private static PlayerDataSaveManager instance;
    public static PlayerDataSaveManager Instance { get { return instance; } }

    /// <summary>
    /// When false, Start still builds the weapon array but never shows the loading panel or reads
    /// the save, so PlayerData stays null until something assigns it.
    /// </summary>
    [SerializeField]
    private bool isNeedDataLoad = true;

    /// <summary>
    /// Becomes true in OnSuccessDataLoadFromDB only after the save has been padded and migrated;
    /// IeRequestOverwirte waits on it before prompting.
    /// </summary>
    public bool IsLoadAll;
    public List<DataTrophy> dataTrophies = new List<DataTrophy>();

    public List<DataTankAsItem> tankAsItems = new List<DataTankAsItem>();
    public List<DataWeaponItem> mainGunItems = new List<DataWeaponItem>();
    public List<DataWeaponItem> subGunItems = new List<DataWeaponItem>();
    public List<DataWeaponItem> droneItems = new List<DataWeaponItem>();
    public List<RankData> rankDatas = new List<RankData>();
    public List<DataItem> RouletteItems = new List<DataItem>();
    public List<DataItem> treasureItems = new List<DataItem>();
    public List<DataPromotionTicket> dataPromotionTickets = new List<DataPromotionTicket>();
    /// <summary>
    /// Built in Start and not serialized, so it is null before Start runs.
    /// </summary>
    [System.NonSerialized]
    public DataWeaponItem[] allWeaponDatas;

    public DataStage stageData;
    public DataStage rankBattleData;

    /// <summary>
    /// Backing field for PlayerData; null until the load callback or a server overwrite assigns it.
    /// </summary>
    PlayerSaveData playerData;
    [SerializeField]
    DataLoadingPanel dataLoadingPanel;

    /// <summary>
    /// Counts new-player registrations started from Save or the load callback. Both stop
    /// registering once it reaches two, so a save that keeps coming back empty falls through to the
    /// normal path instead of reloading the scene again and again.
    /// </summary>
    int checkCount;

    private void Awake()
    {
        // The duplicate removes its whole object at once, so the first manager keeps its lists and
        // save.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        else
            instance = this;
    }

    /// <summary>
    /// Unity calls this after a scene loads; every tank, main gun, sub gun and drone definition
    /// refreshes its linked slot for the new scene.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        var tankAsLength = tankAsItems.Count;
        for (int i = 0; i < tankAsLength; i++)
        {
            tankAsItems[i].RefreshLinkedSlot();
        }
        var mainLength = mainGunItems.Count;
        for (int i = 0; i < mainLength; i++)
        {
            mainGunItems[i].RefreshLinkedSlot();
        }
        var subGunLength = subGunItems.Count;
        for (int i = 0; i < subGunLength; i++)
        {
            subGunItems[i].RefreshLinkedSlot();
        }
        var droneLength = droneItems.Count;
        for (int i = 0; i < droneLength; i++)
        {
            droneItems[i].RefreshLinkedSlot();
        }
    }

    public DataTrophy GetDataTrophyByIndex(int index)
    {
        return dataTrophies[index];
    }

    public Stage GetStage(int index)
    {
        return stageData.GetStageData(index);
    }

    public Stage GetRankBattleStageDataByIndex(int index)
    {
        return rankBattleData.GetStageData(index);
    }

    /// <summary>
    /// Indexes straight into the list for the given type, so an index past the end throws; a type
    /// other than the four listed returns null.
    /// </summary>
    public DataWeaponItem GetWeapon(ItemType type, int index)
    {
        switch (type)
        {
            case ItemType.Tank:
                return tankAsItems[index];
            case ItemType.MainGun:
                return mainGunItems[index];
            case ItemType.SubGun:
                return subGunItems[index];
            case ItemType.Drone:
                return droneItems[index];
        }
        return default;
    }

    public PlayerSaveData PlayerData
    {
        get => playerData;
        set { playerData = value; }
    }

    void Start()
    {
        // Concatenation order fixes positions in allWeaponDatas: with 3 main guns, 2 sub guns, 2
        // drones and 4 tanks, indices 0-2 are main guns, 3-4 sub guns, 5-6 drones and 7-10 tanks.
        DataWeaponItem[] main = mainGunItems.ToArray();
        DataWeaponItem[] sub = subGunItems.ToArray();
        DataWeaponItem[] drone = droneItems.ToArray();
        DataWeaponItem[] tank = tankAsItems.ToArray();
        allWeaponDatas = main.Concat(sub).Concat(drone).Concat(tank).ToArray();

        if (isNeedDataLoad)
        {
            // The panel is shown before the request, so the callback's UpdateRate and Finish calls
            // act on a visible panel.
            dataLoadingPanel.gameObject.SetActive(true);
            DataLoadFromDB();
        }
    }

    /// <summary>
    /// While connected, a player whose user id is not positive is registered instead of saved, at
    /// most twice per manager; on that path nothing is saved, callback is not invoked and the
    /// registration callback reloads the current scene. Once HasBeenUnconnected is true the save is
    /// always local, whatever isOnlyLocalSave says, and no registration is tried.
    /// </summary>
    public void Save(bool isOnlyLocalSave = false, bool isNeedCheckNewPlayer = true, UnityAction callback = null)
    {
        if (AlsaVo.Init.HasBeenUnconnected == false)
        {
            if (isNeedCheckNewPlayer)
            {
                if (AlsaVo.Init.LocalUserId <= 0
                     && checkCount < 2)
                {
                    checkCount++;
                    NewPlayerByNowData();
                    return;
                }
            }
            FileIOManager.Instance.SaveData(PlayerData, callback, isOnlyLocalSave);
        }
        else
        {
            FileIOManager.Instance.SaveData(PlayerData, callback, true);
        }
    }

    public void LoadSceneWithOutLoading(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void NewPlayer(PlayerSaveData data, UnityAction callback)
    {
        FileIOManager.Instance.NewData(data, callback);
    }

    /// <summary>
    /// Registers the current PlayerData as a new player and reloads the current scene when
    /// FileIOManager calls back.
    /// </summary>
    public void NewPlayerByNowData()
    {
        NewPlayer(PlayerData, () => { LoadCurrentScene(); });
    }

    /// <summary>
    /// A non-positive id starts registration of the current save instead; nickName, dia and
    /// callback are not used on that path.
    /// </summary>
    public void ChangeName(int localUserId, string nickName, int dia, UnityAction<int> callback)
    {
        if (localUserId <= 0)
        {
            NewPlayerByNowData();
        }
        else
        {
            FileIOManager.Instance.ChangeName(localUserId, nickName, dia, callback);
        }
    }

    public void SaveStageClear(double rewardCoin, int rewardDia, double bestScore, int bestStage, int zombieKillCount, int playCount)
    {
        FileIOManager.Instance.SaveStageClear(rewardCoin, rewardDia, bestScore, bestStage, zombieKillCount, playCount);
    }

    public void SaveRoulette(int rewardDia, bool isAdsRoullet)
    {
        FileIOManager.Instance.SaveRoulette(rewardDia, isAdsRoullet);
    }

    public void NewSaveRoulette(int rewardDia, bool isAdsRoullet, long nextRouletteTime, long nextRouletteAdsTime)
    {
        FileIOManager.Instance.NewSaveRoulette(rewardDia, isAdsRoullet, nextRouletteTime, nextRouletteAdsTime);
    }

    /// <summary>
    /// Callback for FileIOManager.LoadData; a null data argument is handled as a first run.
    /// </summary>
    void OnSuccessDataLoadFromDB(PlayerSaveData data)
    {
        PlayerData = data;
        if (PlayerData == null)
        {
            // A null load builds a default save from the definitions and stores it locally without
            // the new-player check, then registers it and reloads the scene. After two attempts it
            // falls through and runs the rest of this method on the default save.
            PlayerData = new PlayerSaveData(tankAsItems, mainGunItems, subGunItems, droneItems, rankDatas, dataPromotionTickets, dataTrophies);
            Save(true, false);
            if (checkCount < 2)
            {
                checkCount++;
                dataLoadingPanel.UpdateRate(0.8f);
                NewPlayer(PlayerData, LoadCurrentScene);
                return;
            }
        }

        dataLoadingPanel.UpdateRate(0.95f);

        // Each loop appends defaults only for definitions beyond the save's current count and
        // leaves saved entries intact: a save with 3 main guns against 5 definitions gains entries
        // 3 and 4 with zero values. A save longer than the definitions is left as it is.
        for (int i = PlayerData.mainGunDatas.Count; i < mainGunItems.Count; i++)
        {
            PlayerData.mainGunDatas.Add(new SaveItemData(i, ItemType.MainGun, 0, 0, 0, 0));
        }

        for (int i = PlayerData.subGunDatas.Count; i < subGunItems.Count; i++)
        {
            PlayerData.subGunDatas.Add(new SaveItemData(i, ItemType.SubGun, 0, 0, 0, 0));
        }

        for (int i = PlayerData.tankDatas.Count; i < tankAsItems.Count; i++)
        {
            PlayerData.tankDatas.Add(new SaveItemData(i, ItemType.Tank, 0, 0, 0, 0));
        }

        // One slot list per tank, sized from that tank's slotDatas, matching what the constructor
        // builds for a new save.
        for (int i = PlayerData.slotDatas.Count; i < tankAsItems.Count; i++)
        {
            PlayerData.slotDatas.Add(new PlayerSlotData(tankAsItems[i].slotDatas.Length));
        }

        for (int i = PlayerData.droneDatas.Count; i < droneItems.Count; i++)
        {
            PlayerData.droneDatas.Add(new SaveItemData(i, ItemType.Drone, 0, 0, 0, 0));
        }

        // Added rank rewards start as not collected, unlike the constructor, which marks the first
        // one as collected.
        for (int i = PlayerData.rankQuestRewardHasGotten.Count; i < rankDatas.Count; i++)
        {
            PlayerData.rankQuestRewardHasGotten.Add(false);
        }

        for (int i = PlayerData.ticketDatas.Count; i < dataPromotionTickets.Count; i++)
        {
            PlayerData.ticketDatas.Add(new SaveTicketData(i, dataPromotionTickets[i].promotionType, 0));
        }

        for (int i = PlayerData.obtainTrophiesData.Count; i < dataTrophies.Count; i++)
        {
            PlayerData.obtainTrophiesData.Add(new ObtainTrophy(i, 0));
        }

        // An empty client version, or a numeric one below the threshold, marks the save for
        // EditData. Dots become zeros before parsing, so "1.2.3" becomes 10203, which is below the
        // threshold and is migrated. A version that still fails to parse, such as one with
        // letters, is not migrated.
        bool hasBeen1Point0Version = false;
        if (string.IsNullOrEmpty(PlayerData.clientVersion))
        {
            hasBeen1Point0Version = true;
        }
        else
        {
            int version;
            if (int.TryParse(PlayerData.clientVersion.Replace('.', '0'), out version))
            {
                int has1Point4VersionIndex = 1004001;
                if (version < has1Point4VersionIndex)
                {
                    hasBeen1Point0Version = true;
                }
            }
        }

        if (hasBeen1Point0Version)
        {
            EditData();
        }

        if (TankManager.Instance)
        {
            TankManager.Instance.TankData = TankManager.Instance.TankData;
        }
        // The save's user id wins. The id held in AlsaVo.Init is written into the save only when
        // the save has none.
        if (PlayerData.local_user_id > 0)
        {
            AlsaVo.Init.LocalUserId = PlayerData.local_user_id;
        }
        else if (AlsaVo.Init.LocalUserId > 0)
        {
            PlayerData.local_user_id = AlsaVo.Init.LocalUserId;
        }

        // A player with ten or more plays gets this fixed tutorial index, whatever the saved one
        // was.
        if (PlayerData.playCount >= 10)
        {
            PlayerData.tutorialIndex = 13;
        }

        // Set before the panel finishes, so a pending overwrite prompt in IeRequestOverwirte can
        // go ahead from here on.
        IsLoadAll = true;

        // Coming from the logo, the panel waits for a tap instead of finishing; the flag is
        // cleared so later loads finish directly.
        if (LoadingSceneManager.IsLoadFromLogo)
        {
            dataLoadingPanel.SetActiveRateObj(false);
            dataLoadingPanel.SetActiveTapToStartBtn(true);
            LoadingSceneManager.IsLoadFromLogo = false;
        }
        else
        {
            dataLoadingPanel.Finish();
        }

        DataEditor.Instance.ValidCheck();

        // A state of 1 clears other alerts and shows an update notice; 2 switches straight to the
        // Update scene without the loading screen.
        if (PlayerData.update_state == 1)
        {
            AlertManager.Instance.MakeSureOtehrAlertOff();
            AlertManager.Instance.MsgAlert(ConstValue.HasBeenUpdatedMsg);
        }
        else if(PlayerData.update_state == 2)
        {
            LoadSceneWithOutLoading("Update");
        }

        // The pending reward is shown once and then cleared and saved, so it is not granted again
        // on the next load. The alert uses the first treasure item whose addGoodValue does not
        // exceed the reward; Find gives null when none fits. The flying gems start from the tank
        // manager, so a scene without one (the ranking) shows only the alert.
        if (PlayerData.reward_dia > 0)
        {
            if (TankManager.Instance)
            {
                AlsaVo.GoodsEffectManager.Instance.StartEffect(TankManager.Instance.GoodsEffectPos,
                        1, PlayerData.reward_dia);
            }
            var item = treasureItems.Find(obj => obj.addGoodValue <= PlayerData.reward_dia);
            AlertManager.Instance.RewardAlert(string.Format(ConstValue.RewardDiaGivenMsg, PlayerData.reward_dia), item);
            AudioManager.Instance.PlaySfxByIndex((int)SfxClipName.REWARD);
            PlayerData.reward_dia = 0;
            Save(false);
        }

        // The tutorial promotion runs only in a scene with a tank manager, at tutorial step 8,
        // while the first tank is unpromoted and a tank promotion ticket is held. A successful
        // PromotionProcess refreshes that tank's button, shows the reward and moves the tutorial
        // on by one step.
        if (TankManager.Instance)
        {
            if (TutorialManager.Instance.TutorialIndex == 8)
            {
                if (PlayerData.tankDatas[0].currentPromotionLevel == 0)
                {
                    if (PlayerData.ticketDatas.Find(obj => obj.ticketType.Equals(ItemType.Tank)).ObtainCount > 0)
                    {
                        var item = tankAsItems[0];
                        if (item.PromotionProcess())
                        {
                            WeaponBtnManager.Instance.UpdateContent(item);
                            AlertManager.Instance.RewardAlert(string.Format(ConstValue.HasBeenPromotedMsg, item.itemName), item);
                            TutorialManager.Instance.TutorialIndex++;
                        }
                        
                    }
                }
            }
        }

        // Runs after every alert above has been raised.
        AlertManager.Instance.CheckMessage();
    }

    /// <summary>
    /// LoadCount is raised before the request, so it counts attempts rather than successful loads.
    /// </summary>
    void DataLoadFromDB()
    {
        AlsaVo.Init.LoadCount++;
        FileIOManager.Instance.LoadData(OnSuccessDataLoadFromDB);
    }

    /// <summary>
    /// Runs only for saves flagged as old by the version check. For each definition whose buyType
    /// and pastBuyType are both Lottery, the save entry with the matching itemIndex gets its
    /// lottery count set to its obtain count; entries are matched by itemIndex, not by list
    /// position.
    /// </summary>
    void EditData()
    {
        for (int i = 0; i < tankAsItems.Count; i++)
        {
            if (tankAsItems[i].buyType.Equals(BuyType.Lottery) && tankAsItems[i].pastBuyType.Equals(BuyType.Lottery))
            {
                var item = PlayerData.tankDatas.Find(obj => obj.index == tankAsItems[i].itemIndex);
                item.currentFromLotteryCount = item.currentObtainCount;
            }
        }
        for (int i = 0; i < mainGunItems.Count; i++)
        {
            if (mainGunItems[i].buyType.Equals(BuyType.Lottery) && mainGunItems[i].pastBuyType.Equals(BuyType.Lottery))
            {
                var item = PlayerData.mainGunDatas.Find(obj => obj.index == mainGunItems[i].itemIndex);
                item.currentFromLotteryCount = item.currentObtainCount;
            }
        }
        for (int i = 0; i < subGunItems.Count; i++)
        {
            if (subGunItems[i].buyType.Equals(BuyType.Lottery) && subGunItems[i].pastBuyType.Equals(BuyType.Lottery))
            {
                var item = PlayerData.subGunDatas.Find(obj => obj.index == subGunItems[i].itemIndex);
                item.currentFromLotteryCount = item.currentObtainCount;
            }
        }
        for (int i = 0; i < droneItems.Count; i++)
        {
            if (droneItems[i].buyType.Equals(BuyType.Lottery) && droneItems[i].pastBuyType.Equals(BuyType.Lottery))
            {
                var item = PlayerData.droneDatas.Find(obj => obj.index == droneItems[i].itemIndex);
                item.currentFromLotteryCount = item.currentObtainCount;
            }
        }
    }

    /// <summary>
    /// Only one overwrite prompt coroutine runs at a time; a new request stops the old one first.
    /// </summary>
    Coroutine overwriteCor;
    public void RequestOverwirte(PlayerSaveData serverData)
    {
        if (overwriteCor != null)
        {
            StopCoroutine(overwriteCor);
        }

        overwriteCor = StartCoroutine(IeRequestOverwirte(serverData));
    }

    /// <summary>
    /// Waits until the save has loaded, then offers server data or local data. BestPlanetIndex is
    /// shown plus one, so index 0 reads as 1.
    /// </summary>
    IEnumerator IeRequestOverwirte(PlayerSaveData serverData)
    {
        yield return new WaitUntil(() => IsLoadAll);

        AlertManager.Instance.CallbackAlert(
                string.Format(ConstValue.OverwriteGuideMsg, serverData.BestPlanetIndex + 1),
                ConstValue.LoadFromServerBtnMsg, delegate { overWriteFromServerConfirm(serverData); },
                ConstValue.SaveCurrentDataBtnMsg, delegate { overWriteToServerConfirm(serverData); }, true, -1, false);
    }

    /// <summary>
    /// Confirming adopts the server's user id and data, saves fully without the new-player check,
    /// then loads the first map. Cancelling reopens the choice through RequestOverwirte.
    /// </summary>
    void overWriteFromServerConfirm(PlayerSaveData serverData)
    {
        AlertManager.Instance.CallbackAlert(ConstValue.FromServerToLocalPanelMsg, ConstValue.DoitMsg,
            delegate
            {
                AlsaVo.Init.LocalUserId = serverData.local_user_id;
                PlayerData = serverData;
                Save(false, false, LoadFirstMap);
            },
             ConstValue.CancelMsg, delegate { RequestOverwirte(serverData); },
             true, -1, false);
    }

    /// <summary>
    /// Confirming asks FileIOManager to overwrite the server record using both ids, then reloads
    /// the current scene; local PlayerData is kept as it is. Cancelling returns to the choice.
    /// </summary>
    void overWriteToServerConfirm(PlayerSaveData serverData)
    {
        AlertManager.Instance.CallbackAlert(ConstValue.FromLocalToServerPanelMsg, ConstValue.DoitMsg,
            delegate { FileIOManager.Instance.OverWriteData(serverData.local_user_id, PlayerData.local_user_id, LoadCurrentScene); },
             ConstValue.CancelMsg, delegate { RequestOverwirte(serverData); },
             true, -1, false);
    }

    public void LoadCurrentScene()
    {
        LoadingSceneManager.LoadScene(AlsaVo.Init.CurrentLoadScene);
    }

    /// <summary>
    /// Resets the current planet to the first before loading NewPlay0, so it needs a TankManager
    /// instance to exist.
    /// </summary>
    public void LoadFirstMap()
    {
        TankManager.Instance.CurrentPlanetIndex = 0;
        LoadingSceneManager.LoadScene("NewPlay0");
    }
}

/// <summary>
/// One tank's slots as weapon indices, one entry per slot.
/// </summary>
[System.Serializable]
public class PlayerSlotData
{
    public List<int> weaponIndex = new List<int>();

    /// <summary>
    /// Every slot starts at -1; a length of 0 gives an empty list.
    /// </summary>
    public PlayerSlotData(int length)
    {
        for (int i = 0; i < length; i++)
        {
            weaponIndex.Add(-1);
        }
    }

    /// <summary>
    /// XORs each index onto a fixed seed, so order does not matter and equal pairs cancel: [2, 2]
    /// and [] both give the seed, while [2, 5] gives the seed XOR 7.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = 33423423;
        if (weaponIndex != null)
        {
            for (int i = 0; i < weaponIndex.Count; i++)
            {
                hashCode ^= weaponIndex[i];
            }
        }
        return hashCode;
    }
}

/// <summary>
/// Player state written by JsonUtility. Public fields and [SerializeField] fields go into the JSON,
/// while the private, unmarked nullable hash fields stay out and start null after each load.
/// </summary>
[System.Serializable]
public class PlayerSaveData
{
    public string token = string.Empty;
    public string nickName = string.Empty;
    public string message = string.Empty;
    public int local_user_id = -1;

    public int update_state = 0;
    public int ban_code = 0;
    public int reward_dia = 0;
    public string clientVersion = string.Empty;

    public bool IsCoinDouble = false;
    public bool IsCleanAds = false;
    public int tutorialIndex = 0;
    public int currentUsedTankIndex = 0;
    public int playCount = 0;

    /// <summary>
    /// Each guarded value has a nullable hash beside it. Null means no write has been checked yet,
    /// so the first set after construction or loading is always accepted.
    /// </summary>
    [SerializeField]
    double coin;
    int? coinHash;

    [SerializeField]
    int dia;
    int? diaHash;

    [SerializeField]
    double bestScore = 0;
    int? bestScoreHash;

    [SerializeField]
    int zombieKillCount;
    int? zombieKillCountHash;

    /// <summary>
    /// Stored as Windows file time; both roulette times default to the moment the object is built.
    /// </summary>
    [SerializeField]
    long nextRouletteTime = System.DateTime.Now.ToFileTime();
    long? nextRouletteTimeHash;

    [SerializeField]
    long nextRouletteAdsTime = System.DateTime.Now.ToFileTime();
    long? nextRouletteAdsTimeHash;

    [SerializeField]
    int bestPlanetIndex;
    int? bestPlanetIndexHash;

    [SerializeField]
    int adsShowCount;
    int? adsShowCountHash;

    [SerializeField]
    int lotteryTryCount;
    int? lotteryTryCountHash;

    [SerializeField]
    int rouletteTryCount = 0;
    int? rouletteTryCountHash;

    [SerializeField]
    int bestStageIndex;
    int? bestStageIndexHash;

    [SerializeField]
    int lotteryRate = 5;
    int? lotteryRateHash;

    const string warningTitle = "WARNING";
    const string warningDesc = "Memory modulation has been detacted.";

    /// <summary>
    /// Mixed into every guard hash by XOR.
    /// </summary>
    const int hash = 1230280554;

    public SaveTicketData rankBattleTicketData = new SaveTicketData(0, ItemType.RankBattle, 0);
    [System.NonSerialized]
    public DataRanking rankingData;

    public List<SaveItemData> tankDatas = new List<SaveItemData>();
    public List<SaveItemData> mainGunDatas = new List<SaveItemData>();
    public List<SaveItemData> subGunDatas = new List<SaveItemData>();
    public List<SaveItemData> droneDatas = new List<SaveItemData>();

    public List<PlayerSlotData> slotDatas = new List<PlayerSlotData>();

    public int reinfoce_kit_tank = 0;
    public int reinfoce_kit_maingun = 0;
    public int reinfoce_kit_subgun = 0;
    public int reinfoce_kit_drone = 0;

    public List<SaveTicketData> ticketDatas = new List<SaveTicketData>();

    public List<ObtainTrophy> obtainTrophiesData = new List<ObtainTrophy>();

    /// <summary>
    /// Builds a default save sized to the given definitions. The first tank, main gun and sub gun
    /// start owned with a count of 1, so an empty tank, main gun or sub gun list throws.
    /// rankQuestRewardHasGotten is declared at the end, but its field initializer runs before this
    /// body, so it already exists here.
    /// </summary>
    public PlayerSaveData(List<DataTankAsItem> tankAsItems, List<DataWeaponItem> mainGunItems, List<DataWeaponItem> subGunItems,
        List<DataWeaponItem> droneItems, List<RankData> rankDatas, List<DataPromotionTicket> ticketDatas,
        List<DataTrophy> trophiesData)
    {
        for (int i = 0; i < tankAsItems.Count; i++)
        {
            tankDatas.Add(new SaveItemData(i, ItemType.Tank, 0, 0, 0, 0));
            slotDatas.Add(new PlayerSlotData(tankAsItems[i].slotDatas.Length));
        }

        for (int i = 0; i < mainGunItems.Count; i++)
        {
            mainGunDatas.Add(new SaveItemData(i, ItemType.MainGun, 0, 0, 0, 0));
        }

        for (int i = 0; i < subGunItems.Count; i++)
        {
            subGunDatas.Add(new SaveItemData(i, ItemType.SubGun, 0, 0, 0, 0));
        }

        for (int i = 0; i < droneItems.Count; i++)
        {
            droneDatas.Add(new SaveItemData(i, ItemType.Drone, 0, 0, 0, 0));
        }

        for (int i = 0; i < rankDatas.Count; i++)
        {
            // Only the first rank reward starts marked as collected.
            rankQuestRewardHasGotten.Add(i == 0);
        }

        for (int i = 0; i < ticketDatas.Count; i++)
        {
            this.ticketDatas.Add(new SaveTicketData(i, ticketDatas[i].promotionType, 0));
        }

        for (int i = 0; i < trophiesData.Count; i++)
        {
            obtainTrophiesData.Add(new ObtainTrophy(i, 0));
        }

        // Built from the default values, so it carries id -1 and an empty name. It is not
        // serialized, so a loaded save has no rankingData until something sets it.
        rankingData = new DataRanking(local_user_id, nickName, -1, -1, -1, obtainTrophiesData);
        tankDatas[0].currentObtainCount = 1;
        mainGunDatas[0].currentObtainCount = 1;
        subGunDatas[0].currentObtainCount = 1;
    }

    /// <summary>
    /// JSON text of the serialized fields, as produced by JsonUtility.
    /// </summary>
    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// Folds guarded values and item lists into one int by XOR. The sum of the two roulette times
    /// is cast to int, which keeps its low 32 bits. Each reward flag adds 1543 or 34543, and tank,
    /// slot, drone and gun entries add their own hashes. Because XOR is used throughout, list order
    /// does not affect the result.
    /// </summary>
    public override int GetHashCode()
    {
        int titmeTick = (int)(nextRouletteAdsTime + nextRouletteTime);
        int hashCode = StringNumber.ToInt(coin) ^ dia ^ bestScore.GetHashCode()
        ^ zombieKillCount ^ bestPlanetIndex ^ adsShowCount
        ^ lotteryTryCount ^ bestStageIndex ^ titmeTick;

        if (rankQuestRewardHasGotten != null)
        {
            for (int i = 0; i < rankQuestRewardHasGotten.Count; i++)
            {
                hashCode ^= rankQuestRewardHasGotten[i] ? 1543 : 34543;
            }
        }

        if (tankDatas != null)
        {
            for (int i = 0; i < tankDatas.Count; i++)
            {
                hashCode ^= tankDatas[i].GetHashCode();
            }
        }

        if (slotDatas != null)
        {
            for (int i = 0; i < slotDatas.Count; i++)
            {
                hashCode ^= slotDatas[i].GetHashCode();
            }
        }

        if (droneDatas != null)
        {
            for (int i = 0; i < droneDatas.Count; i++)
            {
                hashCode ^= droneDatas[i].GetHashCode();
            }
        }

        if (subGunDatas != null)
        {
            for (int i = 0; i < subGunDatas.Count; i++)
            {
                hashCode ^= subGunDatas[i].GetHashCode();
            }
        }

        if (mainGunDatas != null)
        {
            for (int i = 0; i < mainGunDatas.Count; i++)
            {
                hashCode ^= mainGunDatas[i].GetHashCode();
            }
        }

        return hashCode;
    }

    /// <summary>
    /// Raw stored file-time values, unlike NextRouletteTime and NextRouletteAdsTime, which convert
    /// to DateTime.
    /// </summary>
    public long NextRouletteTimePostOnly { get { return nextRouletteTime; } }
    public long NextRouletteAdsTimePostOnly { get { return nextRouletteAdsTime; } }

    void ShowMemoryModulationDetacted()
    {
        AlsaVo.CommonError.Instance.Show(warningTitle, warningDesc);
    }

    /// <summary>
    /// Guarded setter. If a hash exists and no longer equals the stored value's hash XOR the
    /// constant, the write is refused and the warning is shown; otherwise the value is stored.
    /// Either way the hash is rebuilt from the stored value, so after a refusal the next write is
    /// accepted. The getter does no check.
    /// </summary>
    public double Coin
    {
        get => coin;
        set
        {
            if (coinHash.HasValue)
            {
                if (coinHash != (coin.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    coin = value;
                }
            }
            else
            {
                coin = value;
            }
            coinHash = coin.GetHashCode() ^ hash;
        }
    }
    /// <summary>
    /// Same guard as Coin. For an int, GetHashCode is the value itself, so dia ^ hash matches the
    /// check above.
    /// </summary>
    public int Dia
    {
        get => dia;
        set
        {
            if (diaHash.HasValue)
            {
                if (diaHash != (dia.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    dia = value;
                }
            }
            else
            {
                dia = value;
            }
            diaHash = dia ^ hash;
        }
    }
    public double BestScore
    {
        get => bestScore;
        set
        {
            if (bestScoreHash.HasValue)
            {
                if (bestScoreHash != (bestScore.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    bestScore = value;
                }
            }
            else
            {
                bestScore = value;
            }
            bestScoreHash = bestScore.GetHashCode() ^ hash;
        }
    }
    public int ZombieKillCount
    {
        get => zombieKillCount;
        set
        {
            if (zombieKillCountHash.HasValue)
            {
                if (zombieKillCountHash != (zombieKillCount.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    zombieKillCount = value;
                }
            }
            else
            {
                zombieKillCount = value;
            }
            zombieKillCountHash = zombieKillCount.GetHashCode() ^ hash;
        }
    }
    /// <summary>
    /// The guard and hash use the stored file time, not the DateTime; a set converts value with
    /// ToFileTime first.
    /// </summary>
    public System.DateTime NextRouletteTime
    {
        get => System.DateTime.FromFileTime(nextRouletteTime);
        set
        {
            if (nextRouletteTimeHash.HasValue)
            {
                if (nextRouletteTimeHash != (nextRouletteTime.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    nextRouletteTime = value.ToFileTime();
                }
            }
            else
            {
                nextRouletteTime = value.ToFileTime();
            }
            nextRouletteTimeHash = (nextRouletteTime.GetHashCode() ^ hash);
        }
    }
    public System.DateTime NextRouletteAdsTime
    {
        get => System.DateTime.FromFileTime(nextRouletteAdsTime);
        set
        {
            if (nextRouletteAdsTimeHash.HasValue)
            {
                if (nextRouletteAdsTimeHash != (nextRouletteAdsTime.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    nextRouletteAdsTime = value.ToFileTime();
                }
            }
            else
            {
                nextRouletteAdsTime = value.ToFileTime();
            }
            nextRouletteAdsTimeHash = (nextRouletteAdsTime.GetHashCode() ^ hash);
        }
    }
    /// <summary>
    /// This and the setters below repeat the Coin guard on their own fields and hashes.
    /// </summary>
    public int BestPlanetIndex
    {
        get => bestPlanetIndex;
        set
        {
            if (bestPlanetIndexHash.HasValue)
            {
                if (bestPlanetIndexHash != (bestPlanetIndex.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    bestPlanetIndex = value;
                }
            }
            else
            {
                bestPlanetIndex = value;
            }
            bestPlanetIndexHash = (bestPlanetIndex.GetHashCode() ^ hash);
        }
    }
    public int AdsShowCount
    {
        get => adsShowCount;
        set
        {
            if (adsShowCountHash.HasValue)
            {
                if (adsShowCountHash != (adsShowCount.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    adsShowCount = value;
                }
            }
            else
            {
                adsShowCount = value;
            }
            adsShowCountHash = (adsShowCount.GetHashCode() ^ hash);
        }
    }
    public int LotteryTryCount
    {
        get => lotteryTryCount;
        set
        {
            if (lotteryTryCountHash.HasValue)
            {
                if (lotteryTryCountHash != (lotteryTryCount.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    lotteryTryCount = value;
                }
            }
            else
            {
                lotteryTryCount = value;
            }
            lotteryTryCountHash = (lotteryTryCount.GetHashCode() ^ hash);
        }
    }
    public int RouletteTryCount
    {
        get => rouletteTryCount;
        set
        {
            if (rouletteTryCountHash.HasValue)
            {
                if (rouletteTryCountHash != (rouletteTryCount.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    rouletteTryCount = value;
                }
            }
            else
            {
                rouletteTryCount = value;
            }
            rouletteTryCountHash = (rouletteTryCount.GetHashCode() ^ hash);
        }
    }
    public int BestStageIndex
    {
        get => bestStageIndex;
        set
        {
            if (bestStageIndexHash.HasValue)
            {
                if (bestStageIndexHash != (bestStageIndex.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    bestStageIndex = value;
                }
            }
            else
            {
                bestStageIndex = value;
            }
            bestStageIndexHash = (bestStageIndex.GetHashCode() ^ hash);
        }
    }

    /// <summary>
    /// Starts at 5 in a new save; guarded like the others.
    /// </summary>
    public int LotteryRate
    {
        get => lotteryRate;
        set
        {
            if (lotteryRateHash.HasValue)
            {
                if (lotteryRateHash != (lotteryRate.GetHashCode() ^ hash))
                {
                    ShowMemoryModulationDetacted();
                }
                else
                {
                    lotteryRate = value;
                }
            }
            else
            {
                lotteryRate = value;
            }
            lotteryRateHash = (lotteryRate.GetHashCode() ^ hash);
        }
    }

    public float topRate = 1;

    /// <summary>
    /// One flag per rank definition; padded to the rank count when a save is loaded.
    /// </summary>
    public List<bool> rankQuestRewardHasGotten = new List<bool>();
}
