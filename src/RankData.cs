/*
 * Asset for one rank tier. Its localized name comes from the key "rank{index}" (index 2 reads
 * "rank2"), and its claimed flag is kept in the player's save list at that same index.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Data/RankData")]
[System.Serializable]
public class RankData : ScriptableObject
{
    public int index;
    public Sprite Sprite;
    public int needScore;
    public DataItem rewardItem;
    public string rankName
    {
        get { return AlsaVo.Language.Instance.Get("rankList", string.Format("rank{0}", index)); }
    }
    public bool IsPlayerGetReward
    {
        get { return PlayerDataSaveManager.Instance.PlayerData.rankQuestRewardHasGotten[index]; }
        set { PlayerDataSaveManager.Instance.PlayerData.rankQuestRewardHasGotten[index] = value; }
    }
    /// <summary>
    /// Claimable once the best score reaches needScore and the reward has not been taken yet.
    /// </summary>
    public bool IsAbleToGet
    {
        get { return (PlayerDataSaveManager.Instance.PlayerData.BestScore >= needScore) && !IsPlayerGetReward; }
    }
}
