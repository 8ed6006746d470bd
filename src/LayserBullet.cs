/*
 * A laser bullet that reports each collider carrying a BaseUnit to its linked ingame bullet. It
 * caches the unit per collider, so a collider entering again skips the component lookup. The cache
 * is emptied in each InitBullet, so it only covers the current shot.
 */
using System.Collections.Generic;
using UnityEngine;

public class LayserBullet : BaseBullet
{
    private void Awake()
    {
        isNeedSetParent = true;
        linkedIngameBullet.SetMaxTriggerDelay(0.01f);
    }
    protected override void InitBullet(Vector3 startPos, Vector3 dir)
    {
        hitUnits.Clear();
        base.InitBullet(startPos, dir);
    }
    private Dictionary<Collider2D, BaseUnit> hitUnits = new Dictionary<Collider2D, BaseUnit>();
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (hitUnits.ContainsKey(collision))
        {
            linkedIngameBullet.SetTrigger(true);
            linkedIngameBullet.ColliderTrigger(hitUnits[collision]);
        }
        else
        {
            BaseUnit target = collision.GetComponent<BaseUnit>();
            // Colliders without a BaseUnit are neither reported nor cached, so the lookup runs
            // again each time they enter.
            if(target != null)
            {
                hitUnits.Add(collision, target);
                linkedIngameBullet.SetTrigger(true);
                linkedIngameBullet.ColliderTrigger(target);

            }
        }
    }
}
