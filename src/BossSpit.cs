/*
 * A boss projectile that takes its HP and damage from the current stage's boss values and slows
 * the tank on contact. It can decelerate over its lifetime and can aim past its target. On its
 * first destruction a color index picks a follow-up: index 1 spawns a random pooled enemy while a
 * game is on, and index 2 fires a pooled enemy attack along the spit's facing. External slows and
 * direction changes are ignored.
 */
using UnityEngine;
using System.Collections;

public class BossSpit : IngameEnemyAttack
{
    [SerializeField] bool isNeedSpeedGoDown = true;
    [SerializeField] float powerRate = 0.2f;

    [SerializeField] bool isNeedToAttackBeyondTarget;

    float moveRef;
    
    int currentColorIndex;

    protected override void CollisionEffect(BaseUnit unit)
    {
        // Only a hit on the tank instance applies a slow; other units get no effect.
        if (unit.Equals(IngameTank.Instance)) TankManager.Instance.Slow(0.85f, 0.8f);
    }

    public void SetSpeed(float speed)
    {
        // Sets both the current speed and the base speed that Init restores.
        firstMoveSpeed = move_speed = speed;
    }

    public override double Current_Hp
    {
        get
        {
            return base.Current_Hp;
        }
        set
        {
            // Set here, past IngameEnemyAttack's setter, which ignores every change.
            current_hp = System.Math.Min(value, Max_Hp);
            // Max_Hp caps the value, e.g. with Max_Hp 100 a set of 150 stores 100. isDeadAlready
            // makes DestroySelf run once, even if HP keeps dropping.
            if (!isDeadAlready && current_hp <= 0)
            {
                isDeadAlready = true;
                DestroySelf(true);
            }
        }
    }

    public void SetColorIndex(int index, Color color)
    {
        this.currentColorIndex = index;

        sr.color = color;
    }

    protected override void DoByLifeTime()
    {
        if (isNeedSpeedGoDown)
        {
            // Each call damps the speed toward zero, with lifeTime as the smoothing time and
            // moveRef carrying the damping velocity between calls.
            move_speed = Mathf.SmoothDamp(move_speed, 0.0f, ref moveRef, this.lifeTime);
        }
    }

    public override void Init(int stage_index)
    {
        base.Init(stage_index);
        // Restores the speed given by SetSpeed, undoing any damping from an earlier use.
        this.move_speed = firstMoveSpeed;

        Stage stageData = MonsterSpawnManager.Instance.GetStageDataByIndex(stage_index);
        this.Max_Hp =  stageData.boss_Hp;
        this.Power = stageData.boss_Dmg;
    }

    protected override IEnumerator IeMoveByTrs(Transform targetTrs)
    {
        Vector3 targetPos = Vector3.zero;
        if(isNeedToAttackBeyondTarget)
        {
            // The destination is five times the offset to the target, e.g. spit at (1,0) and
            // target at (2,0) give (5,0).
            targetPos = (targetTrs.position- transform.position) * 5;
        }
        else
        {
            targetPos = targetTrs.position;
        }

        // Faces the target's current position even when aiming beyond it.
        transform.up = targetTrs.position - transform.position;
        // The loop ends only when the tank dies.
        while (TankManager.Instance.IsTankAlive)
        {
            MoveByPos(targetPos);
            yield return null;
        }
    }

    /// <summary>
    /// Empty override: the spit keeps the direction set at launch.
    /// </summary>
    protected override void SetDir(Vector3 dir)
    {
    }

    /// <summary>
    /// Empty override: the spit cannot be slowed.
    /// </summary>
    public override void Slow(float slowRate, float duration)
    {
    }

    public override void DestroySelf(bool IsDestroyByHit)
    {
        // Spawning happens only before destruction has started, so repeated calls spawn once; the
        // base call still runs every time.
        if (!IsAlreadyStartDestroy)
        {
            if(currentColorIndex == 1)
            {
                if (TankManager.Instance.isOnGame)
                {
                    ShowEffect(4, 0, transform, 1, true);
                   
                    // Random.Range with ints excludes the maximum, so the enemy index is 6, 7 or
                    // 8.
                    var enemy = NewObjectPoolManager.Instance.GetEnemyByIndex(Random.Range(6, 9));
                    MonsterSpawnManager.Instance.ingameEnemies.Add(enemy);
                    enemy.transform.position = transform.position;
                    enemy.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
                }
            }
            else if(currentColorIndex == 2)
            {
                var enemyAttack = NewObjectPoolManager.Instance.GetEnemyAttackByIndex(3);
                enemyAttack.transform.position = transform.position;
                enemyAttack.transform.up = transform.up;
                enemyAttack.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
            }
        }

        base.DestroySelf(IsDestroyByHit);
    }
}
