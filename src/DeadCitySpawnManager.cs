/*
 * Configures the spawn manager for a mode that starts at stage index 30, allows up to 300 zombies
 * and has no mad zombies. It spawns random-direction line waves and picks zombie types from a
 * fixed mix.
 */
using UnityEngine;
using AlsaVo;
using UnityEngine.Events;

public class DeadCitySpawnManager : MonsterSpawnManager
{


    protected override void resetData()
    {
        SetFirstStageIndex(30);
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
        // The reset runs before the base start so that the base logic sees these values.
        resetData();
        base.StartIngame();        
    }

    protected override void MakeLineWave()
    {
        // Integer Random.Range excludes its maximum, so this passes 3 or 4.
        enemyPatternSpawner.MakeRadomDirWave(CurrentStageIndex, Random.Range(3, 5), 6);
    }

    protected override int GetRandomZombieIndex()
    {
        // rd runs from 0 to 100. Of those 101 values, 40 give 0, 20 give 1, 20 give 3 and 21 give
        // 4; index 2 is never chosen.
        var rd = Random.Range(0, 101);
        if (rd < 40)
        {
            return 0;
        }
        else if (rd < 60)
        {
            return 1;
        }
        else if (rd < 80)
        {
            return 3;
        }
        else
        {
            return 4;
        }
    }

    public override void SetEnemyMakeDelay(float multiTime)
    {
        // Spawning is 1.5 times slower than the base delay divided by multiTime; with a base of 1
        // s and multiTime 2, the delay is 0.75 s.
        EnemyMakeDelay = defaultEnemySpawnDelay / multiTime * 1.5f;
    }
}
