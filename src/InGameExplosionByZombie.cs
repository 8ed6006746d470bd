/*
 * Enemy attack that never rotates, and on touching the tank calls Slow with 0.3 instead of the
 * base attack's 0.5.
 */
using UnityEngine;

public class InGameExplosionByZombie : IngameEnemyAttack
{
    float powerRate = 0.2f;
    protected override void CollisionEffect(BaseUnit unit)
    {
        if (unit == IngameTank.Instance)
        {
            TankManager.Instance.Slow(0.3f, 0.8f);
        }
    }
    protected override void SetDir(Vector3 dir)
    {
        return;
    }
}
