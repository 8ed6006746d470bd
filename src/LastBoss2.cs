/*
 * Final boss that chases the tank and brings a dog enemy with it, with two pattern attacks: a
 * wind-up then counter-spin that fires a burst of bullets from shootTrs, or calling another dog
 * from off screen while facing the tank. The state hooks retune check interval, odds, aim and
 * rotation times and bullet count. SetDir is overridden so turns made through it use SmoothDamp
 * with the current rotateTime.
 */
using UnityEngine;
using System.Collections;

public class LastBoss2 : LastIngameBoss
{
    [SerializeField] private float checkTimeForPatternAttack = 2f;
    [SerializeField] private int patternAttackRate = 5;
    
    [SerializeField] private AnimationHelper animationHelper;
    [SerializeField] private AnimationHelper patternAnimationHelper;
    [SerializeField] private Transform orderTrs;
    [SerializeField] private Transform shootTrs;

    private IngameEnemy dog;
    /// <summary>
    /// Velocity state for SmoothDamp in SetDir, kept between frames so turning stays smooth.
    /// </summary>
    private Vector3 refV = Vector3.zero;

    private int shootCount = 5;

    private float seekingTime = 1f;
    private float attackTime = 2f;

    [SerializeField] private float shootRotateSpeed = 100;
    [SerializeField] private float rotateTime = 1;

    protected override void IdleState()
    {
        patternAttackRate = 3;
        checkTimeForPatternAttack = 3f;
        seekingTime = 1f;
        attackTime = 2f;
        rotateTime = 1f;
        shootCount = 5;
        base.IdleState();
    }

    protected override void AlmostMadState()
    {
        patternAttackRate = 2;
        checkTimeForPatternAttack = 3f;
        seekingTime = 1f;
        attackTime = 1.5f;
        rotateTime = 0.8f;
        shootCount = 10;
        
        base.AlmostMadState();
    }

    protected override void MadState()
    {
        patternAttackRate = 1;
        checkTimeForPatternAttack = 2f;
        seekingTime = 0.5f;
        attackTime = 1f;
        rotateTime = 0.5f;
        shootCount = 15;
        base.MadState();
    }

    protected override void DeadState()
    {
        // With rate 0, Random.Range(0, 0) returns 0, so every 5 s check starts a pattern.
        patternAttackRate = 0;
        checkTimeForPatternAttack = 5f;
        seekingTime = 10f;
        attackTime = 5f;
        rotateTime = 5f;
        base.DeadState();
    }

    public override void Init(int stage_index)
    {
        base.Init(stage_index);

        // The first dog appears at orderTrs on each Init; later dogs come from off screen.
        MakeDog();
    }

    protected override IEnumerator IeMoveByTrs(Transform targetTrs)
    {
        animationHelper.PlayAnimationByIndex(0);
        var currentCheckTime = 0f;
        animationHelper.PlayAnimationByIndex(0);

        // Awaiting the pattern coroutine holds this loop, so no MoveByPos calls happen during a
        // pattern.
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
        patternAnimationHelper.gameObject.SetActive(true);
        patternAnimationHelper.PlayAnimationByIndex(0);
        while (nowTime < maxTime)
        {
            SetDir(TankManager.Instance.transform.position - transform.position);
            nowTime += Time.deltaTime;
            yield return null;
        }

        // Picks 0 (spin and shoot) or 1 (call a dog) with equal odds.
        var randomPatternIndex = Random.Range(0, 2);
        
        patternAnimationHelper.gameObject.SetActive(false);
        
        if (randomPatternIndex == 0)
        {
            nowTime = 0f;
            maxTime = 0.5f;

            while (nowTime < maxTime)
            {
                // Wind-up: 45 degrees per second for 0.5 s turns the boss about 22.5 degrees
                // before the counter-spin.
                transform.Rotate(Vector3.forward* 45 * Time.deltaTime);
                nowTime += Time.deltaTime;
                yield return null;
            }

            nowTime = 0;
            maxTime = attackTime;

            // E.g. attackTime 2 and shootCount 5 give 0.4 s between shots; when mad, 1 s over 15
            // shots gives about 0.067 s.
            var eachTime = maxTime / shootCount;

            while (nowTime < maxTime)
            {
                // Spins opposite to the wind-up at shootRotateSpeed degrees per second while
                // firing.
                transform.Rotate(Vector3.back* Time.deltaTime * shootRotateSpeed);
           
                if (nowTime > eachTime)
                {
                    nowTime = 0f;
                    // Each shot resets the timer and shortens the remaining time by one interval,
                    // so the burst ends once the remainder no longer exceeds an interval.
                    maxTime -= eachTime;
                    animationHelper.PlayAnimationByIndex(1);
                    PatternAttackByIndex(randomPatternIndex);
                }
           
                nowTime += Time.deltaTime;
                yield return null;
            }
        }
        else
        {
            nowTime = 0f;
            maxTime = attackTime;
            animationHelper.PlayAnimationByIndex(2);
            
            // The dog is called once at the start; the rest of attackTime is spent turning toward
            // the tank.
            PatternAttackByIndex(randomPatternIndex);
            
            while (nowTime < maxTime)
            {
              
                SetDir(TankManager.Instance.transform.position - transform.position);
                
                nowTime += Time.deltaTime;
                yield return null;
            }
        }
        animationHelper.PlayAnimationByIndex(0);
    }

    private void PatternAttackByIndex(int index)
    {
        if (index == 0)
        {
            ShootTo();
            return;
        }
        
        MakeDog(true);
    }

    private void MakeDog(bool isNeedFromOutOfScreen = false)
    {
        AudioManager.Instance.PlaySfxByIndex(29);
        // Only the latest dog is kept in the field; each call overwrites it.
        dog = NewObjectPoolManager.Instance.GetEnemyByIndex(5);
        dog.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
        
        if (isNeedFromOutOfScreen)
        {
            dog.transform.position = MonsterSpawnManager.Instance.GetZombiPosByIndex(5);
        }
        else
        {
            dog.transform.position = orderTrs.position;
        }
    }

    /// <summary>
    /// Returns the bullet, fired from shootTrs along its current up direction.
    /// </summary>
    private ZombieBullet ShootTo()
    {
        AudioManager.Instance.PlaySfxByIndex(28);
        var bullet = NewObjectPoolManager.Instance.GetEnemyAttackByIndex(2) as ZombieBullet;
        bullet.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
        bullet.SetPos(shootTrs.position);
        bullet.SetShootDir(shootTrs.up);

        return bullet;
    }

    protected override void SetDir(Vector3 dir)
    {
        transform.up = Vector3.SmoothDamp(transform.up, dir, ref refV,rotateTime);
    }
}
