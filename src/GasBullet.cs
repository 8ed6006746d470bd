/*
 * Gas projectile that poisons each enemy collider it touches for a fixed four seconds. The poison
 * level is read from its item's promotion data when the bullet is initialized.
 */
using System.Collections.Generic;
using UnityEngine;

public class GasBullet : BaseBullet
{
    /// <summary>
    /// Caches the enemy found behind each collider, so repeat entries by the same collider skip
    /// GetComponent.
    /// </summary>
    private Dictionary<Collider2D, IngameEnemy> hitUnits = new Dictionary<Collider2D, IngameEnemy>();
    private float poisonDuration = 4f;
    private int poisonLv;

    protected override void InitBullet(Vector3 startPos, Vector3 dir)
    {
        base.InitBullet(startPos, dir);

        poisonLv = linkedItem.GetItemData().promotionLevelCheckSimulation;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Known colliders re-trigger the hit and the poison on every entry. Unknown ones are only
        // added if they carry a live IngameEnemy: the is-pattern rejects a true null, and != null,
        // through Unity's overloaded comparison, also rejects destroyed components.
        if (hitUnits.ContainsKey(collision))
        {
            linkedIngameBullet.SetTrigger(true);
            linkedIngameBullet.ColliderTrigger(hitUnits[collision]);
            hitUnits[collision].Poisoned(poisonDuration, poisonLv);
        }
        else if(collision.GetComponent<IngameEnemy>() is IngameEnemy ie && ie != null)
        {
            hitUnits.Add(collision, ie);
            linkedIngameBullet.SetTrigger(true);
            linkedIngameBullet.ColliderTrigger(ie);
            ie.Poisoned(poisonDuration, poisonLv);
        }
    }
}
