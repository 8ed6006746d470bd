/*
 * Spawn manager for rank battles: the boss goal count is 0, and stage data comes from
 * PlayerDataSaveManager's rank battle stage list.
 */
using UnityEngine;
using AlsaVo;

public class RankSpawnManager : MonsterSpawnManager
{
    public override int GoalDestroyNumberForBossShowUp
    {
        get
        {
            return 0;
        }
    }

    public override Stage GetStageDataByIndex(int index)
    {
        return PlayerDataSaveManager.Instance.GetRankBattleStageDataByIndex(index);
    }
}
