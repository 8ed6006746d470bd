/*
 * Runs a pooled enemy from spawn until it returns to the pool. Init rescales stats from stage data
 * and starts a coroutine that moves the enemy each frame toward the nearest target while the tank
 * lives. When Current_Hp reaches zero, the enemy posts the destroy event and calls
 * DestroySelf(true). That call pays the reward once and releases attack area guides, then after
 * zero to four frames plays the die effect and posts the pushed event. Events registered in Start
 * end, kill or enrage the enemy, while knock-back and slow coroutines change its position and
 * speed alongside the move loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class IngameEnemy : BaseUnit
{
    public int upCnt = 1;
    public bool isMoveable = true;
    List<AttackAreaGuide> attackAreaGuides;
    public List<AttackAreaGuide> AttackAreaGuides
    {
        get
        {
            if(attackAreaGuides == null)
            {
                attackAreaGuides = new List<AttackAreaGuide>();
            }
            return attackAreaGuides;
        }
    }
    public bool isThroughable = false;
    public float move_speed;
    /// <summary>
    /// Speed captured in Start; Init restores move_speed to it, and it also scales knock-back
    /// distance.
    /// </summary>
    public float firstMoveSpeed;
    public int hp_eff;
    public int power_eff;
    protected double rewardCoin;
    public bool isSemiBoss = false;
    /// <summary>
    /// Semi-boss scale: hp and reward ×10, power ×5 (10 × 0.5), upCnt 10.
    /// </summary>
    const int multyPowerForSemiboss = 10;

    protected virtual double RewardCoin
    {
        get
        {
            return rewardCoin;
        }
    }
    [SerializeField]
    protected SpriteRenderer sr;
    protected bool isMad = false;
    [SerializeField]
    protected float madSpeedMul = 1.5f;
    /// <summary>
    /// Multiplies move_speed in MoveByPos; 1 normally, madSpeedMul once Mad has run.
    /// </summary>
    protected float madSpeed = 1;
    Coroutine knockBackCor;
    /// <summary>
    /// Frames to wait, 0 to 4, before returning to the pool; chosen once in Start.
    /// </summary>
    private int randomPushFrame;
    protected bool IsAlreadyStartDestroy;
    protected Coroutine moveToCor;
    public override double Current_Hp
    {
        get
        {
            return base.Current_Hp;
        }
        set
        {
            base.Current_Hp = value;
            // isDeadAlready makes the destroy event and DestroySelf run once even if hp is set
            // below zero again.
            if (!isDeadAlready && current_hp <= 0)
            {
                isDeadAlready = true;
                EventManager.Instance.EventPost(ConstValue.EventEnemyDestory, this);
                DestroySelf(true);
            }
        }
    }
    protected override void OnValidate()
    {
        base.OnValidate();
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
    }


    public virtual void KnockBack(Vector3 forceFrom, float knockBackForce)
    {
        if (!gameObject.activeInHierarchy) return;
        // A new knock-back replaces a running one and starts from the current position.
        if(knockBackCor != null)
        {
            StopCoroutine(knockBackCor);
        }
        knockBackCor = StartCoroutine(IeKnockBack((transform.position - forceFrom).normalized, knockBackForce));
    }
    IEnumerator IeKnockBack(Vector3 knockBackDir,float knockBackForce)
    {
        float nowTime = 0;
        float knockBackTime = 0.6f;
        if(isSemiBoss == true)
        {
            knockBackForce *= 0.5f;
        }
        // Distance is force × min(firstMoveSpeed × 0.5, 1): force 2 at speed 1 moves 1 unit, or
        // 0.5 for a semi-boss.
        var knockBackPos = transform.position + (knockBackDir * knockBackForce * Mathf.Min(firstMoveSpeed * 0.5f, 1f));
        while(nowTime < knockBackTime)
        {
            // Lerping from the current position with a growing t eases the move; the position
            // snaps to the end after 0.6 s.
            transform.position = Vector3.Lerp(transform.position, knockBackPos, nowTime / knockBackTime);
            nowTime += Time.deltaTime;
            yield return null;
        }
        transform.position = knockBackPos;
        knockBackCor = null;
    }

    protected virtual void Mad()
    {
        if (isMad == false)
        {
            isMad = true;
            // The isMad guard stops the multiplier from compounding when the mad time is posted
            // again; Init resets it to 1.
            madSpeed *= madSpeedMul;
            sr.color = Color.red;
        }
    }

    protected override void PoisonStateUpdate()
    {
        // Colour priority: poison green, then mad red, else white.
        if (IsPoisoned == true)
        {
            sr.color = Color.green;
        }
        else if(isMad == true)
        {
            sr.color = Color.red;
        }
        else
        {
            sr.color = Color.white;
        }
    }

    public override void GameEnd()
    {
        DestroySelf(false);
    }
    Color firstColor;
    protected virtual void Awake()
    {
        if(sr!= null)
        {
            firstColor = sr.color;
        }
    }
    protected override void Start()
    {
        randomPushFrame = Random.Range(0, 5);
        base.Start();
        firstMoveSpeed = move_speed;
        // Both end events share one listener, and GameEnd destroys the enemy without a reward.
        EventData eventData = new EventData(gameObject, (_) => { GameEnd(); });
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, eventData);
        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, eventData);
        // The boss-destroyed and kill-all events destroy the enemy with a reward; BossDestroy
        // skips bosses themselves.
        EventManager.Instance.AddListener(ConstValue.EventBossDestory, new EventData(gameObject, (_) => { BossDestroy(); }));
        EventManager.Instance.AddListener(ConstValue.EventAllEnemyWillKill, new EventData(gameObject, (_) => { BossDestroy(); }));
        if (!(this is IngameBoss))
        {
            EventManager.Instance.AddListener(ConstValue.EventMagicMadTime, new EventData(gameObject, (_) => { Mad(); }));
        }
    }
    public void BossDestroy()
    {
        if (this is IngameBoss)
        {
            return;
        }
        DestroySelf(true);
    }
    protected override void DestroySelf()
    {
        // Going back to the pool ends a running slow, so a reused enemy can be slowed again.
        slowCor = null;
        ShowDieEffect();
        AudioManager.Instance.PlaySfxByIndex(8);
        EventManager.Instance.EventPost(ConstValue.EventEnemyPushed, this);
        base.DestroySelf();
    }
    protected virtual void ShowDieEffect()
    {
        if (gameObject.activeInHierarchy == true)
        {
            if (isSemiBoss == true)
            {
                ShowEffect(4, 0, transform, 1, true);
            }
            else
            {
                ShowEffect(2, 0, transform, 0.5f, true);
            }
        }
    }
    public virtual void DestroySelf(bool IsDestroyByHit)
    {
        // Guards against repeat calls, such as a hit and a kill-all event close together; Init
        // clears it on reuse.
        if (IsAlreadyStartDestroy) return;
        IsAlreadyStartDestroy = true;
        if (IsDestroyByHit == true)
        {
            // Only destruction by a hit adds RewardCoin, which subclasses can override.
            CoinCalculator.Instance.RewardCoinFromGame = CoinCalculator.Instance.RewardCoinFromGame + RewardCoin;
        }

        if(attackAreaGuides != null)
        {
            for (int i = 0; i < AttackAreaGuides.Count; i++)
            {
                // Guides are detached first so they do not go with the enemy; inactive ones are
                // only detached.
                AttackAreaGuides[i].SetParent(null);
                if (AttackAreaGuides[i].gameObject.activeInHierarchy == true)
                {
                    AttackAreaGuides[i].Push();
                }
            }
            AttackAreaGuides.Clear();
        }
        OnBeforeDestroy(IsDestroyByHit);
        // Waiting randomPushFrame frames spreads the pool returns of enemies killed together over
        // several frames.
        StartCoroutine(IeDestroySefInRandomFrame());
    }
    protected virtual void OnBeforeDestroy(bool IsDestroyByHit)
    {

    }
    IEnumerator IeDestroySefInRandomFrame()
    {
        for (int i = 0; i < randomPushFrame; i++)
        {
            yield return null;
        }
        DestroySelf();
    }
    public virtual void Init(int stage_index)
    {
        if (TankManager.Instance.isOnGame == false)
        {
            DestroySelf();
        }
        if(sr != null)
        {
            // Restores the colour cached in Awake, clearing red or green from the previous use.
            sr.color = firstColor;
        }
        isMad = false;
        madSpeed = 1;
        IsAlreadyStartDestroy = false;
        move_speed = firstMoveSpeed;

        var stageData = MonsterSpawnManager.Instance.GetStageDataByIndex(stage_index);
        if (isSemiBoss == true)
        {
            // E.g. base_hp 100 and base_power 4 give a semi-boss 1000 hp and 20 power.
            Max_Hp = stageData.base_hp * multyPowerForSemiboss;
            Power = stageData.base_power * multyPowerForSemiboss * 0.5f;
            rewardCoin = stageData.base_rewardCoin * multyPowerForSemiboss;
            upCnt = multyPowerForSemiboss;
        }
        else
        {
            Max_Hp = stageData.base_hp;
            Power = stageData.base_power;
            rewardCoin = stageData.base_rewardCoin;
            upCnt = 1;
        }
        MoveByTrs(MonsterSpawnManager.Instance.GetNearTargetTrs(transform));
    }


    public virtual void MoveByTrs(Transform targetTrs)
    {
        if (gameObject.activeInHierarchy == false) return;
        if (!isMoveable) return;
        if (moveToCor != null)
        {
            StopCoroutine(moveToCor);
        }
        moveToCor = StartCoroutine(IeMoveByTrs(targetTrs));
    }
    protected virtual IEnumerator IeMoveByTrs(Transform targetTrs)
    {
        GameObject targetObj = targetTrs.gameObject;
            // Loops while the tank lives and retargets to the nearest target when the current one
            // is destroyed or inactive.
            while (TankManager.Instance.IsTankAlive)
            {
                if (targetTrs == null)
                {
                    targetTrs = MonsterSpawnManager.Instance.GetNearTargetTrs(transform);
                    targetObj = targetTrs.gameObject;
                }

                if (targetObj.activeInHierarchy == false)
                {
                    targetTrs = MonsterSpawnManager.Instance.GetNearTargetTrs(transform);
                    targetObj = targetTrs.gameObject;
                }

                MoveByPos(targetTrs.position);
                yield return null;
            }
    }

    protected virtual void MoveByPos(Vector3 moveTo)
    {
        if (TankManager.Instance.isOnGame == false)
        {
            DestroySelf();
        }
        Vector3 dir = moveTo - transform.position;
        SetDir(dir);
        // Within 0.1 units the enemy only turns; otherwise speed is madSpeed × move_speed, e.g.
        // 1.5 × 2 = 3 units per second.
        if (Vector2.Distance(transform.position, moveTo) > 0.1f)
        {
            transform.Translate(transform.up * madSpeed * move_speed * Time.deltaTime,Space.World);
        }
    }

    protected virtual void SetDir(Vector3 dir)
    {
        transform.up = dir;
    }
    public override void Damaged(double damage)
    {
        base.Damaged(damage);
    }

    public virtual void SetMoveDirection(Vector3 _moveDirection)
    {

    }

    Coroutine slowCor;
    public virtual void Slow(float slowRate, float duration)
    {
        if (!gameObject.activeInHierarchy) return;
        // Only one slow runs at a time; calls made during a slow are ignored.
        if(slowCor == null)
        {
            slowCor = StartCoroutine(IeSlow(slowRate, duration));
        }
    }

    IEnumerator IeSlow(float slowRate, float duration)
    {
        float nowTime = 0;
        float maxTime = duration;
        float speedBeforeSlow = move_speed;
        while (nowTime < maxTime && gameObject.activeInHierarchy)
        {
            // move_speed is multiplied every frame, so it shrinks geometrically: rate 0.9 leaves
            // 0.729 of the speed after three frames. The saved speed is restored at the end.
            move_speed *= slowRate;
            nowTime += Time.deltaTime;
            yield return null;
        }
        move_speed = speedBeforeSlow;
        slowCor = null;
    }


    EnemyPool enemyPool;
    public override void SetPool(Component pool)
    {
        // Null if the given pool is not an EnemyPool.
        enemyPool = pool as EnemyPool;
    }
    public override void Push(float delay = 0)
    {
        // The delay argument is not used; the enemy returns to its pool at once.
        enemyPool.Push(this);
    }
}
