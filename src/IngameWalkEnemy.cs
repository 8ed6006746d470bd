/*
 * An enemy that walks along its facing and may steer toward a target transform each frame. The
 * coroutine runs while the tank is alive. It destroys the enemy once the tank manager reports its
 * position as not visible, and otherwise chooses between MoveTowardPos and the straight MoveByPos.
 * SetMoveDirection sets the facing that straight movement follows.
 */
using System.Collections;
using UnityEngine;

public class IngameWalkEnemy : IngameEnemy
{
    private Vector3 moveDirection;
    public override void Init(int stage_index)
    {
        base.Init(stage_index);
    }



    protected override IEnumerator IeMoveByTrs(Transform targetTrs)
    {
        while (TankManager.Instance.IsTankAlive)
        { 
            if (!IsVisiable())
            {
                DestroySelf(false);
                yield break;
            }

            if (targetTrs != null)
            {
                // Steers only toward an active target that is not the transform
                // MonsterSpawnManager reports as nearest to this enemy. In every other case the
                // enemy keeps walking straight.
                if(!targetTrs.transform.Equals(MonsterSpawnManager.Instance.GetNearTargetTrs(this.transform)) && targetTrs.gameObject.activeInHierarchy)
                {
                    MoveTowardPos(targetTrs.transform.position);
                }
                else
                {
                    // This class's MoveByPos ignores its argument and moves along transform.up.
                    MoveByPos(Vector3.zero);
                }

            }
            else
            {
                MoveByPos(Vector3.zero);
            }
            // Moves one step per frame, and each step scales with Time.deltaTime.
            yield return null;
        }
    }
    protected override void MoveByPos(Vector3 moveTo)
    {
        if (!TankManager.Instance.isOnGame) DestroySelf();
        //상하좌우 이동
        this.transform.Translate(this.transform.up * move_speed  * Time.deltaTime, Space.World);
    }

    protected virtual void MoveTowardPos(Vector3 moveTo)
    {
        Vector3 targetVec = moveTo - this.transform.position;
        // Facing turns to the target before moving, so later straight movement continues in the
        // last steered direction.
        this.transform.up = targetVec;
        this.transform.Translate(this.transform.up * move_speed * Time.deltaTime, Space.World);
    }

    public override void SetMoveDirection(Vector3 _moveDirection)
    {
        this.moveDirection = _moveDirection;
        this.transform.up = moveDirection;
    }

    private bool IsVisiable()
    {
        return TankManager.Instance.CheckVisiable(this.transform.position);
    }
}
