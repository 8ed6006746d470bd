/*
 * Asset holding the rank tiers in list order; lookups by index return null when the index is out
 * of range.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(menuName ="Data/RankDataGroup")]
[System.Serializable]
public class RankDataGroup : ScriptableObject
{
    public List<RankData> rankDatas;

    public RankData GetRankDataByIndex(int index)
    {
        if (rankDatas.Count <= index || index < 0)
        {
            return null;
        }
        return rankDatas[index];
    }
    /// <summary>
    /// Returns the last tier before the first one whose needScore exceeds score, so the tiers must
    /// be sorted ascending. E.g. needs 0, 100 and 500 with score 300 give the second tier, and a
    /// score below the first tier gives null.
    /// </summary>
    public RankData GetFitRankByScore(int score)
    {
        RankData fitRank = null;
        for (int i = 0; i < rankDatas.Count; i++)
        {
            if (rankDatas[i].needScore > score)
            {
                break;
            }
            fitRank = rankDatas[i];
        }
        return fitRank;
    }
}
