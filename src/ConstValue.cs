/*
 * Holds the game's shared constants: integer event ids, fade canvas indices, caps and prices, key
 * strings, fixed format strings, and many static text properties. Each text property asks
 * Language.Instance for a text by section name and key every time it is read. Most use the private
 * constValueKey section, some use literal section names, and the buy, upgrade and reward texts
 * combine PopupTag with a key field. The only state here is a set of public static strings that
 * can be reassigned at runtime, and such a change affects every later reader.
 */
using UnityEngine;
using AlsaVo;

public class ConstValue
{
	/// <summary>
	/// These strings are matched exactly, case included, by whatever code receives them, so editing
	/// a value changes what that code looks for.
	/// </summary>
	public const string LoadingSceneName = "AsyncLoading";
	public const string loadSeneKey = "LoadSceneKey";

	public const string gpgsId = "EDITOR_UKS16";

	public const int maxRankingViewAmount = 100;

	/// <summary>
	/// This is a static field rather than a const, so it can be reassigned at runtime and every
	/// later read sees the new value.
	/// </summary>
	public static string SaveUrl = "https://madtank.example/game/user/save";

	#region // event message ========

	/// <summary>
	/// Event ids run from 1 through 40 with no gaps and no repeats. DraggableRectBtn posts
	/// EventClickOther through EventManager.Instance.EventPost using only this integer, so a new
	/// event must take an unused number such as 41, or two events would share an id.
	/// </summary>
	public const int EventInGameStart = 1;
	public const int EventInGameEnd = 2;
	public const int EventInGameForcedEnd = 3;
	public const int EventBossDestory = 4;
	public const int EventEnemyDestory = 5;
	public const int EventTankDestory = 6;
	public const int EventItemEquip = 7;
	public const int EventItemUnequip = 8;
	public const int EventMainDragStart = 9;
	public const int EventMainDragEnd = 10;
	public const int EventDragableItemOn = 11;
	public const int EventDragableItemOff = 12;
	public const int EventDragableItemDestoryedForSure = 13;
	public const int EventCoinChanged = 14;
	public const int EventSkidMark = 15;
	public const int EventPushBullet = 16;
	public const int EventPushItemAll = 17;
	public const int EventEnemyPushed = 18;
	public const int EventTabClick = 19;
	public const int EventTutorialClear = 20;
	public const int EventNewWeaponBtnSelect = 21;
	public const int EventClickOther = 22;
	public const int EventSaveData = 23;
	public const int EventBossPushed = 24;
	public const int EventLastBossKilled = 25;
	public const int EventChangedMountingTank = 26;
	public const int EventWeaponBtnNeedToUpdate = 27;
	public const int EventQuestRewardUpdate = 28;
	public const int EventLotteryRewardPicked = 29;
	public const int EventNeedSplit = 30;
	public const int EventMagicMadTime = 31;
	public const int EventPromotionProcess = 32;
	public const int EventAllEnemyWillKill = 33;
	public const int EventAutoSet = 34;
    public const int EventTrash = 35;
    public const int EventNameChange = 36;
	public const int EventTankDamaged = 37;
	public const int EventBossPatternSpawn = 38;
	public const int EventNextStage = 39;
	public const int EventRankBackBtn = 40;
    #endregion // event message


    public const string aosUpdateUrl = "market://details?id=net.alsavo.madtank";
	public const string iosUpdateUrl = "itms-apps://itunes.apple.com/app/1460384130";

	/// <summary>
	/// This is the cap for goods amounts, which are kept as double.
	/// </summary>
	public const double GoodsMaxValue = 1.7976931616500308E+307; // type double
	public const int ticketMaxValue = 999;

	public const string TriggerTankDamaged = "Damaged";

	/// <summary>
	/// The fade canvas indices are consecutive from 0 to 4, so a new canvas index should not reuse
	/// any of these numbers.
	/// </summary>
	public const int FadeFirstCanvasIndex = 0;
	public const int FadeSelectGameMenuCanvasIndex = 1;
	public const int FadeMainCanvasIndex = 2;
	public const int FadeInGameCanvasIndex = 3;
	public const int FadeGameOverCanvasIndex = 4;

	public const int LastBossIndex = 3;

	/// <summary>
	/// This is the standard .NET "N0" numeric format: group separators and no decimals. For
	/// example, 1234567.8 formats as 1,234,568 under an English culture.
	/// </summary>
	public const string Number0Form = "N0";
	
