/*
 * A bullet that spins about its z axis while active and passes its hits to its linked in-game
 * bullet. Each InitBullet restarts the spin at rotateDir * rotateSpeed * 300 degrees per second;
 * for example, speed 1 and direction 1 give 300 degrees a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThroneBullet : BaseBullet
{
    [SerializeField] private float rotateSpeed = 1f;
    [SerializeField] private float rotateDir = 1f;

    Coroutine rotateCor = null;

    protected override void InitBullet(Vector3 startPos, Vector3 dir)
    {
        base.InitBullet(startPos, dir);

        if (rotateCor != null) StopCoroutine(rotateCor);

        rotateCor = StartCoroutine(IeRotate());
    }

    IEnumerator IeRotate()
    {
        while(gameObject.activeInHierarchy)
        {
            transform.Rotate(Vector3.forward * rotateDir * rotateSpeed * 300f * Time.deltaTime);
            yield return null;
        }

        rotateCor = null;
    }

    BaseUnit hitUnit;
    Collider2D lastHitCol;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // A repeat contact with the same collider as the last one reuses the cached unit without
        // calling SetTrigger(true). A new collider is looked up, and only a BaseUnit triggers
        // anything.
        if (collision.Equals(lastHitCol))
        {
            linkedIngameBullet.ColliderTrigger(hitUnit);
        }
        else
        {
            hitUnit = collision.GetComponent<BaseUnit>();

            if (hitUnit != null)
            {
                linkedIngameBullet.SetTrigger(true);
                linkedIngameBullet.ColliderTrigger(hitUnit);
            }
        }

        lastHitCol = collision;
    }
}
