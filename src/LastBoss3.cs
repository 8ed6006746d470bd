/*
 * A boss that follows the tank, heals while close to it, and cycles a liquid color that also tints
 * its laser and spit attacks. IeMoveByTrs drives the fight: it walks through MoveByPos, and every
 * checkTimeForPatternAttack seconds it may run IePatternAttack. That attack stops the color cycle
 * so the current color stays fixed while it fires, and IeMoveByTrs restarts the cycle afterwards.
 * The state overrides retune the chance and timing fields those loops read.
 * CurrentLiquidColorIndex is the shared color state that the laser and spit code use.
 */
using System.Collections;
using UnityEngine;

public class LastBoss3 : LastIngameBoss
{
    #region Inspector
    [SerializeField] float checkTimeForPatternAttack = 2f;
    [SerializeField] int patternAttackRate = 5;

    [SerializeField] Color[] liquidColors;
    /// <summary>
    /// Out-of-range values snap to an end rather than wrapping by modulo. With three colors, 3 or 5
    /// becomes 0, and -1 or -4 becomes 2.
    /// </summary>
    int currentLiquidColorIndex; public int CurrentLiquidColorIndex
    {
        get { return currentLiquidColorIndex; }
        set {
            if(value >= liquidColors.Length)
            {
                value = 0;
            }
            else if(value < 0)
            {
                value = liquidColors.Length - 1;
            }
            currentLiquidColorIndex = value; 
        }
    }

    [SerializeField] AnimationHelper[] animationHelpers;    //0 : body / 1 : liquid / 2 : pattern warning / 3 : approch warning / 4 : layser / 5 : layser 2
    #endregion

    #region local value
    float seekingTime = 1f;

    float attackTime = 2f;   
    [SerializeField] float shootRotateSpeed = 100f;

    IngameEnemy dog;
    /// <summary>
    /// Replaced in Init with 5% of Max_Hp. MoveByPos applies it per second while healing.
    /// </summary>
    double healAmount = 10000f;
    Coroutine colorChangeCor;
    Coroutine animColorToCor;
    /// <summary>
    /// A SmoothDamp velocity shared by every SetDir call, so each turn continues from the previous
    /// frame's angular speed.
    /// </summary>
    Vector3 refV = Vector3.zero;
    [SerializeField] float rotateTime = 1f;

    [SerializeField] IngameEnemyAttack layser;
    [SerializeField] Transform orderTrs;
    [SerializeField] Transform shootTrs;
    #endregion

    #region override value
    protected override void IdleState()
    {
      patternAttackRate = 3;
      checkTimeForPatternAttack = 2f;
      seekingTime = 1f;
      attackTime = 4f;
      rotateTime = 1f;
      GetPatternAnimByIndex(1).color = Color.white;
      base.IdleState();
    }

    protected override void AlmostMadState()
    {
      patternAttackRate = 2;
      checkTimeForPatternAttack = 2f;
      seekingTime = 1f;
      attackTime = 4f;
      rotateTime = 0.8f;
      base.AlmostMadState();
    }

    protected override void MadState()
    {
      patternAttackRate = 1;
      checkTimeForPatternAttack = 2f;
      seekingTime = 0.5f;
      attackTime = 4f;
      rotateTime = 0.5f;
      base.MadState();
    }

    protected override void DeadState()
    {
      patternAttackRate = 0;
      checkTimeForPatternAttack = 10f;
      seekingTime = 10f;
      attackTime = 1f;
      rotateTime = 5f;
      base.DeadState();
    }

    public override void Init(int stage_index)
    {
      base.Init(stage_index);
      healAmount = Max_Hp * 0.05;
    }
    #endregion

    protected override IEnumerator IeMoveByTrs(Transform targetTrs)
    {
      float currentCheckTime = 0f;
      PlayPatterAnimByIndexWithAnimIndex(0, 0);
      StartRoutineChangeLiquidColor();
      

      while (gameObject.activeInHierarchy)
      {
        MoveByPos(TankManager.Instance.transform.position);
        currentCheckTime += Time.deltaTime;
        if (currentCheckTime > checkTimeForPatternAttack)
        {
          if (Random.Range(0, patternAttackRate) == 0)
          {
            yield return StartCoroutine(IePatternAttack());
            // The restart is needed because IePatternAttack stops the color cycle.
            StartRoutineChangeLiquidColor();
          }
          currentCheckTime = 0f;
        }

        yield return null;
      }
    }

