/*
 * Runs the wave loop. The start event resets state and starts two coroutines: one spawns an enemy
 * every EnemyMakeDelay seconds, the other waits for the kill count to reach the goal, then spawns
 * the boss and posts the mad-time event. A boss-destroy event advances the stage and restarts the
 * waiting coroutine. Enemy destroy and push events remove the poster from ingameEnemies, and only
 * a destroy adds to the clamped kill count. Each spawn increments RandPosType, whose setter adds
 * line waves and occasional box enemies. Either end event records the best stage and resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MonsterSpawnManager : MonoBehaviour
{
    private static MonsterSpawnManager instance;
    /// <summary>
    /// Replaced in Start by the saved stage count; CurrentStageIndex is clamped to one below it.
    /// </summary>
    private int MaxStageIndex = 100;

    protected Camera mainCamera;

    protected int current_stage_index;
    int current_destroy_number;

    IngameBoss currentBoss;
    public GameObject lastBossAnimationParentObj;

    /// <summary>
    /// Live enemies list; MakeEnemy refuses only when the count is above maxZombieCount, so it can
    /// reach 201.
    /// </summary>
    public List<Component> ingameEnemies;
    EventData enemyDestoryEvent;

    #region Setting

    float enemyMakeDelay = 0.2f;
    protected int maxZombieCount = 200;

    protected const float defaultEnemySpawnDelay = 0.3f;
    public int FirstStartStageIndex = 0;
    protected int madZombieShowRate = 10;
    protected int madZombieMinStageIndex = 5;
    #endregion

    #region UI String
    const string waveTextForm = "{0} / {1}";
    #endregion

    #region APIs
    public static MonsterSpawnManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        // A second instance destroys its own component and returns before caching the camera, so
        // only the first instance is kept as Instance.
        if (instance)
        {
            DestroyImmediate(this);
            return;
        }
        else
        {
            instance = this;
        }
        mainCamera = Camera.main;
    }

    /// <summary>
    /// The base version always returns the tank, whatever is passed in.
    /// </summary>
    public virtual Transform GetNearTargetTrs(Transform from) { return TankManager.Instance.transform; }

    public int CurrentDestroyNumber
    {
        get
        {
            return current_destroy_number;

        }
        set
        {
            current_destroy_number = Mathf.Clamp(value, 0, GoalDestroyNumberForBossShowUp);
        }
    }
    public int MaxWave { get; protected set; }
    /// <summary>
    /// Scans 20 stages from firstIndex and returns the first stage whose boss is the last boss, or
    /// 0 if none is found, e.g. a last boss at stage 19 gives 19.
    /// </summary>
    protected int GetMaxWaveIndexByFirstStageIndex (int firstIndex)
    {
        const int PerMapStage = 20;
        int maxWaveIndex = 0;
        for (int i = firstIndex; i < firstIndex + PerMapStage; i++)
        {
            if (GetStageDataByIndex(i).boss_Index == ConstValue.LastBossIndex)
            {
                maxWaveIndex = i;
                break;
            }                
        }
        return maxWaveIndex;
    }
    #endregion

    public virtual Stage GetCurrentStageData()
    {
        return GetStageDataByIndex(CurrentStageIndex);
    }
    public virtual Stage GetStageDataByIndex(int index)
    {
        return PlayerDataSaveManager.Instance.GetStage(index);
    }

    public double CurrentPlusCoin { get { return GetCurrentStageData().base_rewardCoin; } }
    public double CurrentZombiePlusScore { get { return GetCurrentStageData().base_rewardScore; } }
    public double CurrentBossPlusScore { get { return GetCurrentStageData().boss_RewardScore;} }
    
    /// <summary>
    /// Returns null for a boss that is inactive, such as one already pooled.
    /// </summary>
    public IngameBoss CurrentBoss {
        get
        {
            if (currentBoss == null)
            {
                return null;
            }
            if (!currentBoss.gameObject.activeInHierarchy)
            {
                return null;
            }
            return currentBoss;
        }
        set
        {
            currentBoss = value;
        } }

    #region Features 게임 시작 시
    protected virtual void Start()
    {
        SetFirstStageIndex();
        // Set through the property, which stores the value even though the getter may override it.
        EnemyMakeDelay = defaultEnemySpawnDelay;
        MaxStageIndex = PlayerDataSaveManager.Instance.stageData.GetStageCount;        

        EventManager.Instance.AddListener(ConstValue.EventEnemyDestory, new EventData(gameObject, (poster) =>
        {
            EnemyDestroy(poster, true);
        }));
        EventManager.Instance.AddListener(ConstValue.EventEnemyPushed, new EventData(gameObject, (poster) =>
        {
            EnemyDestroy(poster, false);
        }));
        EventManager.Instance.AddListener(ConstValue.EventBossDestory, new EventData(gameObject, (poster) =>
        {
            EventListenBossDestory();
        }));

        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, (poster) =>
        {
            StartIngame();
        }));
        // The normal and the forced end (quit from pause) both reset the wave state.
        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, new EventData(gameObject, (poster) =>
        {
            EndIngame();
        }));
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(gameObject, (poster) =>
        {
            EndIngame();
        }));
    }

    protected void SetFirstStageIndex(int firstIndex = 0)
    {
        FirstStartStageIndex = firstIndex;
    }

    /// <summary>
    /// Killing a boss starts the next stage's wave.
    /// </summary>
    public void EventListenBossDestory ()
    {
        StartWave();
        AudioManager.Instance.PlaySfxByIndex(6);
    }
    #endregion

    #region 웨이브 관리
    /// <summary>
    /// mob 레벨 + Wave Index를 통한 별 개수 증감 관련
    /// </summary>
    public int CurrentStageIndex
    {
        get
        {
            return current_stage_index;
        }
        set
        {
            // Clamps, e.g. with 50 stages a value of 60 becomes 49; reaching or passing the best
            // stage resets the spawn delay to the default 0.3.
            current_stage_index = Mathf.Clamp(value, 0, MaxStageIndex - 1);
            if (current_stage_index >= ScoreCalculator.Instance.BestStageIndex)
            {
                SetEnemyMakeDelay(1);
            }
        }
    }

    public float EnemyMakeDelay
    {
        get
        {
            // Until the player's best stage reaches 5, spawning uses a fixed 0.5 seconds whatever
            // was stored.
            if (PlayerDataSaveManager.Instance.PlayerData.BestStageIndex < 5)
            {
                return 0.5f;
            }
            return enemyMakeDelay;
        }
        set { enemyMakeDelay = value; }
    }
    public virtual void SetEnemyMakeDelay(float multiTime)
    {
        // For example, multiTime 2 gives 0.3 / 2 = 0.15 seconds between spawns.
        EnemyMakeDelay = defaultEnemySpawnDelay / multiTime;
    }
    public virtual void StartIngame()
    {
        resetData();
        // Stops any previous spawn or wave coroutine before new ones start, so two loops never run
        // together.
        StopAllCoroutines();
        this.lastStartWaveTime = Time.time;
        StartCoroutine(IeStartWave());
        StartMakeEnemies();
        UpdateEnemyViewUI();
    }
    protected virtual void EndIngame ()
    {
        // Recorded before the reset zeros the stage index.
        ScoreCalculator.Instance.BestStageIndex = CurrentStageIndex;
        StopAllCoroutines();
        StartCoroutine(IeResetAllData());
    }
    /// <summary>
    /// Started after StopAllCoroutines; it has no yield before its end, so it runs completely
    /// inside StartCoroutine.
    /// </summary>
    IEnumerator IeResetAllData ()
    {
        resetData();
        UpdateEnemyViewUI();
        yield break;
    }
    protected virtual void resetData()
    {
        // Goes through the CurrentStageIndex setter, so the best-stage check can also reset the
        // spawn delay.
        CurrentStageIndex = FirstStartStageIndex = 0;
        current_destroy_number = 0;
        MaxWave = GetMaxWaveIndexByFirstStageIndex(0);

        NewInGameUIManager.Instance.CurrentWave = 0;
    }
    void StartWave()
    {               
        CurrentStageIndex += 1;
        NewInGameUIManager.Instance.CurrentWave = CurrentStageIndex;
        // A new wait is safe here because the previous IeStartWave ended after spawning the boss.
        StartCoroutine(IeStartWave());
        UpdateEnemyViewUI();               
    }    
    Coroutine makeEnemyCor = null;    
    float lastStartWaveTime;
    float currentStartWaveTime;
    void StartMakeEnemies ()
    {
        if (makeEnemyCor != null)
        {
            StopCoroutine(makeEnemyCor);
        }
        makeEnemyCor = StartCoroutine(IeMakeEnemy());
    }

    /// <summary>
    /// Stops only the spawn loop; the kill-count wait keeps running.
    /// </summary>
    public void StopWave()
    {
        if (makeEnemyCor != null)
        {
            StopCoroutine(makeEnemyCor);
        }
    }
    void EnemyDestroy(Component poster, bool needCount)
    {
        if (poster != null)
        {
            if (ingameEnemies.Contains(poster))
            {
                ingameEnemies.Remove(poster);
            }
            if (needCount)
            {
                // upCnt lets one enemy count as several kills; the total is clamped to the boss
                // goal.
                current_destroy_number = Mathf.Clamp(current_destroy_number + ((IngameEnemy)poster).upCnt, 0, GoalDestroyNumberForBossShowUp);
            }
        }
        else if (needCount)
        {
            // A destroy event without a poster counts as one kill.
            current_destroy_number = Mathf.Clamp(current_destroy_number + 1, 0, GoalDestroyNumberForBossShowUp);
        }
        // At the goal the counter display is left alone.
        if (current_destroy_number < GoalDestroyNumberForBossShowUp)
        {
            UpdateEnemyViewUI();
        }
    }
    /// <summary>
    /// UI 갱신
    /// 보스웨이브 전환시에 주의 할 것
    /// 보스웨이브가 시작하면 보스 등장 UI
    /// 일반 웨이브 (처치수) / (다음 보스까지 처치수)
    /// </summary>
    void UpdateEnemyViewUI ()
    {
        // Only on a zero count, i.e. after a reset or at a wave start, so the text animation does
        // not replay on every kill.
        if (current_destroy_number == 0)
        {
            // 처치수가 변할 때마다 갱신하면 바뀔 때마다 바벌 연출이 나오니, 변할 때만 두번 나오는 것도 이상해서 적당히 이렇게 해결
            NewInGameUIManager.Instance.PlayBossTextAnim(false);
        }
        NewInGameUIManager.Instance.CurrentClearCount = current_destroy_number;
    }
    IEnumerator IeMakeEnemy()
    {
        float nowTime = 0;
        while (true)
        {
            // The delay is read again every frame, so changing it takes effect without restarting
            // the loop.
            if (nowTime > EnemyMakeDelay)
            {
                MakeEnemy();
                nowTime = 0;
            }
            nowTime += Time.deltaTime;
            yield return null;
        }
    }
    public virtual int GoalDestroyNumberForBossShowUp
    {
        get { return 100; }
    }
    IEnumerator IeStartWave()
    {
        current_destroy_number = 0;
        while (current_destroy_number < GoalDestroyNumberForBossShowUp)
        {   
            yield return null;
        }
        // One extra frame passes between reaching the goal and spawning the boss.
        yield return null;
        AudioManager.Instance.PlaySfxByIndex(23);
        MakeBoss();
        EventManager.Instance.EventPost(ConstValue.EventMagicMadTime, this);
    }
    #endregion
    #region 적 관리

    protected virtual int GetRandomZombieIndex ()
    {
        // Above stage 5 there is a 1-in-10 chance of enemy index 1; otherwise index 0.
        if (CurrentStageIndex > madZombieMinStageIndex)
        {
            if (Random.Range(0, madZombieShowRate) == 0)
            {
                return 1;
            }
        }
        return 0;
    }

    public Vector3 GetRandomPosInArea ()
    {        
        // Random point inside the inner viewport, x from 0.1 to 0.9 and y from 0.1 to 0.85, at
        // depth 10 from the camera.
        return mainCamera.ViewportToWorldPoint(new Vector3(Random.Range(0.1f, 0.9f), Random.Range(0.1f, 0.85f), 10));
    }
    public virtual void MakeEnemy ()
    {
        if (ingameEnemies.Count > maxZombieCount)
        {
            return;
        }
        int enemyIndex = GetRandomZombieIndex();
        IngameEnemy e1 = NewObjectPoolManager.Instance.GetEnemyByIndex(enemyIndex);
        // Positioned from the RandPosType value before the increment; the increment then runs the
        // setter's wave and box checks.
        e1.transform.position = GetZombiPosByIndex(enemyIndex);
        RandPosType++;
        e1.Init(CurrentStageIndex);      
        ingameEnemies.Add(e1);
    }    
    void MakeBoxEnemy()
    {
        IngameEnemy e1 = NewObjectPoolManager.Instance.GetEnemyByIndex(9);
        // The int range excludes 4, so this is the right edge (2) or the left edge (3), and the
        // box walks toward the other side.
        int posIndex = Random.Range(2, 4);
        e1.transform.position =  GetPosVectorByIndex(posIndex);
        e1.SetMoveDirection(posIndex ==3 ? Vector3.right:Vector3.left);
        e1.Init(CurrentStageIndex);    
        ingameEnemies.Add(e1);
    }
    public virtual void MakeBoss ()
    {
        // For the last boss this call also stops the spawn loop.
        IngameEnemy boss = ResourceManager.Instance.GetBossFromPool(CurrentStageIndex);

        Vector3 pos = Vector3.zero;
        boss.transform.position = pos = GetTopPos();
        boss.Init(CurrentStageIndex);
        ingameEnemies.Add(boss);

        //for ui warning

        Component changeComp = ingameEnemies[0];
        // Swaps the new boss with the first entry so the boss sits at index 0, e.g. [a, b] becomes
        // [boss, b, a].
        ingameEnemies[ingameEnemies.Count - 1] = changeComp;
        ingameEnemies[0] = boss;

        CurrentBoss = boss as IngameBoss;
        
        var dir = (pos - Vector3.zero).normalized;
        NewInGameUIManager.Instance.warningBackGroup.ShowWarningBack(WarningBackGroup.EViewDir.LEFT, 2.5f);
        NewInGameUIManager.Instance.warningBackGroup.ShowWarningBack(WarningBackGroup.EViewDir.TOP, 2.5f);
        ShowWarningMark(pos, dir, Color.red);
    }
    int randPosType = 0;
    int RandPosType
    {
        get
        {
            return randPosType;
        }
        set 
        {
            randPosType = value;
            // Line-wave interval shrinks with stage: stage 20 gives 40 spawns, and stage 90 gives
            // 5, which is raised to 10.
            int reviseValue = Mathf.Clamp(50 - (int)(CurrentStageIndex * 0.5f), 10, 50);
            if (randPosType % reviseValue == 0)
            {
                MakeLineWave();
            }
            // Every 40th spawn rolls 0–100, and values under 5 spawn a box enemy, 5 of 101
            // outcomes.
            if (randPosType > 0 && randPosType % eachBoxWaveTime == 0)
            {
                if (Random.Range(0, 101) < boxZombieRate)
                {
                    MakeBoxEnemy();
                }
            }            
        }
    }
    const int eachBoxWaveTime = 40;
    const int boxZombieRate = 5;
    public virtual Vector3 GetZombiPosByIndex (int zombieIndex)
    {
        // Ignores zombieIndex and cycles the edges with each spawn: top, bottom, right, left.
        return GetPosVectorByIndex(RandPosType % 4);
    }
    public Vector3 GetPosVectorByIndex(int index = 0)
    {
        Vector3 newPos;
        // Viewport edges: 0 top, 1 bottom, 2 right, 3 left, with a random point along each; any
        // other index uses the top edge.
        switch (index)
        {
            case 0:
                newPos = new Vector3(Random.Range(0f, 1f), 1, 0);
                break;
            case 1:
                newPos = new Vector3(Random.Range(0f, 1f), 0, 0);
                break;
            case 2:
                newPos = new Vector3(1, Random.Range(0f, 1f), 0);
                break;
            case 3:
                newPos = new Vector3(0, Random.Range(0f, 1f), 0);
                break;
            default:
                newPos = new Vector3(Random.Range(0f, 1f), 1, 0);
                break;
        }
        newPos = mainCamera.ViewportToWorldPoint(newPos);
        // Flattened to z 0 for the 2D play plane.
        newPos.z = 0;
        return newPos;
    }
    public Vector3 GetTopPos ()
    {
        // Viewport (0, 1) is the top-left corner.
        Vector3 newPos = mainCamera.ViewportToWorldPoint(Vector3.up);        
        newPos.z = 0;
        return newPos;
    }
    void MakeBigWave (int enemyAmount = 20)
    {
        for (int i = 0; i < enemyAmount; i++)
        {
            MakeEnemy();
        }
    }
    public EnemyPatternSpawner enemyPatternSpawner;    
    protected virtual void MakeLineWave ()
    {
        // Second argument is random from 4 to 11 and third is 1 + stage clamped to 3–10.
        enemyPatternSpawner.MakeRadomDirWave(CurrentStageIndex, Random.Range(4, 12), Mathf.Clamp(1 + CurrentStageIndex, 3, 10));
    }
    public void MakeLineWave(int dirType, int colCnt, int rowCnt) 
    {
        enemyPatternSpawner.MakeWave(CurrentStageIndex, colCnt, rowCnt, dirType);
    }
    void MakeTornadoWave ()
    {
        enemyPatternSpawner.MakeTornadoWave(CurrentStageIndex, 20+CurrentStageIndex, 5+ CurrentStageIndex, 0.1f);
    }
    /// <summary>
    /// Always enemy index 0; unlike the public MakeEnemy it neither checks the cap nor advances
    /// RandPosType.
    /// </summary>
    void MakeEnemy (Vector3 specificPos)
    {
        IngameEnemy e1 = NewObjectPoolManager.Instance.GetEnemyByIndex(0);
        e1.transform.position = specificPos;
        e1.Init(CurrentStageIndex);
        ingameEnemies.Add(e1);
    }

    public void ShowWarningMark(Vector3 showPos, Vector3 dir, Color color)
    {
        NewObjectPoolManager.Instance.warningArrow.InitWarning(showPos, dir, 2.5f, color);
    }

    #endregion
}
