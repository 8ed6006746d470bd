/*
 * A bullet that, when it dies, fires a fan of pooled bullets across an arc around its current
 * heading.
 */
using UnityEngine;

public class ShotGunSpreadBullet : BaseBullet
{
    [Header("After hit Bullet Setting")]
    public BaseBullet spreadBulletData;
    public int spreadAmount = 20;
    public float maxSpreadAngle = 150f;
    [SerializeField]
    protected bool isRadomeSpread = false;
    [SerializeField]
    protected float randomSpreadRadius = 2;
    [SerializeField]
    protected Transform spreadTrs;
    [SerializeField]
    protected Vector3 spreadPos = Vector3.zero;

    protected override void ActionWhenDie()
    {
        base.ActionWhenDie();
        ShootSpreadBullet();
    }

    protected virtual void ShootSpreadBullet()
    {
        // Turns back by half the arc, then each shot turns forward by the arc divided by the
        // count. With 150 degrees and 20 bullets, the first leaves at -67.5 degrees from the
        // original heading and the last at +75.
        transform.Rotate(Vector3.back * maxSpreadAngle * 0.5f);
        for (int i=0;i< spreadAmount; i++)
        {
            if (isRadomeSpread)
                spreadPos = Random.insideUnitCircle * randomSpreadRadius;
            SetRotationByCount(i);
            spreadTrs.localPosition = spreadPos;
            // Each child bullet is taken from the pool by the template's bullet index and takes
            // over this bullet's linked item.
            BaseBullet bullet = NewObjectPoolManager.Instance.GetBulletByIndex(spreadBulletData.GetBulletData().bulletIndex);
            bullet.linkedItem = linkedItem;
            bullet.ShootTo(transform.up, spreadTrs.position);
        }
    }



    protected virtual void SetRotationByCount(int index)
    {
        // With spreadAmount 0 the loop never runs, so this division is never reached with zero.
        transform.Rotate(Vector3.forward * maxSpreadAngle / spreadAmount);
    }
}
