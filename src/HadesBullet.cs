/*
 * Bullet that fires a secondary pooled bullet from a muzzle transform, in its own facing
 * direction. Its animator speed is scaled by the tank's attack speed rate.
 */
using UnityEngine;

public class HadesBullet : BaseBullet
{
    [SerializeField]private Transform shootTrs;
    [SerializeField] private int shootBulletIndex;
    [SerializeField] private Animator animator;
    const string shootSpeedKey = "shootSpeed";
    [SerializeField] private float shootScale=1;


    protected virtual void ShootTo()
    {
        animator.SetFloat(shootSpeedKey, TankManager.Instance.AttackSpeedRate);
        BaseBullet bullet = NewObjectPoolManager.Instance.GetBulletByIndex(shootBulletIndex);
        // The spawned bullet takes this bullet's item before it is shot, so both share the same
        // source item.
        bullet.linkedItem = linkedItem;
        bullet.ShootTo(transform.up, shootTrs.position);
        bullet.SetBulletScale(shootScale);
    }
}
