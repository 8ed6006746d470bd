/*
 * A bullet that, on touching a unit, fans out pooled spread bullets only when the linked in-game
 * bullet reports that it may trigger, and then passes the hit on. The fan size follows the item's
 * promotion level at init. Contacted units are cached per collider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElectricSawBullet : BaseBullet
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
        // spreadAmount. With 150° and 3 shots the directions are −25°, +25° and +75° from the
        // original.
        transform.Rotate(Vector3.back * maxSpreadAngle * 0.5f);
        for (int i = 0; i < spreadAmount; i++)
        {
            if (isRadomeSpread)
            {
                // Random mode picks a fresh offset within randomSpreadRadius for each shot;
                // otherwise the serialized spreadPos is used.
                spreadPos = UnityEngine.Random.insideUnitCircle * randomSpreadRadius;
            }
            SetRotationByCount(i);
            spreadTrs.localPosition = spreadPos;
            var bullet = NewObjectPoolManager.Instance.GetBulletByIndex(spreadBulletData.GetBulletData().bulletIndex);
            bullet.linkedItem = linkedItem;
            bullet.ShootTo(transform.up, spreadTrs.position);
        }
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
        // Pooled bullets are reused, so the previous flight's cached units are dropped first.
        hitUnits.Clear();
        base.InitBullet(startPos, dir);
        // Promotion level 0 gives one spread bullet; each further level adds one.
        spreadAmount = 1 + linkedItem.GetItemData().promotionLevelCheckSimulation;
    }

    Dictionary<Collider2D, BaseUnit> hitUnits = new Dictionary<Collider2D, BaseUnit>();
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Colliders without a BaseUnit are not cached and are looked up again on each entry.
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
        // A contact for which GetIsAbleTrigger is false still reaches ColliderTrigger but fires no
        // fan.
        if (linkedIngameBullet.GetIsAbleTrigger())
        {
            ShootSpreadBullet();
        }
        linkedIngameBullet.ColliderTrigger(unit);
    }
}
