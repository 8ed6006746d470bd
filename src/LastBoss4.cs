/*
 * A boss attached to the spawn manager's ParaoMaker. It plays an intro, then randomly switches
 * between animator-driven attacks, spawning paraos, and fans of bolts around the tank. Init
 * parents it to the maker and passes StartAttack as the intro sequence's callback; StartAttack
 * activates objsToTurnOnAfterIntro and starts IeStateMachine. Current_Hp drives the rest of the
 * fight: falling below 60% and 30% health disables those objects one at a time and spawns paraos,
 * and reaching zero posts the boss-destroyed event once. Whether objsToTurnOnAfterIntro[1] is
 * still active also decides which attacks IePatternAttack can choose.
 */
using System.Collections;
using UnityEngine;

public class LastBoss4 : LastIngameBoss
{
    [SerializeField] float checkTimeForPatternAttack = 2f;
    [SerializeField] int patternAttackRate = 5;

    [SerializeField] AnimationHelper[] animationHelpers;
    [SerializeField] IngameOsirisHeadAttack headAttack;
    [SerializeField] Animator anim;

    public override double Current_Hp
    {
        get
        { return base.Current_Hp; }
        set
        {
            current_hp = value;
            if (current_hp > Max_Hp)
            {
                current_hp = Max_Hp;
            }
            if (current_hp > 0f)
            {
                isDeadAlready = false;
            }
            if (uiManager != null)
            {
                uiManager.EnemyView.UpdateUI(current_hp, Max_Hp, uiManager.bossColor);
            }

            double hpRate = current_hp / Max_Hp;
            // The else-if handles one threshold per assignment. A hit from 70% to 20% drops only
            // object 0, and object 1 drops on the next HP change while still under 30%.
            if (hpRate < 0.6f && objsToTurnOnAfterIntro[0].activeInHierarchy)
            {
                ShowEffect(9, 0, objsToTurnOnAfterIntro[0].transform, 1f, true);

                objsToTurnOnAfterIntro[0].SetActive(false);

                MakeParao(3);
            }
            else if (hpRate < 0.3f && objsToTurnOnAfterIntro[1].activeInHierarchy)
            {
                ShowEffect(9, 0, objsToTurnOnAfterIntro[1].transform, 1f, true);

                objsToTurnOnAfterIntro[1].SetActive(false);

                MakeParao(3);
            }

            if (current_hp <= 0f)
            {
                // isDeadAlready keeps the boss death from being posted twice when more damage lands
                // after death. Healing above 0 clears it.
                if (!isDeadAlready)
                {
                    isDeadAlready = true;

                    EventManager.Instance.EventPost(ConstValue.EventBossDestory, this);

                    DestroySelf(true);
                }
            }
        }
    }

    ParaoMaker paraoMaker;

    /// <summary>
    /// The number of bolts per fan, raised with each state (6, 8, 12).
    /// </summary>
    int cuzShootCount = 4;

    const string attackKey = "AttackIndex";


    public override void Init(int stage_index)
    {
        // Requires the active spawn manager to be an OsirisSpawnManager. Otherwise the as-cast is
        // null and the next line throws.
        paraoMaker = (MonsterSpawnManager.Instance as OsirisSpawnManager).paraoMaker;
        headAttackState = 0;
        paraoMaker.SetActiveStoneImg(false);
        transform.SetParent(paraoMaker.transform);
        transform.localPosition = Vector3.zero;

        PlayPatternAnimAndSetNextByIndexWithAnimIndex(0, 0, 1);
        base.Init(stage_index);


        // StartAttack is passed as the callback of the intro sequence 0 then 1.
        animationHelpers[0].PlayAnimationIndexThenPlayNextIndex(0, 1, () => {
            StartAttack();
        });
    }

