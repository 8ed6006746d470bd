/*
 * Thrown bullet that grows by scalePlus on each collision trigger, capped at maxBigScaleCount
 * steps, and returns to base size when it dies; with 0.25 and a cap of 10, three hits give scale
 * 1.75 and the largest is 3.5.
 */
using UnityEngine;
using PelranoScripts.Tank;

public class PockChuBullet : ThrouableBullet
{
    [SerializeField]protected float scalePlus = 0.25f;
    [SerializeField]protected int maxBigScaleCount = 10;
    protected int currentScaleCount;

    public override void TriggerCol()
    {
        currentScaleCount = Mathf.Min(currentScaleCount + 1, maxBigScaleCount);
        SetBulletScale(1f+currentScaleCount*scalePlus);
        base.TriggerCol();
    }

    protected override void InitWhenDie()
    {
        currentScaleCount = 0;
        base.InitWhenDie();
    }

}