    protected override void MoveByPos(Vector3 moveTo)
    {
      if (!TankManager.Instance.isOnGame)
      {
        DestroySelf();
      }
      Vector3 lookDir = moveTo - transform.position;
      
      SetDir(lookDir);
      
      // Within 1.5 units the boss stops moving, shows warning animation 3, and heals healAmount
      // per second. For example, Max_Hp 200000 heals 10000 HP per second.
      if (Vector2.Distance(transform.position, moveTo) > 1.5f)
      {
        SetActivePatternAnimByIndex(3, false);
        transform.Translate(transform.up * madSpeed * move_speed * Time.deltaTime, Space.World);
      }
      else
      {
        SetActivePatternAnimByIndex(3, true);
        Heal(healAmount * Time.deltaTime);
      }
    }

    #region animation handle
    void SetActivePatternAnimByIndex(int index, bool isActive)
    {
      animationHelpers[index].gameObject.SetActive(isActive);
    }

    AnimationHelper GetPatternAnimByIndex(int index)
    {
      return animationHelpers[index];
    }

    void PlayPatterAnimByIndexWithAnimIndex(int index, int animIndex)
    {
      GetPatternAnimByIndex(index).PlayAnimationByIndex(animIndex);

      // Playing index 0 also plays the same animation on index 1, keeping body and liquid in step.
      if(index == 0)
      {
        PlayPatterAnimByIndexWithAnimIndex(1, animIndex);
      }
    }

    void PlayPatternAnimAndSetNextByIndexWithAnimIndex(int index, int animIndex, int nextIndex)
    {
      GetPatternAnimByIndex(index).PlayAnimationIndexThenPlayNextIndex(animIndex, nextIndex);
    }
    #endregion

    #region color change anim
    void StartRoutineChangeLiquidColor()
    {
      // Stopping first keeps at most one color cycle running.
      StopRoutineChangeLiquidColor();

      colorChangeCor = StartCoroutine(IeLiquidColorChange());
    }

    void StopRoutineChangeLiquidColor()
    {
      if(colorChangeCor != null)
      {
        StopCoroutine(colorChangeCor);
      }
    }

    /// <summary>
    /// After each second of waiting, the liquid fades to nextIndex. With three colors it sets 0,
    /// then 1, then 2, then nextIndex 3 wraps to 0 in the property setter.
    /// </summary>
    IEnumerator IeLiquidColorChange()
    {
      float nowTime = 0f;
      float changeDelay = 1f;

      int nextIndex = 0;

      while (gameObject.activeInHierarchy)
      {
        if (nowTime > changeDelay)
        {
          SetAnimColor(1, nextIndex);
          nextIndex = CurrentLiquidColorIndex + 1;
          nowTime = 0f;
        }
        nowTime += Time.deltaTime;
        yield return null;
      }
      colorChangeCor = null;
    }

    void SetAnimColorByIndex(int index, Color color)
    {
      // For the liquid (index 1), the passed color is ignored and a 0.95 s fade to
      // liquidColors[CurrentLiquidColorIndex] starts instead.
      if(index == 1)
      {
        SetAnimColor(index, CurrentLiquidColorIndex, 0.95f);
        return ;
      }
      GetPatternAnimByIndex(index).color = color;

      // Index 4 also tints index 5, so both laser animations share one color.
      if (index == 4) SetAnimColorByIndex(5, color);
    }

    void SetAnimColor(int index, int colorIndex)
    {
      // Set through the property first, so the index wraps before it is used to read liquidColors.
      CurrentLiquidColorIndex = colorIndex;
      SetAnimColorByIndex(index, liquidColors[CurrentLiquidColorIndex]);
    }

    void SetAnimColor(int index, int colorIndex, float duration)
    {
      // Stops the previous fade so only one fade writes to a color at a time.
      if(animColorToCor != null)
      {
        StopCoroutine(animColorToCor);
      }
      animColorToCor = StartCoroutine(IeAnimColorTo(index, colorIndex, duration));
    }

