/*
 * Detects hits for a bullet. Each physics step casts a short ray, or a box, from the object and
 * passes any enemy found to ColliderTrigger. ColliderTrigger notifies the linked BaseBullet,
 * applies the hit and closes a trigger gate, which LateUpdate reopens after maxDelay seconds.
 * Damage comes from the linked bullet's attack power, and a non-throughable bullet is pushed back
 * as dead on a hit or when its own hp reaches zero.
 */
using UnityEngine;

public class IngameBullet : BaseUnit
{
    [SerializeField]
    private BaseBullet linkedBullet;
    private float maxDelay = 0.1f;
    private float currentDelay;
    [SerializeField]
    private float rayLength = 1f;
    /// <summary>
    /// Base length unit: it scales RayLength and also sets how far behind the object the ray
    /// starts.
    /// </summary>
    private float originScale = 0.04f;
     Vector3 rayCastOffset = Vector3.zero;
    public bool isNeedRayCast = true;
    [SerializeField]
    protected bool isBox;
    [SerializeField]
    private bool setEffectDirAsHeadDir = true;
    /// <summary>
    /// Enemy from the last cast; a repeat hit on the same collider reuses it instead of calling
    /// GetComponent again.
    /// </summary>
    private IngameEnemy hitUnit;
    private Collider2D lasthitCol;

    public override double Current_Hp
    {
        get
        {
            return base.Current_Hp;
        }
        set
        {
            base.Current_Hp = value;
            // Only a non-throughable bullet dies when its hp runs out; a throughable one stays in
            // play.
            if(Current_Hp <= 0)
            {
                if(linkedBullet.GetBulletData().isThroughable == false)
                {
                    linkedBullet.PushBullet(BaseBullet.EBulletState.Dead);
                }
            }
        }
    }

    protected virtual void OnEnable()
    {
        Init();
    }
    private void Init()
    {
        Max_Hp = 1;
        Power = 10;
        isAbleToTrig = true;
    }
    public override double Power
    {
        get
        {
            // Damage scales with the power-up rate, e.g. attack 20 at rate 1.5 gives 30; the value
            // stored by the setter is not read here.
            return linkedBullet.AttackPowerOnGame * TankManager.Instance.PowerUpRate;
        }
        set
        {
            base.Power = value;
        }
    }

    public override void ColliderTrigger(BaseUnit unit)
    {
        // The gate is checked before TriggerCol, so the linked bullet is told of a contact only
        // while the gate is open.
        if (!isAbleToTrig) return;
        linkedBullet.TriggerCol();
        if (unit == null) return;
        if (!unit.isActiveAndEnabled) return;
        if (!unit.isDeadAlready)
        {
            BulletGetHit(unit);
        }
        base.ColliderTrigger(unit);
        isAbleToTrig = false;
    }

    public void SetMaxTriggerDelay(float delay = 0.1f)
    {
        maxDelay = delay;
    }

    protected virtual void LateUpdate()
    {
        if (!isAbleToTrig)
        {
            // At 60 fps with the default 0.1 s this takes about six frames to fill, and the gate
            // opens on the next one.
            if (currentDelay < maxDelay)
            {
                currentDelay += Time.deltaTime;
            }
            else
            {
                isAbleToTrig = true;
                currentDelay = 0;
            }
        }
        else
        {
            currentDelay = 0;
        }
    }

    protected override void ShowDmgProcess(double dmg,BaseUnit unit)
    {
        if (unit.isNeedToShowDmg == true)
        {
            // Damage text sits midway between bullet and target, e.g. (0,0) and (2,0) give (1,0),
            // unless the bullet is parented to the target.
            Vector3 result = (transform.position + unit.transform.position) / 2;
            if(linkedBullet.IsNeedSetParent)
            {
                result = unit.transform.position;
            }
            unit.ShowDamageUI(dmg, result);
        }
    }

    float RayLength
    {
        get
        {
            // E.g. scale x 2 and rayLength 1 give 0.04 × 2 × 1 = 0.08.
            return originScale * transform.localScale.x * rayLength;
        }
    }
    Vector3 RayhitPos
    {
        get
        {
            return transform.position - transform.right * originScale;
        }
    }
    protected virtual void FixedUpdate()
    {
        if (!isNeedRayCast)
        {
            return;
        }
        if (isBox == false)
        {
            RaycastHit2D raycastHit2D = Physics2D.Raycast(RayhitPos, transform.right, RayLength, layerMask);
            if (raycastHit2D.collider != null)
            {
                // The same collider reuses hitUnit, which is null if that collider had no
                // IngameEnemy; ColliderTrigger then only calls TriggerCol.
                if (raycastHit2D.collider.Equals(lasthitCol))
                {
                    ColliderTrigger(hitUnit);
                    return;
                }
                // Stored before the enemy check, so a non-enemy collider is remembered too.
                lasthitCol = raycastHit2D.collider;
                hitUnit = raycastHit2D.collider.GetComponent<IngameEnemy>();
                if (hitUnit != null)
                {
                    ColliderTrigger(hitUnit);
                    lasthitCol = raycastHit2D.collider;
                    return;
                }
            }
        }
        else
        {
            // A zero direction makes the box an overlap test at the current position with side
            // RayLength; no layerMask is passed, so the library's default layers apply.
            RaycastHit2D raycastHit2D = Physics2D.BoxCast(transform.position, (Vector2.one * RayLength), 0f, Vector2.zero);
            if(raycastHit2D.collider != null)
            {
                if (raycastHit2D.collider.Equals(lasthitCol))
                {
                    ColliderTrigger(hitUnit);
                    return;
                }
                hitUnit = raycastHit2D.collider.GetComponent<IngameEnemy>();
                if(hitUnit != null)
                {
                    ColliderTrigger(hitUnit);
                    lasthitCol = raycastHit2D.collider;
                }
            }
        }
        
    }


    public virtual void BulletGetHit(BaseUnit targetUnit)
    {
        if(linkedBullet.bulletEffectIndex != -1)
        {
            if(targetUnit != null && targetUnit.isActiveAndEnabled == true)
            {
                // The effect lands within 0.1 units of the target's centre, turned toward the
                // bullet's head or toward world up.
                ShowEffect(linkedBullet.bulletEffectIndex, linkedBullet.linkedItem.GetItemData().promotionLevelCheckSimulation, (Vector3)((Vector2)targetUnit.transform.position + (Random.insideUnitCircle * 0.1f)), (setEffectDirAsHeadDir ? transform.up : Vector3.up), 1);
            }
            else
            {
                ShowEffect(linkedBullet.bulletEffectIndex, linkedBullet.linkedItem.GetItemData().promotionLevelCheckSimulation, transform, 1f, setEffectDirAsHeadDir);
            }
            
        }
        if(linkedBullet.GetBulletData().isThroughable == false)
        {
            linkedBullet.PushBullet(BaseBullet.EBulletState.Dead);
        }
    }


    public void Heal()
    {
        // Heals the tank by the bullet's current Power.
        IngameTank.Instance.Heal(Power);
    }
}
