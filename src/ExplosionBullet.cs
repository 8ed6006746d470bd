/*
 * Forwards 2D trigger hits to the linked bullet. When the same collider enters again, it reuses
 * the BaseUnit found the first time instead of calling GetComponent again.
 */
using UnityEngine;
using UnityEngine.Serialization;
using PelranoScripts.Tank;

public class ExplosionBullet : ThrouableBullet
{
    private BaseUnit hitUnit;
    private Collider2D lastHitCol;

    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        if (Equals(collision, lastHitCol))
        {
            this.linkedIngameBullet.ColliderTrigger(this.hitUnit);
            return;
        }

        this.hitUnit = collision.GetComponent<BaseUnit>();
        
        if (this.hitUnit != null)
        {
            this.linkedIngameBullet.ColliderTrigger(this.hitUnit);
        }

        lastHitCol = collision;
    }
}
