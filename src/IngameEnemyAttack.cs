/*
 * Enemy-based attack object that cannot lose HP, deals half its Power and slows the tank on
 * contact. It ignores knockback, poison and mad state. Init re-enables the collider and starts a
 * lifetime coroutine that calls DoByLifeTime every frame and then destroys it unhit. Push returns
 * it to its EnemyAttackPool, or only deactivates it when no pool was set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IngameEnemyAttack : IngameEnemy
{
    Coroutine colloiderCor;
    /// <summary>
    /// The empty setter discards every HP change, so the attack cannot be damaged.
    /// </summary>
    public override double Current_Hp { get => base.Current_Hp; set { } }
    /// <summary>
    /// Halved on read, e.g. a stored Power of 10 deals 5.
    /// </summary>
    public override double Power { get => base.Power * 0.5f; set => base.Power = value; }
    public override void ColliderTrigger(BaseUnit unit)
    {
        // Stops hits from a deactivated attack from applying effects or damage.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        CollisionEffect(unit);
        base.ColliderTrigger(unit);        
    }
    protected virtual void CollisionEffect(BaseUnit unit)
    {
        if (unit == IngameTank.Instance)
        {
            TankManager.Instance.Slow(0.5f, 0.8f);
        }
    }
    public override void Init(int stage_index)
    {
        colliderItsef.enabled = true;
        // The lifetime coroutine is started before base.Init runs.
        PushItInSec();
        base.Init(stage_index);
    }
    public override void MoveByTrs(Transform targetTrs)
    {
        if (isLookAtTargetAutomatically)
        {
            base.MoveByTrs(targetTrs);
        }
    }

    protected override void PoisonStateUpdate()
    {
        return;
    }

    /// <summary>
    /// Disables the collider for one second, then re-enables it and clears colloiderCor.
    /// </summary>
    IEnumerator IeColliderOffForMoment()
    {
        colliderItsef.enabled = false;
        float nowTime = 0;
        float maxTime = 1;
        while (nowTime < maxTime)
        {            
            nowTime += Time.deltaTime;
            yield return null;
        }
        colliderItsef.enabled = true;
        colloiderCor = null;
    }
    [SerializeField] protected float lifeTime = 5;
    public bool isLookAtTargetAutomatically = true;
    protected virtual void PushItInSec()
    {
        StartCoroutine(IePushItInSec());
    }
    IEnumerator IePushItInSec ()
    {
        // A negative lifeTime means the attack never expires on its own.
        if (lifeTime < 0)
        {
            yield break;
        }
        float nowTime = 0;
        float maxTime = lifeTime;
        while (nowTime < maxTime)
        {
            nowTime += Time.deltaTime;
            // Subclass hook, called once per frame while the lifetime runs.
            DoByLifeTime();
            yield return null;
        }
        DestroySelf(false);
    }
    protected virtual void DoByLifeTime()
    {

    }

    EnemyAttackPool attackPool;
    public override void SetPool(Component pool)
    {
        attackPool = pool as EnemyAttackPool;
    }

    public override void Push(float delay = 0)
    {
        if (attackPool == null)
        {
            gameObject.SetActive(false);
            return;
        }
        attackPool.Push(this);
    }
    public override void KnockBack(Vector3 forceFrom, float knockBackForce)
    {
        return;
    }
    protected override void Mad()
    {
        return;
    }
}
