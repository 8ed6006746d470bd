/*
 * Spawn manager variant whose monsters head for the nearest supply box, or for the tank once none
 * remain, and which resets stage, kill count, zombie cap and wave data before each in-game start.
 */
using UnityEngine;
using UnityEngine.UI;
using AlsaVo;

public class SecondSpawnManager : MonsterSpawnManager
{
    public override Transform GetNearTargetTrs(Transform from)
    {
        return SupplierManager.Instance.GetCloseBoxOrDefaultTank(from);
    }

    override protected void resetData()
    {
        CurrentStageIndex = FirstStartStageIndex;
        CurrentDestroyNumber = 0;
        maxZombieCount = 300;
        MaxWave = GetMaxWaveIndexByFirstStageIndex(FirstStartStageIndex);
        NewInGameUIManager.Instance.CurrentWave = 0;
    }
    public override void StartIngame()
    {
        resetData();
        base.StartIngame();
    }
}
