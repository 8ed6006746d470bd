/*
 * Enemy that, while active, checks every detectDelay seconds whether the tank is within
 * detectRadius. If it is, the enemy plays the spit animation, holds still for 0.3 s, restores its
 * first move speed and fires a pooled spit attack from its own position. Init starts this loop
 * only when the object is active in the hierarchy.
 */
using System.Collections;
using UnityEngine;

public class InGameSpitEnemy : IngameEnemy
{
	[SerializeField] AnimationHelper animationHelper;
	[SerializeField] float detectRadius = 5f;
	[SerializeField] float detectDelay = 1f;
	IEnumerator IeDectPlayerThenAttack()
	{
		var nowTime = 0f;
		var maxTime = detectDelay;
		while (gameObject.activeInHierarchy)
		{
			nowTime += Time.deltaTime;
			if (nowTime > maxTime)
			{
				nowTime = 0f;

				// Vector2.Distance ignores the z difference.
				var dist = Vector2.Distance(transform.position, TankManager.Instance.transform.position);
				if (dist < detectRadius)
				{
					animationHelper.PlayAnimationIndexThenPlayNextIndex(1, 0);

					var spitDelay = 0.3f;
					// nowTime was reset just above, so this pause starts from zero. move_speed is
					// forced to 0 on every frame of it.
					while (nowTime < spitDelay)
					{
						move_speed = 0f;
						nowTime += Time.deltaTime;
						yield return null;
					}

					// Resetting here makes the next check wait a full detectDelay after the spit.
					nowTime = 0;
					move_speed = firstMoveSpeed;
					Attack();
				}
			}
			yield return null;
		}
	}
	void Attack()
	{
		var spit = NewObjectPoolManager.Instance.GetEnemyAttackByIndex(1);
		spit.transform.position = transform.position;
		spit.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
	}
    
	public override void Init(int stage_index)
	{
		base.Init(stage_index);
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(IeDectPlayerThenAttack());	
		}
	}
}
