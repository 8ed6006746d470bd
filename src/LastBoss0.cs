/*
 * A boss that walks toward the tank and, at random checks, winds up, aims and charges. Distance
 * covered while walking or charging is totalled, and each full unit spawns an enemy attack at
 * cuzMakePosTrs. The state overrides retune the shared charge fields (chance, speed, timing, turn
 * smoothing) before calling the base, and IeMoveByTrs reads them on every check, so a state change
 * affects the next charge. IeMoveToForward runs nested inside IeMoveByTrs, so normal walking
 * pauses until a charge ends.
 */
using System.Collections;
using UnityEngine;

public class LastBoss0 : LastIngameBoss
{
  [SerializeField] AnimationHelper animationHelper;
  [SerializeField] AnimationHelper pukerAnimationHelper;
  [SerializeField] AnimationHelper patternAnimationHelper;
  [SerializeField] Transform cuzMakePosTrs;

  float madRunDelay = 2f;
  float madRunTime = 1f;
  float madSpeedRate = 1f;
  /// <summary>
  /// Serves as the SmoothDamp smoothing time while aiming, where smaller turns faster. During an
  /// off-screen charge it is a Lerp rate multiplier instead, where larger turns faster.
  /// </summary>
  float rotaionSpeed = 5f;
  float delayBtwnMadRuneAndSeek = 1.5f;
  int madRunRate = 10;
  float checkTimeToMad = 2f;

  float cuzDistance = 1f;
  float walkedDistance;
  /// <summary>
  /// Each assignment spawns at most one attack. With walkedDistance 0.7 and 0.5 added it becomes
  /// 1.2, drops to 0.2, and makeCuz runs once. Adding 2.5 instead gives 2.2 after one spawn, and
  /// the remainder triggers again on later sets.
  /// </summary>
  float WalkDistance
  {
    get { return walkedDistance; }
    set { 
      walkedDistance = value; 
      
      if(walkedDistance > cuzDistance)
      {
        walkedDistance -= cuzDistance;
        makeCuz();
      }
    }
  }

  public override void Init(int stage_index)
  {
    base.Init(stage_index);
    patternAnimationHelper.gameObject.SetActive(false);
  }

  void makeCuz()
  {
    pukerAnimationHelper.PlayAnimationIndexThenPlayNextIndex(1, 0);
    IngameEnemyAttack attack = NewObjectPoolManager.Instance.GetEnemyAttackByIndex(0);
    attack.transform.position = cuzMakePosTrs.position;
    attack.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
  }

  protected override void IdleState()
  {
    madRunRate = 5;
    madSpeedRate = 1f;
    checkTimeToMad = 2f;
    madRunDelay = 2.5f;
    rotaionSpeed = 2f;
    madRunTime = 1.5f;
    delayBtwnMadRuneAndSeek = 1.5f;
    base.IdleState();
  }

  protected override void AlmostMadState()
  {
    madRunRate = 3;
    madSpeedRate = 1.2f;
    checkTimeToMad = 1f;
    madRunDelay = 1.8f;
    rotaionSpeed = 1.5f;
    madRunTime = 1.5f;
    delayBtwnMadRuneAndSeek = 1f;
    base.AlmostMadState();
  }

  protected override void MadState()
  {
    madRunRate = 1;
    madSpeedRate = 1.8f;
    checkTimeToMad = 0.5f;
    madRunDelay = 1f;
    rotaionSpeed = 0.8f;
    madRunTime = 1.5f;
    delayBtwnMadRuneAndSeek = 0.5f;
    base.MadState();
  }

  protected override void DeadState()
  {
    madRunRate = 0;
    madSpeedRate = 0f;
    base.DeadState();
  }

