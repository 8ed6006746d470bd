/*
 * Bullet that is parented while it overlaps units and keeps triggering hits on each of them. It
 * caches each collider's BaseUnit the first time it is touched and reuses that entry on later stay
 * events. InitBullet resets the cache and sets the attached parts to the item's promotion level.
 */
using UnityEngine;
using System.Collections.Generic;

public class SalvatorBullet : BaseBullet
{
    [SerializeField]
    private OnOffByIndex[] controinObjs;

    /// <summary>
    /// The trigger delay is set once at wake and so applies to every shot of this bullet.
    /// </summary>
    void Awake() {
        isNeedSetParent = true;
        linkedIngameBullet.SetMaxTriggerDelay(0.01f);
    }

    protected override void InitBullet(Vector3 startPos, Vector3 dir)
    {
        // Cleared before the base init so units from the previous shot are not reused.
        hitUnits.Clear();
        base.InitBullet(startPos, dir);
        if(controinObjs != null && controinObjs.Length > 0)
        {
            for (int i = 0; i < controinObjs.Length; i++)
            {
                controinObjs[i].SetIndex(linkedItem.GetItemData().promotionLevelCheckSimulation);
            }
        }
    }

    Dictionary<Collider2D, BaseUnit> hitUnits = new Dictionary<Collider2D, BaseUnit>();

    void OnTriggerStay2D(Collider2D collision)
    {
        if (hitUnits.ContainsKey(collision))
        {
            linkedIngameBullet.SetTrigger(true);
            linkedIngameBullet.ColliderTrigger(hitUnits[collision]);
            return;
        }
        // Colliders without a BaseUnit are not cached, so GetComponent runs again on every stay
        // event for them.
        BaseUnit baseUnit = collision.GetComponent<BaseUnit>();
        if (baseUnit != null)
        {
            hitUnits.Add(collision, baseUnit);
            linkedIngameBullet.SetTrigger(true);
            linkedIngameBullet.ColliderTrigger(baseUnit);
        }
    }
}
