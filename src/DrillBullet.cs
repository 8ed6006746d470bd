/*
 * A bullet that, each time it touches a unit, sets its trigger on, fans out pooled spread bullets,
 * and then passes the hit on to the linked in-game bullet. The fan size comes from the item's
 * promotion level at init. Units are cached per collider, so repeat contacts skip GetComponent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DrillBullet : BaseBullet
{
    public int spreadAmount = 20;
    public float maxSpreadAngle = 150f;
    [SerializeField] protected float randomSpreadRadius = 2f;

    [SerializeField] protected UnityEngine.Vector3 spreadPos = UnityEngine.Vector3.zero;
    [HeaderAttribute("After hit Bullet Setting")] public BaseBullet spreadBulletData;
    [SerializeField] protected bool isRadomeSpread;
    [SerializeField] protected Transform spreadTrs;
    protected virtual void ShootSpreadBullet()
    {
        var orgUp = transform.up;

        // Turns back by half the fan, then each shot turns forward by maxSpreadAngle /
        // spreadAmount before firing. With 150° and 3 shots the directions are −25°, +25° and +75°
        // from the original; with 1 shot the direction is +75°.
        transform.Rotate(Vector3.back * maxSpreadAngle * 0.5f);
        for (int i = 0; i < spreadAmount; i++)
        {
            if (isRadomeSpread)
            {
                // Random mode draws a new offset within randomSpreadRadius for each shot;
                // otherwise the serialized spreadPos is reused.
                spreadPos = UnityEngine.Random.insideUnitCircle * randomSpreadRadius;
            }
            SetRotationByCount(i);
            spreadTrs.localPosition = spreadPos;
            var bullet = NewObjectPoolManager.Instance.GetBulletByIndex(spreadBulletData.GetBulletData().bulletIndex);
            bullet.linkedItem = linkedItem;
            bullet.ShootTo(transform.up, spreadTrs.position);
        }
        // Restores the original facing so the drill keeps its own direction after the fan.
        transform.up = orgUp;
    }

    protected virtual void SetRotationByCount(int index)
    {
        transform.Rotate(Vector3.forward * maxSpreadAngle / spreadAmount);
    }

    private void Awake()
    {
        isNeedSetParent = true;
        linkedIngameBullet.SetMaxTriggerDelay(0.2f);
    }

    protected override void InitBullet(Vector3 startPos, Vector3 dir)
    {
        // Pooled bullets are reused, so units cached during the previous flight are dropped.
        hitUnits.Clear();
        base.InitBullet(startPos, dir);
        // Promotion level 0 gives one spread bullet; level 2 gives three.
        spreadAmount = 1 + linkedItem.GetItemData().promotionLevelCheckSimulation;
    }

    Dictionary<Collider2D, BaseUnit> hitUnits = new Dictionary<Collider2D, BaseUnit>();
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Colliders without a BaseUnit are not cached and are looked up again on every entry.
        if (hitUnits.ContainsKey(collision))
        {
            Attack(hitUnits[collision]);
        }
        else
        {
            var unit = collision.GetComponent<BaseUnit>();
            if (unit != null)
            {
                hitUnits.Add(collision, unit);
                Attack(unit);
            }
        }
    }

    private void Attack(BaseUnit unit)
    {
        // Unlike ElectricSawBullet, this fans on every contact, and the trigger is set on before
        // the fan and the hit.
        linkedIngameBullet.SetTrigger(true);
        ShootSpreadBullet();
        linkedIngameBullet.ColliderTrigger(unit);
    }
}