    void StartAttack()
    {
        CameraController.Instance.ShakeEffect(2f);
        for (int i = 0; i < objsToTurnOnAfterIntro.Length; i++)
        {
            objsToTurnOnAfterIntro[i].gameObject.SetActive(true);
        }

        // The guard is needed because StartCoroutine fails on an inactive object.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(IeStateMachine());
        }
    }

    protected override void IdleState()
    {
        patternAttackRate = 4;
        checkTimeForPatternAttack = 1.5f;

        cuzShootCount = 6;

        base.IdleState();
    }

    protected override void AlmostMadState()
    {
        MakeParao(3);

        patternAttackRate = 3;
        checkTimeForPatternAttack = 1f;

        cuzShootCount = 8;

        base.AlmostMadState();
    }

    protected override void MadState()
    {
        MakeParao(5);

        patternAttackRate = 1;
        checkTimeForPatternAttack = 1.5f;

        cuzShootCount = 12;

        base.MadState();
    }

    void MakeParao(int count = 1)
    {
        for(int i = 0; i < count; i++)
        {
            paraoMaker.MakeParao();
        }
    }

    protected override void DeadState()
    {
        patternAttackRate = 0;
        checkTimeForPatternAttack = 10f;
        base.DeadState();
    }

    [SerializeField] GameObject[] objsToTurnOnAfterIntro;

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
    }

    void PlayPatternAnimAndSetNextByIndexWithAnimIndex(int index, int animIndex, int nextIndex)
    {
        GetPatternAnimByIndex(index).PlayAnimationIndexThenPlayNextIndex(animIndex, nextIndex);
    }
    #endregion


    IEnumerator IeStateMachine()
    {
        float nowTime = 0f;
        while (gameObject.activeInHierarchy)
        {
            yield return null;
            nowTime += Time.deltaTime;
            if(nowTime > checkTimeForPatternAttack)
            { 
                // Integer Random.Range excludes the max. So patternAttackRate 4 rolls 0 to 3, a
                // 1-in-4 chance per check, while Mad's 1 attacks on every check.
                if (UnityEngine.Random.Range(0, patternAttackRate) == 0)
                {
                    yield return StartCoroutine(IePatternAttack());
                }
                nowTime = 0f;
            }
        }
    }

    public void SetPatternAttackIndex(int index)
    {
        anim.SetInteger(attackKey, index);
    }

    IEnumerator IePatternAttack()
    {
        float nowTime = 0f;
        float duration = 0.8f;

        PlayPatterAnimByIndexWithAnimIndex(0, 2);

        // Half the attacks fire the bolt fan. The other half set a random animator attack index
        // from 1 to 3 while the second intro object is active, or spawn one parao once it is gone.
        if(Random.Range(0, 2) == 0)
        {
            
            if (objsToTurnOnAfterIntro[1].activeInHierarchy)
            {
                SetPatternAttackIndex(Random.Range(1, 4));
            }
            else
            {
                MakeParao();
            }
        }
        else
        {
            ShootAroundTank(cuzShootCount);
        }

        // Holds attack animation 2 for 0.8 s before switching the body to animation 1.
        while (nowTime < duration)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }

        PlayPatterAnimByIndexWithAnimIndex(0, 1);
    }

    #region Simple attack
    /// <summary>
    /// 0 means never started, 1 stopped and 2 running. Init resets it to 0, so the first
    /// StartHeadAttack calls headAttack.Init and later starts only reactivate it.
    /// </summary>
    int headAttackState;
    void StartHeadAttack()
    {
        // The target is refreshed even when the attack is already running.
        headAttack.SetTarget(IngameTank.Instance.transform);

        if (headAttackState == 2) return;
        headAttack.gameObject.SetActive(true);

        if (headAttackState == 0)
        {
            headAttack.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
        }
        headAttackState = 2;

    }
    void StopHeadAttack()
    {
        if (headAttackState == 1) return;
        headAttackState = 1;
        headAttack.gameObject.SetActive(false);
    }

    [SerializeField] Transform mouthTrs;
    void ShootAroundTank(int count)
    {
        // Spreads count bolts over 180 degrees. posV is the tank position rotated -90 degrees
        // around the mouth, and bolt i turns a further angle times i. With count 6, angle is 30,
        // and the aim points sit at -90, -60, -30, 0, 30 and 60 degrees from the mouth-to-tank
        // line.
        float angle = 180f / count;
        Vector3 posV = GetRotatePosV(mouthTrs.position, TankManager.Instance.transform.position, -angle * count * 0.5f);

        for(int i = 0; i < count; i++)
        {
            Vector3 shootDirV = transform.DirectionTo(GetRotatePosV(mouthTrs.position, posV, angle * i));
            ShootTo(shootDirV);
        }
    }

    ZombieMagicBolt ShootTo(Vector3 dir)
    {
        // Pool slot 6 must hold a ZombieMagicBolt for the as-cast to give a usable bolt.
        ZombieMagicBolt bolt = NewObjectPoolManager.Instance.GetEnemyAttackByIndex(6) as ZombieMagicBolt;
        bolt.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
        bolt.SetPos(mouthTrs.position);
        bolt.SetShootDir(dir);
        return bolt;
    }

    /// <summary>
    /// Rotates point v about o by th degrees counterclockwise in the XY plane. The result takes o's
    /// z, because the rotated offset's z is 0.
    /// </summary>
    Vector3 GetRotatePosV(Vector3 o, Vector3 v, float th)
    {
        v -= o;
        th *= Mathf.Deg2Rad;
        return new Vector3(Mathf.Cos(th) * v.x - Mathf.Sin(th) * v.y, Mathf.Sin(th) * v.x + Mathf.Cos(th) * v.y) + o;
    }
    #endregion
}