	#region // texts =============

	/// <summary>
	/// Each getter calls Language.Instance.Get on every read, and nothing is cached here. The
	/// result therefore reflects whatever Language holds at that moment, and keys are passed
	/// exactly as written.
	/// </summary>
	public static string CancelMsg { 
		get => Language.Instance.Get("overwrite", "cancel"); }

	public static string DoitMsg {
		get => Language.Instance.Get("overwrite", "doIt"); }

	public static string LoadFromServerBtnMsg
	{
		get => Language.Instance.Get("overwrite", "loadFromServerBtn");
	}
	public static string SaveCurrentDataBtnMsg
	{
		get => Language.Instance.Get("overwrite", "saveCurrentDataBtn");
	}
	public static string OverwriteGuideMsg
	{
		get => Language.Instance.Get("overwrite", "overwriteGuideMsg");
	}
	public static string FromServerToLocalPanelMsg
	{
		get => Language.Instance.Get("overwrite", "fromServerToLocal");
	}
	public static string FromLocalToServerPanelMsg
	{
		get => Language.Instance.Get("overwrite", "fromLocalToServer");
	}


	public static string BtnGoneInSecMsg
	{
		get => Language.Instance.Get("rewardAdsDia", "btnDestroyInSec");
	}

	#region //constValue
	/// <summary>
	/// Properties from here on mostly use constValueKey, the private const declared at the end of
	/// the class, as their section. A C# const can be used above its declaration.
	/// </summary>
	public static string RewardDiaGivenMsg
	{
		get => Language.Instance.Get(constValueKey, "rewardDiaGiven");
	}

	public static string HasBeenUpdatedMsg
	{
		get => Language.Instance.Get(constValueKey, "hasBeenUpdated");
	}

	public static string NeedInternetWithSocialConnection
	{
		get => Language.Instance.Get(constValueKey, "needConnection");
	}

	public static string HasBeenPromotedMsg
	{
		get => Language.Instance.Get(constValueKey, "hasBeenPromoted");
	}

	public static string NeedInternetConnection
	{
		get => Language.Instance.Get(constValueKey, "needOnlyInternet");
	}

	public static string notEnoughPromotionTicketMsg
	{
		get => Language.Instance.Get(constValueKey, "notEnoughtTicket");
	}

	/// <summary>
	/// These two pass the literal section "itemType", which is the same text ItemTypeTag holds.
	/// Reassigning ItemTypeTag therefore does not change what they return.
	/// </summary>
	public static string coinTitleStr
	{
		get => Language.Instance.Get("itemType", "coin");
	}
	public static string diaTitleStr
	{
		get => Language.Instance.Get("itemType", "dia");
	}

	public static string yesMsg
	{
		get => Language.Instance.Get(constValueKey,"yesMsg");
	}

	public static string noMsg
	{
		get => Language.Instance.Get(constValueKey, "noMsg");
	}

	public static string doYouHaveFunWithMadTank
	{
		get => Language.Instance.Get(constValueKey, "doYouHaveFun");
	}

	/// <summary>
	/// This is a format text taken from the language data, so its placeholders are defined there.
	/// If it holds more placeholders than a caller passes to string.Format, that call throws a
	/// FormatException.
	/// </summary>
	public static string adsToDiaDetailStrFormat
	{
		get => Language.Instance.Get(constValueKey, "watchAdsGetDia0");
	}
	public static string adsToDiaPriceFormat
	{
		get => Language.Instance.Get(constValueKey, "adsCount");
	}
	/// <summary>
	/// This format is fixed and not localized. For example, string.Format(speedFormat, 2) gives
	/// "x2".
	/// </summary>
	public static string speedFormat = "x{0}";

	public static string normalZombieKillCountFormat
	{
		get => Language.Instance.Get(constValueKey, "zombieKillForm0");
	}

	public static string normalAndBossZombieKillCountFormat
	{
		get => Language.Instance.Get(constValueKey, "zombieKillForm01");
	}

	public static string notEnoughCoinMsg
	{
		get => Language.Instance.Get(constValueKey, "notEnoughtCoin");
	}

	public static string notEnoughDiaMsg
	{
		get => Language.Instance.Get(constValueKey, "notEnoughtDia");
	}

	public static string noMoreAdsMsg
	{
		get => Language.Instance.Get(constValueKey, "notEnoughAds");
	}

