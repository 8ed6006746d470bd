/*
 * Configures the spawn manager for a mode that starts at stage index 10, allows up to 300 zombies
 * and has no mad zombies. It spawns random-direction line waves and picks from three zombie types.
 */
using UnityEngine;
using AlsaVo;
using UnityEngine.Events;

public class DeadRoadSpawnManager : MonsterSpawnManager
{


    protected override void resetData()
    {
        SetFirstStageIndex(10);
        CurrentStageIndex = FirstStartStageIndex;
        CurrentDestroyNumber = 0;
        madZombieMinStageIndex = 0;
        madZombieShowRate = 0;
        maxZombieCount = 300;
        MaxWave = GetMaxWaveIndexByFirstStageIndex(FirstStartStageIndex);
        NewInGameUIManager.Instance.CurrentWave = 0;
    }

    public override void StartIngame()
    {
        resetData();
        base.StartIngame();
    }

    protected override void MakeLineWave()
    {
        // Integer Random.Range excludes its maximum, so this passes 3, 4 or 5.
        enemyPatternSpawner.MakeRadomDirWave(CurrentStageIndex, Random.Range(3, 6), 6);
    }

    protected override int GetRandomZombieIndex()
    {
        // rd runs from 0 to 100. Of those 101 values, 50 give 0, 30 give 1 and 21 give 3.
        var rd = Random.Range(0, 101);
        if (rd < 50)
        {
            return 0;
        }
        else if (rd < 80)
        {
            return 1;
        }
        else
        {
            return 3;
        }
    }

    public override void SetEnemyMakeDelay(float multiTime)
    {
        // Same 1.5× slowdown of the base delay divided by multiTime; for example, a base of 2 s
        // with multiTime 1 gives 3 s.
        EnemyMakeDelay = defaultEnemySpawnDelay / multiTime * 1.5f;
    }
}
