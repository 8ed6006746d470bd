/*
 * Spawn rules for a mode that starts at stage index 50, allows up to 300 zombies and turns off mad
 * zombies. StartIngame applies these values before the base start runs. Waves come from random
 * directions, zombie types follow a weighted table, and bosses are put at the front of the enemy
 * list with warnings shown on screen.
 */
using UnityEngine;

public class HellspitalSpawnManager : MonsterSpawnManager
{
    protected override void resetData()
    {
        SetFirstStageIndex(50);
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
        // The second argument is 3 or 4, because the integer Random.Range excludes its maximum.
        enemyPatternSpawner.MakeRadomDirWave(CurrentStageIndex, Random.Range(3, 5), 6);
    }

    protected override int GetRandomZombieIndex()
    {
        // Draws 0 to 200 (201 values): 100 give index 0, 70 give 1, 18 give 3, 10 give 4, one
        // gives 5, and the last two give 6, 7 or 8. Index 2 is never returned.
        int rValue = Random.Range(0, 200 + 1);
        if (rValue < 100)
            return 0;
        else if (rValue < 170)
            return 1;
        else if (rValue < 188)
            return 3;
        else if (rValue < 198)
            return 4;
        else if (rValue < 199)
            return 5;
        else
            return Random.Range(6, 9);
    }


    public override void MakeBoss()
    {
        LastIngameBoss lastBoss = ResourceManager.Instance.GetBossFromPool(CurrentStageIndex) as LastIngameBoss;

        Vector3 pos = Vector3.zero;
        lastBoss.transform.position = pos = GetTopPos();
        lastBoss.Init(CurrentStageIndex);

        lastBoss.SetAsLastBoss(GetCurrentStageData().boss_Index==ConstValue.LastBossIndex );
        ingameEnemies.Add(lastBoss);
        // Swaps the boss to the front: [a, b] becomes [a, b, boss], then [a, b, a], then [boss, b,
        // a]. With an empty list, the boss simply ends up alone.
        ingameEnemies[ingameEnemies.Count - 1] = ingameEnemies[0];
        ingameEnemies[0] = lastBoss;
        CurrentBoss = lastBoss;


        Vector3 dir = (pos - Vector3.zero).normalized;
        NewInGameUIManager.Instance.warningBackGroup.ShowWarningBack(WarningBackGroup.EViewDir.LEFT, 2.5f);
        NewInGameUIManager.Instance.warningBackGroup.ShowWarningBack(WarningBackGroup.EViewDir.TOP, 2.5f);
        ShowWarningMark(pos, dir, Color.red);
    }

    public override void SetEnemyMakeDelay(float multiTime)
    {
        // A larger multiTime shortens the delay; for example, a default of 1 and a multiTime of 2
        // give 0.75.
        EnemyMakeDelay = defaultEnemySpawnDelay / multiTime * 1.5f;
    }
}