	public static string alreadyMaxLevelMsg
	{
		get => Language.Instance.Get(constValueKey, "alreadyMaxLevel");
	}

	public static string maxObtainCountMsg
	{
		get => Language.Instance.Get(constValueKey, "alreadyMaxObtainCount");
	}

	public static string speedBoostWithAdsMsg
	{
		get => Language.Instance.Get(constValueKey, "spawnBoostWithAds");
	}

	public static string watchAdsMsg
	{
		get => Language.Instance.Get(constValueKey, "watchAds");
	}

	public static string ingnoreAdsMsg
	{
		get => Language.Instance.Get(constValueKey, "ignoreAdsAndStart");
	}

	public static string alertAtLeastOneWeaponMsg
	{
		get => Language.Instance.Get(constValueKey, "plsEquipWeaponMsg");
	}
    #endregion // constValue

    public static string slowMsg
	{
		get => Language.Instance.Get(constValueKey, "slowState");
	}


	/// <summary>
	/// These three build their lookup from PopupTag and buyKey, upgradeKey or rewardKey. Those are
	/// public static non-const strings, so reassigning any of them changes what the next read
	/// returns.
	/// </summary>
	public static string buyStr{
		get { return Language.Instance.Get(PopupTag, buyKey); }
	}
	public static string upgradeStr{
		get { return Language.Instance.Get(PopupTag, upgradeKey); }
	}
	public static string rewardStr{
		get { return Language.Instance.Get(PopupTag, rewardKey); }
	}

	// quest =========================

	public static string waitForUpdateMsg {
		get => Language.Instance.Get(constValueKey, "waitForUpdate");
	}

	public static string clearPrevPlanetMsg {
		get => Language.Instance.Get(constValueKey, "clearPrevPlanetMsg");
	}

	public static string adsRewardMsg {
		get => Language.Instance.Get(constValueKey, "adsRewardArrivedMsg");
	}

	#region // equip lottery arena =============

	public static string exitAfterUseLotteryAllMsg {
		get => Language.Instance.Get(constValueKey, "exitAfterUseLottery");
	}
	public static string tryOtherLotteryMsg {
		get => Language.Instance.Get(constValueKey, "tryOtherLottery"); 
	}

	public static string lotteryRebuyMsg {
		get => Language.Instance.Get(constValueKey, "lotteryRebuy"); 
	}

	public static string rebuyMsg {
		get => Language.Instance.Get(constValueKey, "rebuy"); 
	}

	public static string clostMsg {
		get => Language.Instance.Get(constValueKey, "close"); 
	}

	#endregion =========

	// buying ========

	public static string goToShopToBuyDia {
		get => Language.Instance.Get(constValueKey, "goShopToBuyDia");
	} 

	#region // roulette ============
	public static string waitForEndOfRollingRouletteMsg {
		get => Language.Instance.Get(constValueKey, "waitForEndOfRollingRoullet");
	}

	#endregion =============

	#region // exit try popup ============

	public static string exitTryMsg {
		get => Language.Instance.Get(constValueKey, "exitTryMsg");
	}

	public static string cancelExit
	{
		get => Language.Instance.Get(constValueKey, "cancelExit");
	}
	public static string stillWantToExit
	{
		get => Language.Instance.Get(constValueKey, "stillWantToExit");
	}


    #endregion


    // tutorial =======================

    public static string levelFormat {
		// The level, max level and delay texts are format strings from the language data. Callers
		// supply the numbers, and the placeholder layout lives in that data.
		get => Language.Instance.Get(constValueKey, "levelForm");
	}
	public static string maxlevelFormat {
		get => Language.Instance.Get(constValueKey, "maxLevelForm");
	}
	public static string delayFormat {
		get => Language.Instance.Get(constValueKey, "delayForm");
	}

	public static string soldOutString {
		get => Language.Instance.Get(constValueKey, "soldOut");
	}
	public static string maxLevelString {
		get => Language.Instance.Get(constValueKey, "maxLevel");
	}
	
	public static string previewString {
		get => Language.Instance.Get(constValueKey, "preview");
	}

	public static string rewardGetFormat {
		get => Language.Instance.Get(constValueKey, "rewardGetForm");
	}


	// maddd time ===========

	public static string bossAlmostMadStateMsg {
		get => Language.Instance.Get(constValueKey, "bossAlomstMadState");
	}

