/*
 * Final-stage boss that grows stronger the longer it survives: a per-frame timer moves it from
 * Idle to AlmostMad to Mad, and to Dead once flagged dead. Each state change runs a hook that
 * subclasses override to retune their attacks, then paints the sprite with the state's color;
 * poison tints it green for a while. When killed by a hit as the last boss, it advances the best
 * area and posts the kill, game-end and next-stage events.
 */
using System.Collections;
using UnityEngine;

public enum EBossState
{
    Null,
    Idle,
    AlmostMad,
    Mad,
    Dead
}

/// <summary>
/// 마왕성에서 만나는 보스 (일정 시간을 견디지 못하면 강해짐)
/// </summary>
public class LastIngameBoss : IngameBoss
{
    [SerializeField] private float timeToBecomeMad = 30f;

    /// <summary>
    /// Indexed 1 and 2 by AlmostMadState and MadState, so at least three entries are needed.
    /// </summary>
    [SerializeField] private Color[] stateColors; // white, yellow, red
    private Color madColor = Color.white;

    private bool isLastBoss = true;

    protected Coroutine lifeTimeCheckCor;
    protected Coroutine colorWarningCor;
    protected float currentLifeTime;

    /// <summary>
    /// 스테이트 관련 (set에 스테이트 전환마다 형상 변경 관련 내용이 들어감)
    /// </summary>
    protected EBossState bossState = EBossState.Null;
    public EBossState BossState
    {
        get { return bossState; }
        set
        {
            // Re-assigning the current state returns early, so the per-frame assignments in
            // IeLifeTimeCheck run the hooks only on a real change.
            if (bossState == value)
                return;

            bossState = value;
            switch (bossState)
            {
                case EBossState.Idle:
                    IdleState();
                    break;

                case EBossState.AlmostMad:
                    AlmostMadState();
                    break;

                case EBossState.Mad:
                    MadState();
                    break;

                case EBossState.Dead:
                    DeadState();
                    break;
            }

            // Runs after the hook so the sprite takes the color the hook just chose.
            ExcuteState();
        }
    }

    protected virtual void IdleState()
    {
        madColor = Color.white;
    }

    public override void KnockBack(Vector3 forceFrom, float knockBackForce)
    {
        // 보스는 넉백 파워 감쇄
        knockBackForce *= 0.05f;

        // Combined with the 0.1 cut in IngameBoss, the force reaching IngameEnemy is 0.5% of the
        // original, e.g. 100 becomes 0.5.
        base.KnockBack(forceFrom, knockBackForce);
    }

    protected virtual void AlmostMadState()
    {
        madColor = stateColors[1];
        NewInGameUIManager.Instance.lastBossStatus.Set(madColor, ConstValue.bossAlmostMadStateMsg);
    }

    protected virtual void MadState()
    {
        madColor = stateColors[2];
        NewInGameUIManager.Instance.lastBossStatus.Set(madColor, ConstValue.bossMadStateMsg);
    }

    protected virtual void DeadState()
    {
        madColor = Color.white;
    }

    protected virtual void ExcuteState()
    {
        sr.color = madColor;
    }

    public override void Init(int stage_index)
    {
        // Set before the timer starts and before base.Init, so the Idle hook's values are in place
        // when the chase begins.
        BossState = EBossState.Idle;

        if (lifeTimeCheckCor != null)
            StopCoroutine(lifeTimeCheckCor);
        lifeTimeCheckCor = StartCoroutine(IeLifeTimeCheck());

        base.Init(stage_index);
    }
    public void SetAsLastBoss(bool isLastBoss)
    {
        this.isLastBoss = isLastBoss;
    }

    protected void StartColorWarning(float runDelay)
    {
        if (colorWarningCor != null)
            StopCoroutine(colorWarningCor);
        colorWarningCor = StartCoroutine(IeColorWarning(runDelay));
    }

    protected override void PoisonStateUpdate()
    {
        if (IsPoisoned)
        {
            sr.color = Color.green;
        }
        else 
        { 
            // The current state's color comes back when poison ends.
            ExcuteState();
        }
    }

    private IEnumerator IeColorWarning(float seconds)
    {
        yield return StartCoroutine(IeColorTo(Color.black, seconds * 0.1f));
        // Alternates black and the current state color four times; the fractions add up to the
        // whole runDelay, e.g. 2 s gives 0.2 s to black and 0.3 s back per cycle.
        yield return StartCoroutine(IeColorTo(madColor, seconds * 0.15f));
        yield return StartCoroutine(IeColorTo(Color.black, seconds * 0.1f));
        yield return StartCoroutine(IeColorTo(madColor, seconds * 0.15f));
        yield return StartCoroutine(IeColorTo(Color.black, seconds * 0.1f));
        yield return StartCoroutine(IeColorTo(madColor, seconds * 0.15f));
        yield return StartCoroutine(IeColorTo(Color.black, seconds * 0.1f));
        yield return StartCoroutine(IeColorTo(madColor, seconds * 0.15f));

        colorWarningCor = null;
    }

    private IEnumerator IeColorTo(Color colorTo, float duration)
    {
        float nowTime = 0;
        float maxTime = duration;

        while (nowTime < maxTime)
        {
            nowTime += Time.deltaTime;
            // Lerps from the current color rather than the start color, so most of the change
            // happens early; the final assignment makes it land exactly on colorTo.
            sr.color = Color.Lerp(sr.color, colorTo, nowTime / maxTime);
            yield return null;
        }

        sr.color = colorTo;
    }

    private IEnumerator IeLifeTimeCheck()
    {
        currentLifeTime = 0;
        while (gameObject.activeInHierarchy)
        {
            if (!isDeadAlready)
            {
                // With timeToBecomeMad 30: Idle before 30 s, AlmostMad from 30 s, Mad from 60 s;
                // the timer keeps counting while the boss is dead.
                if (currentLifeTime < timeToBecomeMad)
                {
                    BossState = EBossState.Idle;
                }
                else if (currentLifeTime < timeToBecomeMad * 2)
                {
                    BossState = EBossState.AlmostMad;
                }
                else
                {
                    BossState = EBossState.Mad;
                }
            }
            else
            {
                BossState = EBossState.Dead;
            }

            currentLifeTime += Time.deltaTime;
            yield return null;
        }

        lifeTimeCheckCor = null;
    }

    protected override void OnBeforeDestroy(bool IsDestroyByHit)
    {
        base.OnBeforeDestroy(IsDestroyByHit);
        if (IsDestroyByHit && isLastBoss)
        {
            // Raises the best area only when it is not already past the current planet, e.g. best
            // 2 on planet 2 becomes 3, while best 3 on planet 2 stays 3.
            if(TankManager.Instance.BestAreaIndex <= TankManager.Instance.CurrentPlanetIndex)
                TankManager.Instance.BestAreaIndex++;

            // The kill, game-end and next-stage events are posted in this order.
            EventManager.Instance.EventPost(ConstValue.EventLastBossKilled, this);
            EventManager.Instance.EventPost(ConstValue.EventInGameEnd, this);
            EventManager.Instance.EventPost(ConstValue.EventNextStage, this);
        }

        if (gameObject.activeInHierarchy)
        {
            ShowEffect(9, 0, transform);
        }
    }

    public override void Slow(float slowRate, float duration)
    {
        // 마왕성 보스는 슬로우 X
    }
}
