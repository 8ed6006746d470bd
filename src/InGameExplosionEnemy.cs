/*
 * Enemy that spawns a pooled bomb attack at its own position and facing on every destruction, hit
 * or not, then destroys normally.
 */
using UnityEngine;

public class InGameExplosionEnemy : IngameEnemy
{
    public override void DestroySelf(bool IsDestroyByHit)
    {
        MakeExplosion();
        base.DestroySelf(IsDestroyByHit);
    }
    void MakeExplosion ()
    {
        IngameEnemyAttack enemyAttack = NewObjectPoolManager.Instance.GetEnemyAttackByIndex(EnemyType.ATTACK_BOMB);
        enemyAttack.transform.position = transform.position;
        enemyAttack.transform.up = transform.up;
        // The bomb is initialised with the current stage index, not with the stage this enemy was
        // spawned with.
        enemyAttack.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
    }
}
