/*
 * Attack that SetTarget stretches toward a target, with its up axis pointing away from it.
 */
using UnityEngine;

public class IngameOsirisHeadAttack : IngameEnemyAttack
{
	public void SetTarget(Transform targetTrs)
	{
		var dir = targetTrs.position - transform.position;
		var dist = dir.magnitude;
		// y scale is a fifth of the distance, e.g. 10 units gives 2.
		transform.localScale = new Vector3(transform.localScale.x, dist * 0.2f, 1);
		transform.up = -dir;
	}

	protected override void CollisionEffect(BaseUnit unit)
	{
		base.CollisionEffect(unit);
	}
}
