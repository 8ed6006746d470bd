/*
 * Serializable records for saved player progress: ticket counts, per-item ownership and levels,
 * the item held in each tank slot, and stage-clear totals. The stage-clear record can be reset,
 * overwritten or accumulated across games. It round-trips through JsonUtility, and its hash comes
 * from a concatenation of its fields.
 */
using UnityEngine;

[System.Serializable]
public class SaveTicketData
{
    public int index;
    public ItemType ticketType;
    public int ObtainCount;

    public SaveTicketData(int index, ItemType ticketType, int obtainCount)
    {
        this.index = index;
        this.ticketType = ticketType;
        this.ObtainCount = obtainCount;
    }
}

[System.Serializable]
public class SaveItemData
{
    public int index;
    public ItemType itemType;
    public int currentObtainCount;
    public int currentFromLotteryCount;
    public int currentLevel;
    public int currentPromotionLevel;

    /// <summary>
    /// XOR of the fields, so swapped values give equal hashes: index 1 with level 2 and index 2
    /// with level 1 produce the same result when the other fields match.
    /// </summary>
    public override int GetHashCode()
    {
        return this.index ^ this.currentObtainCount ^ (int)this.itemType ^ this.currentLevel ^ this.currentPromotionLevel;
    }

    /// <summary>
    /// The lottery count is optional and defaults to 0; all fields are assigned through
    /// SetItemData.
    /// </summary>
    public SaveItemData(int index, ItemType itemType, int currentObtainCount, int currentLevel, int currentPromotionLevel, int currentFromLotteryCount = 0)
    {
        SetItemData(index, itemType, currentObtainCount, currentLevel, currentPromotionLevel, currentFromLotteryCount);
    }

    public void SetItemData(int index, ItemType itemType, int currentObtainCount, int currentLevel, int currentPromotionLevel, int currentFromLotteryCount)
    {
        this.index = index;
        this.itemType = itemType;
        this.currentObtainCount = currentObtainCount;
        this.currentFromLotteryCount = currentFromLotteryCount;
        this.currentLevel = currentLevel;
        this.currentPromotionLevel = currentPromotionLevel;
    }
}

[System.Serializable]
public class SaveItemSlotData
{
    public int tankIndex;
    public int slotIndex;
    public ItemType slotType;
    /// <summary>
    /// Starts at -1, and the constructor then overwrites it with the value passed in.
    /// </summary>
    public int itemInSlotIndex = -1;

    /// <summary>
    /// XOR of the slot fields, with the same collision rule as the item record.
    /// </summary>
    public override int GetHashCode()
    {
        return this.tankIndex ^ this.slotIndex ^ (int)this.slotType ^ this.itemInSlotIndex;
    }

    public SaveItemSlotData(int tankIndex, int slotIndex, ItemType slotType, int itemInSlotIndex)
    {
        SetItemSlotData(tankIndex, slotIndex, slotType, itemInSlotIndex);
    }

    public void SetItemSlotData(int tankIndex, int slotIndex, ItemType slotType, int itemInSlotIndex)
    {
        this.tankIndex = tankIndex;
        this.slotIndex = slotIndex;
        this.slotType = slotType;
        this.itemInSlotIndex = itemInSlotIndex;
    }
}

[System.Serializable]
public class SaveStageClearData
{
    public double rewardCoin;
    public int rewardDia;
    public double bestScore;
    public int bestStage;
    public int zombieKillCount;
    public int playCount;

    /// <summary>
    /// True as soon as any field is positive, so a freshly reset record reports false.
    /// </summary>
    public bool IsNeedUpdateToDB => rewardCoin > 0 || rewardDia > 0 || bestScore > 0 || bestStage > 0 || zombieKillCount > 0 || playCount > 0;

    public SaveStageClearData()
    {
        ResetData();
    }

    public SaveStageClearData(double rewardCoin, int rewardDia, double bestScore, int bestStage, int zombieKillCount, int playCount)
    {
        SetData(rewardCoin, rewardDia, bestScore, bestStage, zombieKillCount, playCount);
    }

    /// <summary>
    /// Zeros every field through SetData and returns this record, so calls can be chained.
    /// </summary>
    public SaveStageClearData ResetData()
    {
        return SetData(0d, 0, 0d, 0, 0, 0);
    }

    public SaveStageClearData SetData(double rewardCoin, int rewardDia, double bestScore, int bestStage, int zombieKillCount, int playCount)
    {
        this.rewardCoin = rewardCoin;
        this.rewardDia = rewardDia;
        this.bestScore = bestScore;
        this.bestStage = bestStage;
        this.zombieKillCount = zombieKillCount;
        this.playCount = playCount;
        return this;
    }

    /// <summary>
    /// Coins, diamonds, kills and plays are summed, while best score and best stage keep the higher
    /// value. With bestScore 500 and coins 100, adding score 300 and coins 50 leaves bestScore at
    /// 500 and coins at 150.
    /// </summary>
    public SaveStageClearData AddData(double rewardCoin, int rewardDia, double bestScore, int bestStage, int zombieKillCount, int playCount)
    {
        this.rewardCoin += rewardCoin;
        this.rewardDia += rewardDia;
        if (this.bestScore < bestScore)
        {
            this.bestScore = bestScore;
        }

        if (this.bestStage < bestStage)
        {
            this.bestStage = bestStage;
        }

        this.zombieKillCount += zombieKillCount;
        this.playCount += playCount;
        return this;
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// Returns null when JsonUtility throws, so callers must check for null instead of catching an
    /// exception.
    /// </summary>
    public static SaveStageClearData FromJson(string json)
    {
        SaveStageClearData newData = null;
        try
        {
            newData = JsonUtility.FromJson<SaveStageClearData>(json);
        }
        catch (System.Exception)
        {
            newData = null;
        }

        return newData;
    }

    /// <summary>
    /// Fields are joined with no separator, so different records can give the same string: coin 12
    /// with dia 3 and coin 1 with dia 23 both begin with "123". The 40 is only the starting
    /// capacity.
    /// </summary>
    public string ToCompositedString()
    {
        System.Text.StringBuilder newStringBuilder = new System.Text.StringBuilder(40);
        newStringBuilder.Append(rewardCoin.ToString());
        newStringBuilder.Append(rewardDia.ToString());
        newStringBuilder.Append(bestScore.ToString());
        newStringBuilder.Append(bestStage.ToString());
        newStringBuilder.Append(zombieKillCount.ToString());
        newStringBuilder.Append(playCount.ToString());
        return newStringBuilder.ToString();
    }

    /// <summary>
    /// The hash is taken from the concatenated string, so records with the same concatenation hash
    /// equal.
    /// </summary>
    public override int GetHashCode()
    {
        return this.ToCompositedString().GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("Reward Coin : {0}, Reward Dia {1}, BestScore : {2}, BestStage : {3}, " +
            "ZombieKillCount : {4}, PlayCount : {5}",
            this.rewardCoin, this.rewardDia, this.bestScore, this.bestStage, this.zombieKillCount, this.playCount);
    }
}
