/*
 * Moves the dog along its own heading toward the nearest target from MonsterSpawnManager, turning
 * it smoothly each frame through SetDir. Every madRunDelay seconds of chasing, the chase coroutine
 * yields to a charge coroutine. The charge aims for madRunDelay seconds while showing a pattern
 * animation and an attack-area guide, then dashes along a fixed direction for madRunTime seconds.
 * Chasing resumes only after the charge finishes. refV is shared by every SetDir call so the
 * rotation smoothing carries over between frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameDogEnemy : IngameEnemy
{
    /// <summary>
    /// SmoothDamp velocity for the facing vector, kept between calls so turning eases instead of
    /// restarting each frame.
    /// </summary>
    Vector3 refV = Vector3.zero;
    [SerializeField] float rotateTime = 1.5f;
    [SerializeField] float madRunDelay = 4;
    [SerializeField] float madSpeedRate = 1.5f;
    [SerializeField] float madRunTime = 1;

    [SerializeField] AnimationHelper animationHelper;
    [SerializeField] AnimationHelper patternAnimationHelper;
    /// <summary>
    /// Hides the pattern helper first so a pooled dog reused mid-charge does not start with it
    /// visible.
    /// </summary>
    public override void Init(int stage_index)
    {
        patternAnimationHelper.gameObject.SetActive(false);
        IsAlreadyStartDestroy = false;
        move_speed = firstMoveSpeed;
        Stage stage = MonsterSpawnManager.Instance.GetStageDataByIndex(stage_index);
        // Doubles stage HP and truncates, e.g. base_hp 10.6 gives 21.
        Max_Hp = (int)(stage.base_hp * 2);
        Power = stage.base_power;
        rewardCoin = stage.base_rewardCoin;
        MoveByTrs(MonsterSpawnManager.Instance.GetNearTargetTrs(transform));
    }
    protected override void MoveByPos(Vector3 moveTo)
    {
        if (!TankManager.Instance.isOnGame)
        {
            DestroySelf();
        }
        // Distance is measured in 2D, so z is ignored, and the 0.01 threshold stops jitter once
        // the dog is on the point.
        if (Vector2.Distance(transform.position, moveTo) > 0.01f)
        {
            Vector3 dir = moveTo - transform.position;
            SetDir(dir);
            // Moves along the current facing rather than straight at the target, so the dog curves
            // while SetDir is still turning it.
            transform.Translate(transform.up * move_speed * Time.deltaTime, Space.World);
        }
    }
    protected override void SetDir(Vector3 dir)
    {
        // Setting transform.up only uses the direction, so dir does not need normalising;
        // rotateTime is roughly how long the heading takes to settle.
        transform.up = Vector3.SmoothDamp(transform.up, dir, ref refV, rotateTime);
    }

    protected override IEnumerator IeMoveByTrs(Transform targetTrs)
    {
        animationHelper.PlayAnimationByIndex(0);
        float currentCheckTime = 0;
        while (gameObject.activeInHierarchy)
        {   
            MoveByPos(MonsterSpawnManager.Instance.GetNearTargetTrs(transform).position);     
            currentCheckTime += Time.deltaTime;
            // Once madRunDelay seconds of chasing have passed, the charge runs to completion
            // before chasing continues and the timer restarts.
            if(currentCheckTime > madRunDelay)
            {
                yield return StartCoroutine(IeMoveToForward(MonsterSpawnManager.Instance.GetNearTargetTrs(transform), madRunTime));
                animationHelper.PlayAnimationByIndex(0);
                currentCheckTime = 0;
            }
            yield return null;
        }
    }
    IEnumerator IeMoveToForward(Transform targetTrs, float runningTime)
    {
        animationHelper.PlayAnimationByIndex(0);
        float nowTime = 0;
        // The aiming phase lasts madRunDelay seconds, and the dog only turns during it.
        float maxTime = madRunDelay;
        patternAnimationHelper.gameObject.SetActive(true);
        patternAnimationHelper.PlayAnimationByIndex(0);
        // The guide's vector equals the distance the dash covers at full rate, e.g. move_speed 2,
        // madSpeedRate 1.5 and madRunTime 1 give 3 units along the facing.
        AttackAreaGuide attackArea = NewObjectPoolManager.Instance.attackArea.SetParent(transform).
            SetScale(new Vector3(transform.localScale.x, 1, 1)).
            Init(transform.position, transform.up * madSpeedRate * move_speed * madRunTime, madRunDelay + 2);
        AttackAreaGuides.Add(attackArea);
        while (nowTime < maxTime)
        {
            Vector3 dir = targetTrs.position - transform.position;
            SetDir(dir);
            nowTime += Time.deltaTime;
            yield return null;
        }
        // Detached before the dash so the guide stays where it was aimed instead of travelling
        // with the dog.
        attackArea.SetParent(null);
       
        patternAnimationHelper.gameObject.SetActive(false);
        animationHelper.PlayAnimationByIndex(1);
        nowTime = 0;
        maxTime = runningTime;
        // The dash direction is fixed here; the facing keeps tracking the target, but movement
        // does not follow it.
        Vector3 targetDir = (targetTrs.position - transform.position).normalized;
        while (nowTime < maxTime && gameObject.activeInHierarchy)
        {
            nowTime += Time.deltaTime;
            // When CheckVisiable is false for the dog's position, it moves at half its normal
            // speed along its facing instead of dashing.
            if (TankManager.Instance.CheckVisiable(transform.position))
            {
                Vector3 dir = targetTrs.position - transform.position;
                SetDir(dir);
                transform.Translate(targetDir * madSpeedRate * move_speed * Time.deltaTime, Space.World);
            }
            else
            {
                Vector3 dir = targetTrs.position - transform.position;
                SetDir(dir);
                transform.Translate(transform.up * move_speed * 0.5f * Time.deltaTime, Space.World);
            }
            yield return null;
        }
    }
    protected override void DestroySelf()
    {
        // Effect and sound are played only for an active dog, so cleaning up an inactive one stays
        // silent.
        if (gameObject.activeInHierarchy)
        {
            ShowEffect(9, 0, transform, 0.5f, true);
            AudioManager.Instance.PlaySfxByIndex(30);
        }
        base.DestroySelf();
    }
}
