/*
 * Spawn rules built on MonsterSpawnManager. Each StartIngame resets to stage index 70, disables
 * mad zombies, caps zombies at 300 and clears the wave counter before the base start runs. It
 * triples both the spawn delay and the kills needed before the boss, places zombie index 10
 * randomly in the area, makes random-direction line waves and puts the boss at the top.
 */
using UnityEngine;

public class OsirisSpawnManager : MonsterSpawnManager {
    public ParaoMaker paraoMaker;
    protected override void resetData() {
        SetFirstStageIndex(70);
        CurrentStageIndex = FirstStartStageIndex;
        CurrentDestroyNumber = 0;
        madZombieMinStageIndex = 0;
        madZombieShowRate = 0;
        maxZombieCount = 300;
        MaxWave = GetMaxWaveIndexByFirstStageIndex(FirstStartStageIndex);

        NewInGameUIManager.Instance.CurrentWave = 0;
    }

    public override void SetEnemyMakeDelay(float multiTime){
        // For example, multiTime 2 gives defaultEnemySpawnDelay × 1.5.
        this.EnemyMakeDelay = defaultEnemySpawnDelay / multiTime * 3;
    }

    public override void StartIngame() {
        resetData();
        base.StartIngame();
    }

    public override Vector3 GetZombiPosByIndex(int zombieIndex) {
        if(zombieIndex == 10) {
            return GetRandomPosInArea();
        } else {
            return base.GetZombiPosByIndex(zombieIndex);
        }
    }

    protected override void MakeLineWave() {
        enemyPatternSpawner.MakeRadomDirWave(CurrentStageIndex, Random.Range(3, 5), 6);
    }

    /// <summary>
    /// rd is 0 to 200 inclusive: 150 of 201 values give index 0, 20 give 4 and 20 give 3. The last
    /// 11 give 6, 7 or 8 and also spawn a parao when fewer than two are active.
    /// </summary>
    protected override int GetRandomZombieIndex() {
        int rd = Random.Range(0, 201);
        if(rd < 150) {
            return 0;
        } else if(rd < 170) {
            return 4;
        } else if(rd < 190) {
            return 3;
        } else {
            if(IngameParao.ActiveCount < 2)
                paraoMaker.MakeParao();
            return Random.Range(6, 9);
        }
    }

    public override void MakeBoss() {
        var boss = ResourceManager.Instance.GetBossFromPool(CurrentStageIndex) as LastIngameBoss;

        Vector3 pos = Vector3.zero;

        boss.transform.position = pos = GetTopPos();
        boss.Init(CurrentStageIndex);
        boss.SetAsLastBoss(GetCurrentStageData().boss_Index == ConstValue.LastBossIndex);

        ingameEnemies.Add(boss);

        // Swaps the boss into slot 0: [a, b] becomes [a, b, boss], then [a, b, a], then [boss, b,
        // a]. With an otherwise empty list the boss simply stays at 0.
        var firstSave = ingameEnemies[0];
        ingameEnemies[ingameEnemies.Count - 1] = firstSave;
        ingameEnemies[0] = boss;

        CurrentBoss = boss;

        Vector3 direction = (pos - Vector3.zero).normalized;

        NewInGameUIManager.Instance.warningBackGroup.ShowWarningBack(WarningBackGroup.EViewDir.LEFT, 2.5f);
        NewInGameUIManager.Instance.warningBackGroup.ShowWarningBack(WarningBackGroup.EViewDir.TOP, 2.5f);

        ShowWarningMark(pos, direction, Color.red);
    }

    public override int GoalDestroyNumberForBossShowUp {
        get {
            return base.GoalDestroyNumberForBossShowUp * 3;
        }
    }
}
