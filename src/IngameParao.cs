/*
 * Enemy that keeps a static count of its enabled instances. Init turns off its collider and
 * movement while an intro animation plays. The animation callback turns both back on and restarts
 * the attack loop. After a random cooldown the loop shows a guide, stops, plays the attack
 * animation and waits delayBeforeAttack. It then spawns a random number of sphinx attacks at
 * random spots in the spawn area, delayBtwAttack apart. Finally it resumes moving and picks a new
 * cooldown. Contact with the tank also slows it.
 */
using System.Collections;
using UnityEngine;
using AlsaVo;

public class IngameParao : IngameEnemy
{
	[SerializeField] AnimationHelper animationHelper;
	[SerializeField] float minAttackCoolTime = 2.5f;
	[SerializeField] float maxAttackCoolTime = 5.5f;
	[SerializeField] int minAttackCount = 3;
	[SerializeField] int maxAttackCount = 6;
	[SerializeField] GameObject attackGuide;

	Coroutine attackCor;
	float attackCoolTime = 5;
	float delayBtwAttack = 0.2f;
	float delayBeforeAttack = 1f;
	int attackCount = 3;
	float VeryFirstMoveSpeed;
	public static int ActiveCount;
	void OnEnable()
	{
		// Together with OnDisable this tracks how many instances are enabled, including pooled
		// reuse.
		ActiveCount += 1;
	}
	void OnDisable()
	{
		ActiveCount -= 1;
	}
	IEnumerator IeSpinksAttack()
	{
		var nowTime = 0f;
		attackCoolTime = UnityEngine.Random.Range(minAttackCoolTime, maxAttackCoolTime);
		while (gameObject.activeInHierarchy)
		{
			if (nowTime > attackCoolTime)
			{
				attackGuide.SetActive(true);
				move_speed = 0f;
                
				// Integer Random.Range excludes the max, so 3 and 6 give 3, 4 or 5 attacks.
				attackCount = UnityEngine.Random.Range(minAttackCount, maxAttackCount);
                
				animationHelper.PlayAnimationByIndex(2);

				nowTime = 0f;
				while (nowTime < delayBeforeAttack)
				{
					nowTime += Time.deltaTime;
					yield return null;
				}
				for (int i = 0; i < attackCount; i++)
				{
					float currentAttackTime = 0f;
					var atk = SphinxAttack();
					atk.transform.position = RandomPosOnArea();
					atk.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
					while (currentAttackTime < delayBtwAttack)
					{
						currentAttackTime += Time.deltaTime;
						yield return null;
					}
				}
					
				animationHelper.PlayAnimationByIndex(1);
				// Restores the speed captured in Start.
				move_speed = VeryFirstMoveSpeed;
				nowTime = 0f;
				attackCoolTime = UnityEngine.Random.Range(minAttackCoolTime, maxAttackCoolTime);

				attackGuide.SetActive(false);
			}
			yield return null;
			nowTime += Time.deltaTime;
		}
	}
	IngameShinxAttack SphinxAttack()
	{
		return NewObjectPoolManager.Instance.GetEnemyAttackByIndex(5) as IngameShinxAttack;
	}
	Vector3 RandomPosOnArea()
	{
		return MonsterSpawnManager.Instance.GetRandomPosInArea();
	}

	protected override void Start()
	{
		// Captured before base.Start runs.
		VeryFirstMoveSpeed = firstMoveSpeed;
		base.Start();
	}

	public override void Init(int stage_index)
	{
		base.Init(stage_index);
		attackGuide.SetActive(false);
		colliderItsef.enabled = false;
		move_speed = 0;
		animationHelper.PlayAnimationIndexThenPlayNextIndex(0, 1, () => 
		{
			colliderItsef.enabled = true;
			move_speed = VeryFirstMoveSpeed;
			if (gameObject.activeInHierarchy)
			{
				// Stopping an earlier loop keeps a re-initialised instance from running two attack
				// loops.
				if (attackCor != null)
				{
					StopCoroutine(attackCor);
				}
				attackCor = StartCoroutine(IeSpinksAttack());
			}
		});
	}
	public override void ColliderTrigger(BaseUnit unit)
	{
		TankManager.Instance.Slow(0.5f, 0.5f);
		base.ColliderTrigger(unit);
	}
}