    IEnumerator IeAnimColorTo(int index, int colorIndex, float duration)
    {
      Color startColor = GetPatternAnimByIndex(index).color;
      Color endColor = liquidColors[colorIndex];
      Color currentColor = startColor;

      float nowTime = 0f;
      while(nowTime <= duration)
      {
        // Each frame lerps from the previous frame's color, and t reaches 1 at 90% of duration, so
        // the end color is reached early. The assignment after the loop pins it exactly.
        currentColor = Color.Lerp(currentColor, endColor, nowTime/(duration * 0.9f));
        GetPatternAnimByIndex(index).color = currentColor;
        nowTime += Time.deltaTime;
        yield return null;
      }

      GetPatternAnimByIndex(index).color = endColor;
      animColorToCor = null;
    }
    #endregion

    #region Pattern Attack handle
    /// <summary>
    /// Turns toward the tank for seekingTime while showing warning 2. It then stops the color
    /// cycle, picks pattern 0 (sweeping laser) or 1 (aimed spit), spins for half a second, and
    /// attacks repeatedly for about attackTime.
    /// </summary>
    IEnumerator IePatternAttack()
    {
      float nowTime = 0f;
      float maxTime = seekingTime;
      
      SetActivePatternAnimByIndex(2, true);
      PlayPatterAnimByIndexWithAnimIndex(2, 0);

      while (nowTime < maxTime)
      {
        SetDir(TankManager.Instance.transform.position - transform.position);
        nowTime += Time.deltaTime;
        yield return null;
      }

      StopRoutineChangeLiquidColor();

      // Integer Random.Range excludes the max, so this yields only 0 or 1.
      int randomPatternIndex = Random.Range(0, 2);
     
      SetActivePatternAnimByIndex(2, false);

      nowTime = 0f;
      maxTime = 0.5f;

      while (nowTime < maxTime)
      { 
        // 90 degrees per second for 0.5 s turns the boss about 45 degrees.
        transform.Rotate(Vector3.forward * 90 * Time.deltaTime);
        nowTime += Time.deltaTime;
        yield return null;
      }
      nowTime = 0f;

      maxTime = attackTime;

      int eachTimeCount = 10;
      float eachTime = maxTime / eachTimeCount;


      // Each attack resets nowTime and cuts maxTime by eachTime. With attackTime 4, eachTime is
      // 0.4 and maxTime drops 4, 3.6, 3.2 and so on. The loop ends once maxTime sinks to about
      // eachTime, after roughly nine attacks.
      while (nowTime < maxTime)
      {
        if (randomPatternIndex == 0)
        {
          // Pattern 0 keeps rotating at shootRotateSpeed degrees per second so the laser sweeps.
          // Pattern 1 keeps aiming at the tank.
          transform.Rotate(Vector3.back * Time.deltaTime * shootRotateSpeed);
        }
        else
        {
          SetDir(TankManager.Instance.transform.position - transform.position);
        }
        if (nowTime > eachTime)
        {
          nowTime = 0f;

          maxTime -= eachTime;
          PatternAttackByIndex(randomPatternIndex);
        }
        nowTime += Time.deltaTime;
        


        yield return null;
      }

      if (randomPatternIndex == 0)
      {
        SetActivePatternAnimByIndex(4, false);
      }
      
      // Returns body and liquid to the base animation.
      PlayPatterAnimByIndexWithAnimIndex(0, 0);
    }

    void PatternAttackByIndex(int index)
    {
      if(index == 0)
      {
        PlayPatterAnimByIndexWithAnimIndex(0, 2);
        SetActivePatternAnimByIndex(4, true);
        // Each attack re-inits the laser and tints it with the liquid color held since the cycle
        // stopped.
        layser.Init(MonsterSpawnManager.Instance.CurrentStageIndex);

        SetAnimColor(4, CurrentLiquidColorIndex);
      }
      else
      {
        SpitAttack();
        PlayPatterAnimByIndexWithAnimIndex(0, 1);
      }
    }

    protected override void SetDir(Vector3 dir)
    {
      // rotateTime is the smoothing time, so the lower values set in later states turn the boss
      // faster.
      transform.up = Vector3.SmoothDamp(transform.up, dir, ref refV, rotateTime);
    }

    BossSpit SpitAttack()
    {
      // Pool slot 4 must hold a BossSpit. Otherwise the as-cast gives null and the next line
      // throws.
      BossSpit spit = NewObjectPoolManager.Instance.GetEnemyAttackByIndex(4) as BossSpit;
      spit.transform.position = transform.position;
      spit.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
      spit.SetColorIndex(CurrentLiquidColorIndex, liquidColors[CurrentLiquidColorIndex]);
      return spit;
    }
    #endregion
}
