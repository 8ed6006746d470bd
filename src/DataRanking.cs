/*
 * One player's ranking entry (nickname, local id, best stage, current and previous rank, and
 * per-trophy counts) as a serializable record that TrophyListsGroup reads by position.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class DataRanking
{
    public string nickName=string.Empty;
    public int localUserId;
    public int bestStage;
    public int rank;
    public int prevRank;

    public List<ObtainTrophy> obtainTrophies;

    public DataRanking(int localUserId, string nickName, int bestStage, int rank, int prevRank, List<ObtainTrophy> obtainTrophies)
    {
        this.localUserId = localUserId;
        this.nickName = nickName;
        this.bestStage = bestStage;
        this.rank = rank;
        this.prevRank = prevRank;
        // The caller's list is stored by reference, not copied.
        this.obtainTrophies = obtainTrophies;
    }
}
