/*
 * Bullet that, once launched, keeps firing secondary bullets from the object pool each time it has
 * moved a set distance. InitBullet derives that distance from the linked item's simulated
 * promotion level, then starts a per-frame coroutine that adds the distance moved since the last
 * frame. The MoveDistance setter fires ShootTo and resets the count once the distance passes the
 * threshold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MortBullet : BaseBullet
{
    [SerializeField] private float shootScale = 1;
    [SerializeField] private float defaultDistanceToShoot = 0.5f;
    private float distanceToShoot = 0.5f;

    [SerializeField] private Transform shootTrs;
    [SerializeField] private int shootBulletIndex;

    [SerializeField] private Animator animator;

    Vector3 lastPos = Vector3.zero;

    # region Shoot
    
    private const string shootSpeedKey = "shootSpeed";

    protected override void InitBullet(Vector3 startPos, Vector3 dir)
    {
        // The +1 keeps the divisor non-zero at level 0. For example, a default of 0.5 at level 1
        // gives a shot every 0.25 units.
        distanceToShoot = defaultDistanceToShoot / (linkedItem.GetItemData().promotionLevelCheckSimulation + 1);
        base.InitBullet(startPos, dir);
        StartShootByDistance();
    }

    protected virtual void ShootTo()
    {
        BaseBullet shootBullet = NewObjectPoolManager.Instance.GetBulletByIndex(shootBulletIndex);
        shootBullet.linkedItem = this.linkedItem;
        shootBullet.ShootTo(transform.up, shootTrs.position);
        shootBullet.SetBulletScale(shootScale);
        // Clears the flag that the MoveDistance setter raised before calling here, so the next
        // shot can fire.
        isShootAlready = false;
    }
    # endregion

    float moveDistance;
    bool isShootAlready = false;

    # region Shoot Methods

    private float MoveDistance
    {
        get => moveDistance;
        set
        {
            moveDistance = value;
            if (moveDistance > distanceToShoot && !isShootAlready)
            {
                isShootAlready = true;
                ShootTo();
                moveDistance = 0;
            }
        }
    }

    Coroutine shootByDisCor;

    void StartShootByDistance()
    {
        // StartCoroutine needs an active object, so an inactive bullet gets no firing loop.
        if (!gameObject.activeInHierarchy)
            return;

        if (shootByDisCor != null)
        {
            StopCoroutine(shootByDisCor);
        }
        shootByDisCor = StartCoroutine(IeShootByDistance());
    }

    IEnumerator IeShootByDistance()
    {
        // Starting from the current position makes the first frame add zero distance.
        lastPos = transform.position;
        while (true)
        {
            MoveDistance += (transform.position - lastPos).magnitude;
            lastPos = transform.position;
            yield return null;
        }
    }
    #endregion
}
