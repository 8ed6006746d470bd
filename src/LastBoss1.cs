/*
 * Final boss that chases the tank and, at each check interval, may launch a pattern attack: a
 * short aim phase, then repeated line waves or a spawn event. The state hooks from LastIngameBoss
 * are overridden to retune interval, odds, aim time and attack count as the boss grows madder, and
 * the pattern reads those fields when it starts.
 */
using UnityEngine;
using System.Collections;

public class LastBoss1 : LastIngameBoss
{
    [SerializeField] private float checkTimeForPatternAttack = 2f;
    [SerializeField] private int patternAttackRate = 5;
    
    [SerializeField] private AnimationHelper animationHelper;
    [SerializeField] private AnimationHelper[] patternAnimationHelper;

    private float seekingTime = 1f;
    private float attackTime = 2f;
    private float attackAmount = 5f;

    /// <summary>
    /// Each check succeeds with chance 1 in patternAttackRate: 1 in 3 here, 1 in 2 when almost mad,
    /// and every time when mad.
    /// </summary>
    protected override void IdleState()
    {
        patternAttackRate = 3;
        checkTimeForPatternAttack = 3f;
        seekingTime = 1f;
        attackTime = 2f;
        attackAmount = 5f;
        base.IdleState();
    }

    protected override void AlmostMadState()
    {
        patternAttackRate = 2;
        checkTimeForPatternAttack = 2f;
        seekingTime = 1f;
        attackTime = 2f;
        attackAmount = 6f;
        base.AlmostMadState();
    }

    protected override void MadState()
    {
        patternAttackRate = 1;
        checkTimeForPatternAttack = 2f;
        seekingTime = 0.5f;
        attackTime = 1f;
        attackAmount = 7f;
        base.MadState();
    }

    /// <summary>
    /// With rate 0, Random.Range(0, 0) returns 0, so every check starts a pattern, though checks
    /// come only every 10 s.
    /// </summary>
    protected override void DeadState()
    {
        patternAttackRate = 0;
        checkTimeForPatternAttack = 10f;
        seekingTime = 10f;
        attackTime = 10f;
        attackAmount = 1f;
        base.DeadState();
    }

    public override void Init(int stage_index)
    {
        base.Init(stage_index);

        // Pattern visuals start hidden on each reuse from the pool.
        for (int i = 0; i < patternAnimationHelper.Length; i++)
        {
            patternAnimationHelper[i].gameObject.SetActive(false);
        }
    }

    protected override IEnumerator IeMoveByTrs(Transform targetTrs)
    {
        animationHelper.PlayAnimationByIndex(0);
        var currentCheckTime = 0f;
        animationHelper.PlayAnimationByIndex(0);

        // The pattern coroutine is awaited, so this loop makes no MoveByPos calls until the
        // pattern ends.
        while (gameObject.activeInHierarchy)
        {
            MoveByPos(TankManager.Instance.transform.position);
            currentCheckTime += Time.deltaTime;
            if (currentCheckTime > checkTimeForPatternAttack)
            {
                if (Random.Range(0, patternAttackRate) == 0)
                {
                    yield return StartCoroutine(IePatternAttack());
                }
                currentCheckTime = 0f;
            }
            yield return null;
        }
    }

    private IEnumerator IePatternAttack()
    {
        float nowTime = 0;
        float maxTime = seekingTime;
        Vector3 refV = Vector3.zero;

        // Helper 2 is the aim indicator, shown during the seek phase and hidden once the attack
        // begins.
        patternAnimationHelper[2].gameObject.SetActive(true);
        patternAnimationHelper[2].PlayAnimationByIndex(0);
        while (nowTime < maxTime)
        {
            // SmoothDamp turns the facing toward the tank over about seekingTime seconds, with
            // refV carried across frames.
            transform.up = Vector3.SmoothDamp(transform.up, TankManager.Instance.transform.position - transform.position, ref refV, seekingTime);
            nowTime += Time.deltaTime;
            yield return null;
        }

        animationHelper.PlayAnimationByIndex(1);

        // With more than 10 enemies on the field either pattern can be chosen; otherwise it is
        // always the line wave.
        var randomPatternIndex = MonsterSpawnManager.Instance.ingameEnemies.Count>10? Random.Range(0, 2) : 0;

        patternAnimationHelper[randomPatternIndex].gameObject.SetActive(true);
        patternAnimationHelper[2].gameObject.SetActive(false);

        nowTime = 0;
        maxTime = attackTime;

        // E.g. attackTime 2 and attackAmount 5 give an interval of 0.4 s.
        var eachTime = maxTime / attackAmount;

        while (nowTime < maxTime)
        {
            transform.up = Vector3.SmoothDamp(transform.up, TankManager.Instance.transform.position - transform.position, ref refV, seekingTime);

            // After each attack the timer resets and the remaining time shrinks by one interval,
            // so the phase ends once what remains no longer exceeds an interval.
            if (nowTime > eachTime)
            {
                nowTime = 0f;
                maxTime -= eachTime;

                PatternAttackByIndex(randomPatternIndex);
            }

            nowTime += Time.deltaTime;
            yield return null;
        }

        patternAnimationHelper[randomPatternIndex].gameObject.SetActive(false);

        animationHelper.PlayAnimationByIndex(0);
    }

    private void PatternAttackByIndex(int index)
    {
        if (index == 0)
        {
            MonsterSpawnManager.Instance.MakeLineWave(Random.Range(0,4), Random.Range(3, 8), Random.Range(5, 10));
            return;
        }
        EventManager.Instance.EventPost(ConstValue.EventBossPatternSpawn, this);
    }
}
