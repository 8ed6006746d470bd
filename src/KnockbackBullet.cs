/*
 * A bullet that knocks back each IngameEnemy it touches with half its in-game attack power.
 * Enemies are cached by collider, so repeat contacts skip the component lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnockbackBullet : BaseBullet
{
    Dictionary<Collider2D, IngameEnemy> hitUnits = new Dictionary<Collider2D, IngameEnemy>();

    protected override void InitBullet(Vector3 startPos, Vector3 dir)
    {
        // Clearing on each init stops entries from an earlier flight carrying over when the bullet
        // is reused.
        hitUnits.Clear();
        base.InitBullet(startPos, dir);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (hitUnits.ContainsKey(collision))
        {
            hitUnits[collision].KnockBack(transform.position, (float)AttackPowerOnGame * 0.5f);
        }
        else
        {
            var compo = collision.GetComponent<IngameEnemy>();
            // Colliders with no IngameEnemy are not cached, so they are looked up again on every
            // contact.
            if (compo != null)
            {
                hitUnits.Add(collision, compo);
                compo.KnockBack(transform.position, (float)AttackPowerOnGame * 0.5f);
            }
        }
    }


}
