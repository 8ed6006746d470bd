/*
 * Attack whose MakeMummy spawns a pooled enemy at its position and registers it with the spawner's
 * enemy list.
 */
using UnityEngine;

public class IngameShinxAttack : IngameEnemyAttack
{
	[SerializeField] Animator anim;

	public void MakeMummy()
	{
		var enem = NewObjectPoolManager.Instance.GetEnemyByIndex(10);
		enem.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
		enem.transform.position = transform.position;
		MonsterSpawnManager.Instance.ingameEnemies.Add(enem);
	}
}
