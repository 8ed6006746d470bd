/*
 * Explodes once when its timer runs out. It shows an effect, then fires a spread of pooled bullets
 * at a set scale. The exploded flag keeps a second call from firing again until the bullet is
 * reset through InitWhenDie.
 */
using UnityEngine;

public class BigBullet : ShotGunSpreadBullet {
    public float scaleOfExplosion = 1;
    private bool isAlreadyExploed;

    [SerializeField]
    private float spreadDelay;
    
    protected override void InitWhenDie() {
        base.InitWhenDie();
        // Cleared on reset so that a pooled bullet reused later can explode again.
        isAlreadyExploed = false;

    }

    protected override void ShootSpreadBullet() {
        if (isAlreadyExploed) return;

        // Turns by half of maxSpreadAngle before the loop; SetRotationByCount then sets each
        // spawned bullet's direction by its index.
        transform.Rotate(Vector3.back * maxSpreadAngle * 0.5f);
        for (int i = 0; i < spreadAmount; i++) {
            if (isRadomeSpread) spreadPos = (Vector3)Random.insideUnitCircle * randomSpreadRadius;

            SetRotationByCount(i);  
            spreadTrs.localPosition = spreadPos;

            BaseBullet bullet = NewObjectPoolManager.Instance.GetBulletByIndex(spreadBulletData.GetBulletData().bulletIndex);
            bullet.linkedItem = linkedItem;
            
            // Each bullet is fired along this transform's up direction from the spread point's
            // world position, after the spread point has been moved to spreadPos.
            bullet.ShootTo(transform.up, spreadTrs.position);
            bullet.SetBulletScale(this.scaleOfExplosion);
        }

        isAlreadyExploed = true;
    }

    protected override void ActionWhenOutOfTime()
    {
        linkedIngameBullet.ShowEffect(bulletEffectIndex, linkedItem.GetItemData().promotionLevelCheckSimulation, transform, 0.3f);

        ShootSpreadBullet();
    }
}
