using System.Collections;
using UnityEngine;

/// <summary>
/// Straight enemy shot (LastBoss2's gun): flies along the direction it is given at move_speed,
/// hurts and slows the tank it touches as the other enemy attacks do, and goes back to its pool
/// on that hit or when lifeTime runs out.
/// </summary>
public class ZombieBullet : IngameEnemyAttack
{
    private Vector3 shootDir = Vector3.up;

    public override void Init(int stage_index)
    {
        // Not throughable, so the tank removes the shot when it touches it.
        isThroughable = false;
        base.Init(stage_index);
    }

    public void SetPos(Vector3 pos)
    {
        transform.position = pos;
    }

    /// <summary>
    /// Faces dir and starts the flight; called after Init and SetPos.
    /// </summary>
    public void SetShootDir(Vector3 dir)
    {
        shootDir = dir.normalized;
        transform.up = shootDir;

        // Init pushes the shot at once when no run is on; a pooled shot does not fly.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (moveToCor != null)
        {
            StopCoroutine(moveToCor);
        }
        moveToCor = StartCoroutine(IeFlyStraight());
    }

    /// <summary>
    /// Left empty so the shot never turns toward the tank, as Init would have it.
    /// </summary>
    public override void MoveByTrs(Transform targetTrs)
    {
    }

    private IEnumerator IeFlyStraight()
    {
        while (TankManager.Instance.IsTankAlive)
        {
            transform.Translate(shootDir * move_speed * Time.deltaTime, Space.World);
            yield return null;
        }
    }
}