  /// <summary>
  /// Runs in three phases: aim at the target for madRunDelay while the attack area shows, hold for
  /// delayBtwnMadRuneAndSeek, then charge for runningTime.
  /// </summary>
  IEnumerator IeMoveToForward(Transform targetTrs,float runningTime)
  {
    patternAnimationHelper.gameObject.SetActive(false);
    animationHelper.PlayAnimationByIndex(2, null);
    StartColorWarning(madRunDelay);
    float nowTime = 0f;
    float maxTime = madRunDelay;


    patternAnimationHelper.gameObject.SetActive(true);
    patternAnimationHelper.PlayAnimationByIndex(0, null);
    AttackAreaGuide attackArea = ShowAttackArea();
    Vector3 refV = Vector3.zero;
    while (nowTime < maxTime)
    {
      Vector3 lookDir = targetTrs.position - transform.position;
      transform.up = Vector3.SmoothDamp(transform.up, lookDir, ref refV, rotaionSpeed);

      nowTime += Time.deltaTime;

      yield return null;
    }

    // Once detached, the area no longer follows the boss's rotation and stays where the aim ended.
    attackArea.SetParent(null);

    nowTime = 0f;
    maxTime = delayBtwnMadRuneAndSeek;
    while(nowTime < maxTime)
    {
      nowTime += Time.deltaTime;
      yield return null;
    }


    patternAnimationHelper.gameObject.SetActive(false);
    animationHelper.PlayAnimationByIndex(1, null);
    nowTime = 0f;
    maxTime = runningTime;
    
    
    while (nowTime < maxTime && gameObject.activeInHierarchy)
    {
      nowTime += Time.deltaTime;

      // On screen the boss charges straight ahead at six times move_speed scaled by madSpeedRate.
      // Off screen it steers back toward the target at half move_speed.
      if (TankManager.Instance.CheckVisiable(transform.position))
      {
        transform.Translate(transform.up * madSpeedRate * move_speed * 6f * Time.deltaTime, Space.World);
        WalkDistance += move_speed * madSpeedRate * 6f * Time.deltaTime;
      }
      else
      {
        Vector3 lookDir = targetTrs.position - transform.position;
        transform.up = Vector3.Lerp(transform.up, lookDir, Time.deltaTime * rotaionSpeed * 5);
        transform.Translate(transform.up * move_speed * 0.5f * Time.deltaTime, Space.World);
        WalkDistance += move_speed * 0.5f * Time.deltaTime;
      }

      yield return null;
    }
    
  }

  AttackAreaGuide ShowAttackArea()
  {
    // The guide's extent is the charge velocity times madRunTime. Its lifetime covers aim plus
    // hold, matching the first two phases of IeMoveToForward.
    AttackAreaGuide attackArea = NewObjectPoolManager.Instance.attackArea.SetParent(transform).SetScale(new Vector3(transform.localScale.x, 1f, 1f)).Init(transform.position, transform.up * madSpeedRate * move_speed * madRunTime, madRunDelay + delayBtwnMadRuneAndSeek);
    AttackAreaGuides.Add(attackArea);

    return attackArea;
  }

  protected override IEnumerator IeMoveByTrs(Transform targetTrs)
  {
    animationHelper.PlayAnimationByIndex(0, null);
    float currentCheckTime = 0f;

    while (gameObject.activeInHierarchy)
    {
      MoveByPos(TankManager.Instance.transform.position);
      currentCheckTime += Time.deltaTime;
      if (currentCheckTime > checkTimeToMad)
      {
        // Integer Random.Range excludes the max. So madRunRate 5 rolls 0 to 4, a 1-in-5 charge
        // chance at each check, while Mad state's 1 charges on every check.
        if (Random.Range(0, madRunRate) == 0)
        {
          yield return StartCoroutine(IeMoveToForward(TankManager.Instance.transform, madRunTime));
        }
        currentCheckTime = 0f;
      }
      yield return null;
    }
  }

  protected override void MoveByPos(Vector3 moveTo)
  {
    base.MoveByPos(moveTo);
    // Counting normal walking too means attacks also spawn while the boss simply follows the tank.
    WalkDistance += move_speed * Time.deltaTime;
  }
}
