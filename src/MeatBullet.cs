/*
 * A pass-through bullet that pulls enemies. After launch it drifts forward, slowing over its first
 * second, and starts fading out. Enemies that enter its trigger are sent toward the bullet, and
 * those that leave are sent back toward the tank. A per-shot dictionary tracks overlapped enemies,
 * so each is redirected once per entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelranoScripts.Tank;

public class MeatBullet : ThrouableBullet
{
    Dictionary<Collider2D, IngameEnemy> hitUnits;

    protected override void Start()
    {
        base.Start();
    }

    protected virtual void MoveWhenJustShooted(Vector3 shootDir)
    {
        if (!gameObject.activeInHierarchy) return;

        StartCoroutine(IeMoveWhenJustShooted(shootDir));
    }
    IEnumerator IeMoveWhenJustShooted(Vector3 shootDir)
    {
        float nowTime = 0;
        float maxTime = 1;

        // The drift starts at speed 3 and damps smoothly toward 0 over one second, on top of the
        // base movement.
        float currentSpeed = 3;
        float refSpeed = 0;

        while (nowTime < maxTime)
        {
            transform.position += shootDir * currentSpeed * Time.deltaTime;
            currentSpeed = Mathf.SmoothDamp(currentSpeed, 0, ref refSpeed, maxTime);

            nowTime += Time.deltaTime;
            yield return null;
        }
    }

    public override void ShootTo(Vector2 shootDir, Vector2 shootFrom)
    {
        // Created on the first shot and emptied on later ones, so entries from a previous use do
        // not block redirects.
        if (hitUnits == null) hitUnits = new Dictionary<Collider2D, IngameEnemy>();
        else if (hitUnits.Count > 0) hitUnits.Clear();

        // base.ShootTo does nothing on an inactive object, and the drift start also returns early
        // then.
        base.ShootTo(shootDir, shootFrom);

        MoveWhenJustShooted(shootDir);
        SetBulletAlpa(1);
        StartBulletFadeOut();
    }
    

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!hitUnits.ContainsKey(collision))
        {
            // Only colliders carrying an IngameEnemy are tracked.
            var unit = collision.GetComponent<IngameEnemy>();
            if (unit != null)
            {
                hitUnits.Add(collision, unit);
                unit.MoveByTrs(transform);
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (hitUnits.ContainsKey(collision))
        {
            // Only enemies still active are sent back toward the tank; the entry is removed either
            // way.
            if(hitUnits[collision].gameObject.activeInHierarchy) hitUnits[collision].MoveByTrs(TankManager.Instance.transform);
            hitUnits.Remove(collision);
        }
    }
}
