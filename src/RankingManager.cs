/*
 * Holds the ranked player list for the ranking screen as a scene-wide instance. Start builds ten
 * PlayerSaveData entries from PlayerDataSaveManager's item, rank, ticket and trophy tables, one
 * per frame. Each entry then gets a random tank index, random promotion levels and slot weapons,
 * and a falling best score. IsLoadAll turns true only after all of that. currentRankIndex selects
 * the entry that profile views read, and a negative value means the local player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class RankingManager : MonoBehaviour
{
    private static RankingManager instance;
    public static RankingManager Instance
    {
        get { return instance; }
    }

    public bool IsLoadAll = false;

    [SerializeField]
    private List<PlayerSaveData> rankerDatas;

    public int currentRankIndex;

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
    /// Also moves currentRankIndex to index, so reading an entry changes which one
    /// GetCurrentRankerData returns next.
    /// </summary>
    public PlayerSaveData GetRankerDataByIndex(int index)
    {
        currentRankIndex = index;
        return rankerDatas[index];
    }

    public PlayerSaveData GetCurrentRankerData()
    {
        return currentRankIndex < 0 ? PlayerDataSaveManager.Instance.PlayerData : GetRankerDataByIndex(currentRankIndex);
    }

    /// <summary>
    /// Returns a new array on each call, so reordering it leaves the list unchanged.
    /// </summary>
    public PlayerSaveData[] GetRankingDatas()
    {
        return rankerDatas.ToArray();
    }

    private IEnumerator Start()
    {
        var dummyCount = 10;
        rankerDatas = new List<PlayerSaveData>();
        for (int i = 0; i < dummyCount; ++i)
        {
            rankerDatas.Add(new PlayerSaveData(
                PlayerDataSaveManager.Instance.tankAsItems, 
                PlayerDataSaveManager.Instance.mainGunItems, 
                PlayerDataSaveManager.Instance.subGunItems, 
                PlayerDataSaveManager.Instance.droneItems, 
                PlayerDataSaveManager.Instance.rankDatas
                , PlayerDataSaveManager.Instance.dataPromotionTickets, PlayerDataSaveManager.Instance.dataTrophies));
            // Yielding spreads the construction of entries over several frames.
            yield return null;
        }
        for (int i = 0; i < rankerDatas.Count; ++i)
        {
            // Random.Range with ints leaves out the upper bound: tank index 0..8, promotion levels
            // 0..2, weapon indices 0..5.
            rankerDatas[i].currentUsedTankIndex = Random.Range(0, 9);
            // Scores drop by 51353 per place: entry 0 gets 3,000,000 and entry 9 gets 2,537,823,
            // so the list is already in rank order.
            rankerDatas[i].BestScore = 3000000 - i * 51353;

            for (int j = 0; j < rankerDatas[i].tankDatas.Count; ++j)
            {
                rankerDatas[i].tankDatas[j].currentPromotionLevel = Random.Range(0, 3);
            }
            for (int j = 0; j < rankerDatas[i].mainGunDatas.Count; ++j)
            {
                rankerDatas[i].mainGunDatas[j].currentPromotionLevel = Random.Range(0, 3);
            }
            for (int j = 0; j < rankerDatas[i].subGunDatas.Count; ++j)
            {
                rankerDatas[i].subGunDatas[j].currentPromotionLevel = Random.Range(0, 3);
            }
            for (int j = 0; j < rankerDatas[i].droneDatas.Count; ++j)
            {
                rankerDatas[i].droneDatas[j].currentPromotionLevel = Random.Range(0, 3);
            }
            for (int j = 0; j < rankerDatas[i].slotDatas.Count; ++j)
            {
                for (int k = 0; k < rankerDatas[i].slotDatas[j].weaponIndex.Count; k++)
                {
                    rankerDatas[i].slotDatas[j].weaponIndex[k] = Random.Range(0, 6);
                }
            }
        }
        // Set last so that panels waiting on it see fully filled entries.
        IsLoadAll = true;
    }
}
