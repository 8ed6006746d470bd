/*
 * Defines a weapon item asset whose player-specific state lives in a save record rather than on
 * the asset. That state is the level, promotion level, obtained count and lottery-obtained count.
 * Every state getter and mutator switches on itemType to pick the tank, drone, main gun or sub gun
 * array and indexes it with itemIndex. Combat values come from the abilities array, indexed by the
 * effective promotion level. Buy, upgrade and promotion flows check affordability, spend through
 * TankManager, change the save record and then save. A per-tank dictionary records which slots
 * currently hold this item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PelranoScripts.UI;

[Serializable]
[CreateAssetMenu(menuName = "Data/WeaponItem")]
public class DataWeaponItem : DataItem {

    public int upgradeType;
    /// <summary>
    /// Level cap used by IsMaxLevel and GetNextLevelPower. needCoinForUpgradeArray is indexed by
    /// the current level, so it needs an entry for every level below this cap.
    /// </summary>
    public int itemMaxLevel = 20;
    /// <summary>
    /// Entry i is the coin cost of going from level i to level i + 1. SetNeedCoinForUpgrade fills
    /// it with exactly maxLevel entries.
    /// </summary>
    public double[] needCoinForUpgradeArray;

    /// <summary>
    /// One entry per promotion level, indexed directly by that level. The default length of 3
    /// covers promotion levels 0 to 2; a higher level would index past the end.
    /// </summary>
    public Ability[] abilities = new Ability[3]; //for promotion
    /// <summary>
    /// Source of all per-player state read and written below. When a RankingManager instance
    /// exists, the current ranker's data replaces the local save data, so every getter and every
    /// mutation goes to that record instead.
    /// </summary>
    public PlayerSaveData LinkedPlayerData {
        get {
            if (RankingManager.Instance) {
                return RankingManager.Instance.GetCurrentRankerData();
            }
            return PlayerDataSaveManager.Instance.PlayerData;

        }
    }

    /// <summary>
    /// Key is the tank index from TankIndex; value is the list of slots on that tank holding this
    /// item. The list length for the tank in use is UsingAmount, which is compared against the
    /// number of copies owned.
    /// </summary>
    public Dictionary<int, List<TankSlot>> linkedSlotsDic = new Dictionary<int,List<TankSlot>>();

    /// <summary>
    /// Current upgrade level from the save record. Any itemType outside the four handled ones reads
    /// as level 0.
    /// </summary>
    public int itemLevel {
        get {
            var level = 0;
            switch (itemType) {
                case ItemType.Tank:
                    level = LinkedPlayerData.tankDatas[itemIndex].currentLevel;
                    break;
                case ItemType.Drone:
                    level = LinkedPlayerData.droneDatas[itemIndex].currentLevel;
                    break;
                case ItemType.MainGun:
                    level = LinkedPlayerData.mainGunDatas[itemIndex].currentLevel;
                    break;
                case ItemType.SubGun:
                    level = LinkedPlayerData.subGunDatas[itemIndex].currentLevel;
                    break;
                default:
                    break;
            }
            return level;
        }
    }
    /// <summary>
    /// Effective promotion level used to index abilities. Ranker data wins first. Outside
    /// simulation, the saved CurrentPromotionLevel is used. In simulation, the SimultaionTank
    /// singleton's level is used instead, so combat values can differ from what the player actually
    /// owns.
    /// </summary>
    public int promotionLevelCheckSimulation {
        get {
            if (RankingManager.Instance) {
                var proLevel = 0;
                switch (itemType) {
                    case ItemType.Tank:
                        proLevel = RankingManager.Instance.GetCurrentRankerData().tankDatas[itemIndex].currentPromotionLevel;
                        break;
                    case ItemType.Drone:
                        proLevel = RankingManager.Instance.GetCurrentRankerData().droneDatas[itemIndex].currentPromotionLevel;
                        break;
                    case ItemType.MainGun:
                        proLevel = RankingManager.Instance.GetCurrentRankerData().mainGunDatas[itemIndex].currentPromotionLevel;
                        break;
                    case ItemType.SubGun:
                        proLevel = RankingManager.Instance.GetCurrentRankerData().subGunDatas[itemIndex].currentPromotionLevel;
                        break;
                    default:
                        break;
                }
                return proLevel;
            }

            if (!TankManager.Instance.IsSimulation) {
                return CurrentPromotionLevel;
            }
            return SimultaionTank.Instance.PromotionLevel;
        }
    }
    /// <summary>
    /// Saved promotion level only, ignoring ranking precedence beyond LinkedPlayerData and ignoring
    /// simulation. Ticket cost and the promotion cap are based on this value, not on
    /// promotionLevelCheckSimulation.
    /// </summary>
    public int CurrentPromotionLevel {
        get {
            var proLevel = 0;
            switch (itemType) {
                case ItemType.Tank:
                    proLevel = LinkedPlayerData.tankDatas[itemIndex].currentPromotionLevel;
                    break;
                case ItemType.Drone:
                    proLevel = LinkedPlayerData.droneDatas[itemIndex].currentPromotionLevel;
                    break;
                case ItemType.MainGun:
                    proLevel = LinkedPlayerData.mainGunDatas[itemIndex].currentPromotionLevel;
                    break;
                case ItemType.SubGun:
                    proLevel = LinkedPlayerData.subGunDatas[itemIndex].currentPromotionLevel;
                    break;
                default:
                    break;
            }
            return proLevel;
        }

    }
    /// <summary>
    /// This and the combat getters below read the Ability for promotionLevelCheckSimulation, so
    /// their results change with simulation or ranking mode without any reassignment.
    /// </summary>
    public override Sprite[] ItemSprites {
        get {
            return abilities[promotionLevelCheckSimulation].sprites;
        }
    }
    public int defaultValue {
        get {
            return abilities[promotionLevelCheckSimulation].defaultValue;
        }
    }

    public BaseBullet containBullet {
        get {
            return abilities[promotionLevelCheckSimulation].containBullet;
        }
    }
    public float bulletScale {
        get {
            return abilities[promotionLevelCheckSimulation].bulletScale;
        }
    }
    public float shootDelay {
        get {
            return abilities[promotionLevelCheckSimulation].shootDelay;
        }
    }
    public float shootDelayBtwMultiBullet {
        get {
            return abilities[promotionLevelCheckSimulation].shootDelayBtwMultiBullet;
        }
    }
    public Vector3[] shootPos {
        get {
            return abilities[promotionLevelCheckSimulation].shootPos;
        }
    }
    public Vector3[] shootDir {
        get {
            return abilities[promotionLevelCheckSimulation].shootDir;
        }
    }


    /// <summary>
    /// These accessors take an explicit promotion level and bypass the ranking and simulation
    /// lookup. The level must be a valid abilities index.
    /// </summary>
    public Sprite[] GetItemSpriteByPromotionLevel(int promotionLv) {
        return abilities[promotionLv].sprites;
    }
    public int GetDefaultValueByPromotionLevel(int promotionLv) {
        return abilities[promotionLv].defaultValue;
    }
    public BaseBullet GetContainBulletByProLv(int proLv) {
        return abilities[proLv].containBullet;
    }
    public float GetBulletScaleByProLv(int proLv) {
        return abilities[proLv].bulletScale;
    }
    public float GetShootDelayByProLv(int proLv) {
        return abilities[proLv].shootDelay;
    }
    public float GetShootMultiDelayByProLv(int proLv) {
        return abilities[proLv].shootDelayBtwMultiBullet;
    }
    public Vector3[] GetShootPosByProLv(int proLv) {
        return abilities[proLv].shootPos;
    }
    public Vector3[] GetShootDirByProLv(int proLv) {
        return abilities[proLv].shootDir;
    }

    public Ability GetAbilityOfItemByProLv(int proLv) {
        return abilities[proLv];
    }


    /// <summary>
    /// Coin price of the next purchase. Returns 0 when there is no price table or when sold out.
    /// </summary>
    public override double needCoinForBuy {
        get {
            if (needCoinForBuyArray == null || needCoinForBuyArray.Length == 0 || IsSoldOut) {
                return 0;
            }
            else {
                // Only non-lottery copies advance the price. For example, 3 obtained with 1 from
                // lottery gives index 2, the third price. The table needs maxObtainCount -
                // lotteryCount entries, because IsSoldOut stops indexing at that count.
                var index = currentObtainCount - currentFromLotteryCount;
                return needCoinForBuyArray[index];
            }
        }
    }
    public override int needDiaForBuy {
        get {
            if (needDiaForBuyArray == null || needDiaForBuyArray.Length == 0 || IsSoldOut) {
                return 0;
            }
            else {
                // Same index rule as the coin price: obtained copies minus copies won by lottery.
                var index = currentObtainCount - currentFromLotteryCount;
                return needDiaForBuyArray[index];
            }
        }
    }

    /// <summary>
    /// Total copies held, including lottery wins. RewardProcess increments it.
    /// </summary>
    public override int currentObtainCount {
        get {
            var count = 0;
            switch (itemType) {
                case ItemType.Tank:
                    count = LinkedPlayerData.tankDatas[itemIndex].currentObtainCount;
                    break;
                case ItemType.Drone:
                    count = LinkedPlayerData.droneDatas[itemIndex].currentObtainCount;
                    break;
                case ItemType.MainGun:
                    count = LinkedPlayerData.mainGunDatas[itemIndex].currentObtainCount;
                    break;
                case ItemType.SubGun:
                    count = LinkedPlayerData.subGunDatas[itemIndex].currentObtainCount;
                    break;
                default:
                    break;
            }
            return count;
        }
    }
    /// <summary>
    /// Copies won through lottery. PlusLotteryCount increments it, and only for lottery-type items.
    /// </summary>
    public int currentFromLotteryCount {
        get {
            var count = 0;
            switch (itemType) {
                case ItemType.Tank:
                    count = LinkedPlayerData.tankDatas[itemIndex].currentFromLotteryCount;
                    break;
                case ItemType.Drone:
                    count = LinkedPlayerData.droneDatas[itemIndex].currentFromLotteryCount;
                    break;
                case ItemType.MainGun:
                    count = LinkedPlayerData.mainGunDatas[itemIndex].currentFromLotteryCount;
                    break;
                case ItemType.SubGun:
                    count = LinkedPlayerData.subGunDatas[itemIndex].currentFromLotteryCount;
                    break;
                default:
                    break;
            }
            return count;
        }
    }
    /// <summary>
    /// Cost of the next upgrade, taken at the current level. Level 0 reads entry 0. It reads 0 at
    /// max level or with no table.
    /// </summary>
    public double needCoinForUpgrade {
        get {
            if (needCoinForUpgradeArray == null || needCoinForUpgradeArray.Length == 0 || IsMaxLevel) {
                return 0.0f;
            }
            else {
                return needCoinForUpgradeArray[itemLevel];
            }
        }
    }
    /// <summary>
    /// Tickets double with each promotion and scale with grade. For example, grade 2 at promotion
    /// level 1 needs (2 + 1) * 2^1 = 6, and 12 at level 2.
    /// </summary>
    public int needTicketForPromotion {
        get {
            return ((grade + 1) * (int)Mathf.Pow(2.0f, CurrentPromotionLevel));
        }
    }
    /// <summary>
    /// Builds a geometric price table of maxLevel entries. It starts at needCoin and multiplies by
    /// ConstValue.ItemUpgradePriceUpRate each step.
    /// </summary>
    public void SetNeedCoinForUpgrade(double needCoin, int maxLevel) {
        needCoinForUpgradeArray = new double[maxLevel];

        var upgradeValue = needCoin;
        for (int i = 0; i < needCoinForUpgradeArray.Length; i++) {
            needCoinForUpgradeArray[i] = upgradeValue;
            // Each next price is floored, capped at the floored GoodsMaxValue, and forced to 0 if
            // the product is not positive. With an illustrative rate of 1.5 and a start of 100,
            // the table reads 100, 150, 225, 337. The first entry keeps needCoin unfloored.
            upgradeValue = (upgradeValue * ConstValue.ItemUpgradePriceUpRate <= 0.0) ? (0.0) : ((upgradeValue * ConstValue.ItemUpgradePriceUpRate > ConstValue.GoodsMaxValue) ? System.Math.Floor(ConstValue.GoodsMaxValue) : (System.Math.Floor(upgradeValue * ConstValue.ItemUpgradePriceUpRate)));
        }
    }

    /// <summary>
    /// Tank whose slots count as "in use": the ranker's current tank when ranking is active,
    /// otherwise the tank TankManager has selected.
    /// </summary>
    protected int TankIndex {
        get {
            if (RankingManager.Instance) {
                return RankingManager.Instance.GetCurrentRankerData().currentUsedTankIndex;
            }
            return TankManager.Instance.currentUsedTankIndex;
        }
    }
    /// <summary>
    /// Slots on the current tank holding this item. Copies mounted on other tanks are not counted.
    /// </summary>
    public virtual int UsingAmount {
        get {
            if (!linkedSlotsDic.ContainsKey(TankIndex)) {
                return 0;
            }
            return linkedSlotsDic[TankIndex].Count;
        }
    }
    /// <summary>
    /// Requires ownership and a free copy on the current tank. For example, 2 copies owned with 2
    /// slots used on this tank returns false.
    /// </summary>
    public virtual bool IsEquipalbeRightNow {
        get {
            return isHave && UsingAmount < currentObtainCount;
        }
    }
    /// <summary>
    /// Creates the tank's list on first use and ignores a slot already listed, so repeated calls
    /// for one slot do not raise UsingAmount.
    /// </summary>
    public void AddLinkedSlot(TankSlot slot) {

        if (!linkedSlotsDic.ContainsKey(TankIndex)) {
            linkedSlotsDic.Add(TankIndex, new List<TankSlot>());
        }
        if (linkedSlotsDic[TankIndex].Contains(slot)) {
            return;
        }
        linkedSlotsDic[TankIndex].Add(slot);
    }
    /// <summary>
    /// Removing a slot that is not recorded for the current tank does nothing.
    /// </summary>
    public void RemoveLinkedSlot(TankSlot slot) {
        if (!linkedSlotsDic.ContainsKey(TankIndex)) {
            return;
        }
        if (!linkedSlotsDic[TankIndex].Contains(slot)) {
            return;
        }
        linkedSlotsDic[TankIndex].Remove(slot);

    }
    /// <summary>
    /// Forgets the slot links of every tank, not only the current one.
    /// </summary>
    public void RefreshLinkedSlot() {
        linkedSlotsDic.Clear();
    }
    /// <summary>
    /// Returns null rather than an empty list when the current tank has no entry. The returned list
    /// is the stored one, so changing it changes UsingAmount.
    /// </summary>
    public List<TankSlot> GetCurrentLinkedSlot() {

        if (!linkedSlotsDic.ContainsKey(TankIndex)) {
            return null;
        }
        return linkedSlotsDic[TankIndex];

    }
    /// <summary>
    /// 레벨이 맥스 찍었는지 확인
    /// </summary>
    public bool IsMaxLevel {
        get {
            // Uses >=, so a saved level above the cap also counts as maxed.
            return itemLevel >= itemMaxLevel;
        }
    }
    /// <summary>
    /// 보유 가능 수를 초과했는지 확인
    /// </summary>
    public bool IsSoldOut {
        get {
            // Compares purchased copies with purchasable copies. For example, with maxObtainCount
            // 5 and lotteryCount 2, 3 can be bought; 4 obtained with 1 from lottery gives 3 >= 3,
            // so the item is sold out.
            return (currentObtainCount - currentFromLotteryCount) >= (maxObtainCount - lotteryCount);
        }
    }
    /// <summary>
    /// 현재 아이템 뽑힌 뽑기 횟수가 뽑기 최대 횟수보다 많은지 확인
    /// </summary>
    public bool IsOutOfLottery {
        get {
            return currentFromLotteryCount >= lotteryCount;
        }
    }

    /// <summary>
    /// 아이템 레벨에 따른 전투력
    /// </summary>
    /// <returns></returns>
    public virtual double GetCurrentPower() {
        return GetPowerByLevel(itemLevel);
    }
    /// <summary>
    /// 아이템 특정 레벨에 따른 전투력
    /// </summary>
    /// <returns></returns>
    public double GetPowerByLevel(int level) {

        // Power is the ability's defaultValue times WeaponUpgradePowerRate raised to the level,
        // computed with the float Mathf.Pow. Level 0 yields defaultValue; level 2 yields
        // defaultValue * rate * rate. The ability comes from the effective promotion level, so
        // simulation changes the result.
        return System.Math.Min(defaultValue * Mathf.Pow(ConstValue.WeaponUpgradePowerRate, level), double.MaxValue);
    }
    /// <summary>
    /// 아이템  다음 레벨 전투력 리턴
    /// </summary>
    /// <returns></returns>
    public virtual double GetNextLevelPower() {
        // Clamped to itemMaxLevel, so at the cap the next-level power equals the current power.
        var nextLv = Mathf.Min(itemMaxLevel, itemLevel + 1);
        return GetPowerByLevel(nextLv);
    }

    /// <summary>
    /// Any buy type other than Coin, Dia or Lottery returns false. A lottery item with neither
    /// payment flag set also returns false.
    /// </summary>
    public override bool CanBuy() {
        switch (buyType) {
            case BuyType.Coin:
                return TankManager.Instance.Coin >= needCoinForBuy;
            case BuyType.Dia:
                return TankManager.Instance.Dia >= needDiaForBuy;
            case BuyType.Lottery: //lottery는 코인으로 뽑냐 다이아로 뽑냐에 따라서...
                if (IsPayWithDiaAndLottery) {
                    return TankManager.Instance.Dia >= needDiaForBuy;
                }
                else if (IsPayWithCoinAndLottery) {
                    return TankManager.Instance.Coin >= needValue;
                }
                return false;
            default:
                return false;
        }
    }

    public bool CanUpgrade() {
        // At max level the cost reads 0, so the level cap is checked here as well.
        return !IsMaxLevel && TankManager.Instance.Coin >= needCoinForUpgrade;
    }

    public bool UpgradeProcess() {
        // The cost is spent before levelUp on purpose. needCoinForUpgrade reads itemLevel, so
        // after the level rises it would return the next level's price.
        if (CanUpgrade()) {
            TankManager.Instance.SpendCoin(needCoinForUpgrade, false, false);

            levelUp();
            return true;
        }
        else {
            MessageManager.Instance.Open(ConstValue.notEnoughCoinMsg, 3.0f);
        }

        return false;
    }


    public int ObtainPromotionTicket {
        get {
            // Uses the ticket entry whose ticketType matches this itemType, so all items of one
            // type share a ticket pool. The setter clamps to [0, ConstValue.ticketMaxValue].
            return LinkedPlayerData.ticketDatas.Find(ticket => ticket.ticketType.Equals(itemType)).ObtainCount;
        }
        set {
            LinkedPlayerData.ticketDatas.Find(ticket => ticket.ticketType.Equals(itemType)).ObtainCount = Mathf.Clamp(value, 0, ConstValue.ticketMaxValue);
        }
    }
    /// <summary>
    /// Checks tickets only. The promotion cap is checked in PromotionProcess.
    /// </summary>
    public override bool CanPromotion() {
        return needTicketForPromotion <= ObtainPromotionTicket;
    }
    public bool PromotionProcess() {
        // At the cap, returns false without showing any message.
        if (CurrentPromotionLevel >= ConstValue.PromotionMaxLevel) {
            return false;
        }

        if (CanPromotion()) {
            // Tickets are deducted before DoPromotion because needTicketForPromotion depends on
            // CurrentPromotionLevel, which DoPromotion raises. For example, holding 10 with a cost
            // of 6 leaves 4.
            ObtainPromotionTicket -= needTicketForPromotion;
            DoPromotion();
            return true;
        }
        else {
            MessageManager.Instance.Open(ConstValue.notEnoughPromotionTicketMsg, 3.0f);
        }
        return false;
    }

    /// <summary>
    /// Raises the saved promotion level. For a tank, it assigns this item as TankManager's tank
    /// data via an as cast. For other types, it asks TankManager to refresh the equipped item. Then
    /// it refreshes the weapon button and saves.
    /// </summary>
    protected virtual void DoPromotion() {
        switch (itemType) {
            case ItemType.Tank:
                LinkedPlayerData.tankDatas[itemIndex].currentPromotionLevel += 1;
                TankManager.Instance.TankData = this as DataTankAsItem;
                break;
            case ItemType.Drone:
                LinkedPlayerData.droneDatas[itemIndex].currentPromotionLevel += 1;
                TankManager.Instance.UpdateEquipedItem(this, true);
                break;
            case ItemType.MainGun:
                LinkedPlayerData.mainGunDatas[itemIndex].currentPromotionLevel += 1;
                TankManager.Instance.UpdateEquipedItem(this, true);
                break;
            case ItemType.SubGun:
                LinkedPlayerData.subGunDatas[itemIndex].currentPromotionLevel += 1;
                TankManager.Instance.UpdateEquipedItem(this, true);
                break;
            default:
                break;
        }


        WeaponBtnManager.Instance.UpdateContent(this);
        PlayerDataSaveManager.Instance.Save(false, true);
    }


    /// <summary>
    /// Raises the saved level by one and saves unless told not to. UpgradeProcess uses the default,
    /// so each upgrade saves.
    /// </summary>
    private void levelUp(bool isNeedSave = true) {
        switch (itemType) {
            case ItemType.Tank:
                LinkedPlayerData.tankDatas[itemIndex].currentLevel += 1;
                break;
            case ItemType.Drone:
                LinkedPlayerData.droneDatas[itemIndex].currentLevel += 1;
                break;
            case ItemType.MainGun:
                LinkedPlayerData.mainGunDatas[itemIndex].currentLevel += 1;
                break;
            case ItemType.SubGun:
                LinkedPlayerData.subGunDatas[itemIndex].currentLevel += 1;
                break;
            default:
                break;
        }
        if (isNeedSave) {
            PlayerDataSaveManager.Instance.Save(false, true);
        }
    }
    /// <summary>
    /// 뽑으면 데이터 갱신
    /// </summary>
    /// <param name="isNeedSave"></param>
    /// <param name="isNeedOnlyLocalSave"></param>
    public override void RewardProcess(bool isNeedSave = true, bool isNeedOnlyLocalSave = false) {

        // The weapon button is created and sorted before the obtain count is incremented, so that
        // work runs against the pre-reward count.
        WeaponBtnManager.Instance.CreateWeaponBtnAndSort(this);
        switch (itemType) {
            case ItemType.Tank:
                LinkedPlayerData.tankDatas[itemIndex].currentObtainCount += 1;
                break;
            case ItemType.Drone:
                LinkedPlayerData.droneDatas[itemIndex].currentObtainCount += 1;
                break;
            case ItemType.MainGun:
                LinkedPlayerData.mainGunDatas[itemIndex].currentObtainCount += 1;
                break;
            case ItemType.SubGun:
                LinkedPlayerData.subGunDatas[itemIndex].currentObtainCount += 1;
                break;
            default:
                break;
        }
        if (isNeedSave) {
            // isNeedOnlyLocalSave is passed through as the first Save argument.
            PlayerDataSaveManager.Instance.Save(isNeedOnlyLocalSave, true);
        }
    }

    /// <summary>
    /// Increments the lottery count only for Lottery-type items and does not save. A lottery win
    /// followed by RewardProcess raises both counts, which leaves the purchase price index
    /// (obtained minus lottery) unchanged.
    /// </summary>
    public virtual void PlusLotteryCount() {
        switch (itemType) {
            case ItemType.Tank:
                if (buyType.Equals(BuyType.Lottery)) {
                    LinkedPlayerData.tankDatas[itemIndex].currentFromLotteryCount += 1;
                }
                break;
            case ItemType.Drone:
                if (buyType.Equals(BuyType.Lottery)) {
                    LinkedPlayerData.droneDatas[itemIndex].currentFromLotteryCount += 1;
                }
                break;
            case ItemType.MainGun:
                if (buyType.Equals(BuyType.Lottery)) {
                    LinkedPlayerData.mainGunDatas[itemIndex].currentFromLotteryCount += 1;
                }
                break;
            case ItemType.SubGun:
                if (buyType.Equals(BuyType.Lottery)) {
                    LinkedPlayerData.subGunDatas[itemIndex].currentFromLotteryCount += 1;
                }
                break;
            default:
                break;
        }
    }


    public override bool BuyProcess() {
        // Prices are read and spent before RewardProcess, because the obtain count it increments
        // moves the price index to the next entry.
        if (CanBuy()) {
            switch (buyType) {
                case BuyType.Coin:
                    TankManager.Instance.SpendCoin(needCoinForBuy, false, false);
                    break;
                case BuyType.Dia:
                    TankManager.Instance.SpendDia(needDiaForBuy, false, false);
                    break;
                case BuyType.Lottery:
                    if (IsPayWithDiaAndLottery) {
                        TankManager.Instance.SpendDia(needDiaForBuy, false, false);
                    }
                    else if (IsPayWithCoinAndLottery) {
                        TankManager.Instance.SpendCoin(needValue, false, false);
                    }
                    break;
                case BuyType.Ads:

                    break;
                case BuyType.Cash:
                    break;
                default:
                    break;
            }

            RewardProcess();
            return true;
        }
        else {
            // Buy types with no matching branch keep the empty string, and the message is opened
            // with it.
            string msg = string.Empty;
            if (buyType.Equals(BuyType.Coin)) {
                msg = ConstValue.notEnoughCoinMsg;
            }
            else if (buyType.Equals(BuyType.Dia)) {
                msg = ConstValue.notEnoughDiaMsg;
            }
            else if (buyType.Equals(BuyType.Lottery)) {
                if (IsPayWithCoinAndLottery) {
                    msg = ConstValue.notEnoughCoinMsg;
                }
                else if (IsPayWithDiaAndLottery) {
                    msg = ConstValue.notEnoughDiaMsg;
                }

            }
            MessageManager.Instance.Open(msg, 3.0f);
        }
        return false;
    }

    public override int Compare(DataItem item) {
        // Ads items sort before all others, and two Ads items are equal.
        if (buyType == BuyType.Ads) {
            return item.buyType == BuyType.Ads ? 0 : -1;
        }
        else if (item.buyType == BuyType.Ads) {
            return 1;
        }


        // Within the same grade and buy type, current power decides the order. With the same grade
        // and different buy types, a Coin item comes first. Otherwise grade decides.
        if (grade.CompareTo(item.grade) == 0) {
            if (buyType.Equals(item.buyType)) {
                return GetCurrentPower().CompareTo((item as DataWeaponItem).GetCurrentPower());
            }
            return buyType.Equals(BuyType.Coin) ? -1 : 1;
        }

        return grade.CompareTo(item.grade);
    }

    public override int GetHashCode() {
        // Combines the base hash with config values only: the level cap, the listed ability fields
        // and the upgrade prices. It never reads saved level or promotion state.
        var hash = base.GetHashCode();
        hash ^= itemMaxLevel;
        for (int i = 0; i < abilities.Length; i++) {
            hash ^= abilities[i].bulletScale.GetHashCode();
            hash ^= abilities[i].defaultValue.GetHashCode();
            hash ^= abilities[i].index.GetHashCode();
            hash ^= abilities[i].shootDelay.GetHashCode();
            hash ^= abilities[i].shootDelayBtwMultiBullet.GetHashCode();
            hash ^= abilities[i].tankSpeed.GetHashCode();
        }
        if (needCoinForUpgradeArray != null) {
            for (int i = 0; i < needCoinForUpgradeArray.Length; i++) {
                hash ^= needCoinForUpgradeArray[i].GetHashCode();
            }
        }
        return hash;
    }
}

/// <summary>
/// Stats for one promotion level of a weapon item, stored in DataWeaponItem.abilities at the index
/// of that level.
/// </summary>
[Serializable]
public class Ability {

    public int index;

    /// <summary>
    /// The number of sprites decides how many renderers EquipableItem turns on.
    /// </summary>
    public Sprite[] sprites;
    public int defaultValue;

    public BaseBullet containBullet;
    public float bulletScale = 1f;
    /// <summary>
    /// A positive value fires a volley every delay seconds (scaled by attack speed). Zero or below
    /// makes EquipableItem fire once and keep the bullets.
    /// </summary>
    public float shootDelay = 0.8f;

    /// <summary>
    /// Gap between consecutive shoot positions inside one volley.
    /// </summary>
    public float shootDelayBtwMultiBullet;
    public Vector3[] shootPos;
    /// <summary>
    /// Paired with shootPos by index as Euler angles, but only when both arrays have the same
    /// length. Otherwise bullets fire along the item's own up direction.
    /// </summary>
    public Vector3[] shootDir;

    public float tankSpeed;
}