	public static string bossMadStateMsg {
		get => Language.Instance.Get(constValueKey, "bossTotallyMadState");
	}
	
	// pigybank ==============

	public static string leftHourFormat {
		get => Language.Instance.Get(constValueKey, "leftHourForm");
	}
	
	public static string leftMinFormat {
		get => Language.Instance.Get(constValueKey, "leftMinForm");
	}
	
	public static string leftSecondsFormat {
		get => Language.Instance.Get(constValueKey, "leftSecondsForm");
	}

	#endregion // texts =============
		
	// roulette ==============
	public static string waveFormat = "WAVE : {0} / {1}";
	public static string rouletteGuideMsg
	{
		get => Language.Instance.Get(constValueKey, "rouletteGuideMsg");
	}


	public static string loadingTextFormat
	{
		get => Language.Instance.Get(constValueKey, "dataLoading");
	}
	public static string plzReview {
		get => Language.Instance.Get(constValueKey, "plzReview");
	}
	
	public static string okReview {
		get => Language.Instance.Get(constValueKey, "okReview");
	}
	
	public static string noReview {
		get => Language.Instance.Get(constValueKey, "noReview");
	}

	/// <summary>
	/// The string value is the key every user of this field passes. Renaming the field has no
	/// effect on it, but editing the string changes the key itself.
	/// </summary>
	public const string USER_GPGS_LOGIN_AGREE = "USER_GPGS_LOGIN_AGREE";

	public const string USER_REVIEWED = "USER_REVIEWED";

	public const string USER_HAVEFUN = "USER_HAVEFUN";

	public const string USER_ID = "USER_ID";

	public const float tankUpgradeHpAmount = 1.05f;

	public const int lotteryUniqueLuckTime = 5;
	public const int lotteryLuckTimeIncreaseRate = 2;
	public const float lotteryDownRate = 0.5f; 

	public const int goal_destroy_number = 100;
    /// <summary>
    /// This is a fixed English string. The localized counterpart is maxLevelString, which reads key
    /// "maxLevel" from the ConstValue section.
    /// </summary>
    public const string MaxLevelText = "Max Level";

    public const float WeaponUpgradePowerRate = 1.1f;


    public const float ItemUpgradePriceUpRate = 1.25f;
	public const float ItemBuyPriceUpRate = 0.5f;

	public const string ShowDamageUIKey = "ShowDmgUI";
	public const string ShowDamageEffectKey = "ShowDmgEffect";

	/// <summary>
	/// When used in Unity tag checks such as CompareTag, this string must exactly match a tag
	/// defined in the project.
	/// </summary>
	public const string tankTag = "Tank";

	// level ==============
	public static string MainUiTag = "mainUi";
	/// <summary>
	/// These are section names for Language lookups. PopupTag feeds buyStr, upgradeStr and
	/// rewardStr, and like the key strings below it can be reassigned at runtime.
	/// </summary>
	public static string RouletteTag = "roulette";
	public static string PopupTag = "popup";
	public static string InfoGuideTag = "infoGuide";
	public static string ItemTypeTag = "itemType";
	
	public static string buyKey = "buy";
	public static string upgradeKey = "upgrade";
	public static string rewardKey = "reward";
	
	public const int ItemMaxLevel = 20;
	public const int TankMaxLevel = 50;
	public const int PromotionMaxLevel = 2;

	public const int LotteryPrice = 80;
	public const int RebuyLotteryPrice = 70;

    /// <summary>
    /// The key passed around is "CurrentPlanetIndex0", not the field name, so code using it depends
    /// on this exact value.
    /// </summary>
    public const string CurrentAreaIndexKey = "CurrentPlanetIndex0";

    /// <summary>
    /// The key contains a space and is used exactly as written.
    /// </summary>
    public const string piggybankKey = "Piggy bank";

	/// <summary>
	/// For example, string.Format(upgradeInfoFormat, 5, 2) gives "5 + 2", and
	/// string.Format(obtainInfoFormat, 3, 5) gives "3 / 5".
	/// </summary>
	public static string upgradeInfoFormat = "{0} + {1}";
	public static string obtainInfoFormat = "{0} / {1}";
	
	
	/// <summary>
	/// This is the section name for most of the text properties above. Being private, it is not
	/// reachable from outside through ConstValue.
	/// </summary>
	private const string constValueKey = "ConstValue";
}
