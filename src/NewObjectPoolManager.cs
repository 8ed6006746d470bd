/*
 * Singleton that hands out pooled objects. Single pools serve one prefab each through properties,
 * and each Pop takes an object from that pool. Pool groups hold many pools of one kind that are
 * picked by index. The matching KindCount properties give the valid index range, so a caller can
 * pick any kind in 0 to Count-1, for example at random. All pools and groups are assigned in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;

public class NewObjectPoolManager : MonoBehaviour
{
	private static NewObjectPoolManager instance;
	public static NewObjectPoolManager Instance
	{
		get
		{
			// A manager made here is a bare component with every pool field null, so the scene
			// instance's Awake must set instance before the first access.
			if (instance == null)
			{
				instance = new GameObject("NewObjectPoolManager").AddComponent<NewObjectPoolManager>();
			}
			return instance;
		}
	}

	#region fixed pool
	[SerializeField]
	private DragItemPool dragPool = null;
	[SerializeField]
	private EquipableItemPool equipableItemPool = null;
	[SerializeField]
    private ArrowWarningPool arrowWarningPool = null;
	[SerializeField]
	private DamageUIPool damageUIPool = null;
	[SerializeField]
	private AttackAreaGuidePool attackAreaGuidePool = null;
	[SerializeField]
	private BuffListPool buffListPool = null;
	#endregion

	#region group pool
	[SerializeField]
	private BulletPoolGroup bulletPoolGroup = null;
	[SerializeField]
	private EnemiesPoolGroup enemiesPoolGroup = null;
	[SerializeField]
	private BossPoolGroup bossPoolGroup = null;
	[SerializeField]
	private EnemyAttackPoolGroup enemyAttackPoolGroup = null;
	[SerializeField]
	private EffectPoolGroup effectPoolGroup = null;
	[SerializeField]
	private IngameItemPoolGroup ingameItemPoolGroup = null;
	#endregion

	#region 일반
	private void Awake ()
	{
		if (instance != null)
		{
			// Only the duplicate component is destroyed, not its GameObject, and the first
			// instance stays registered.
			DestroyImmediate(this);
			return;
		}
		instance = this;
	}

	public DraggingItem dragItem
	{
		get
		{
			// Each read pops a new object, so read this property once per object you need.
			return dragPool.Pop();
		}
	}

	public EquipableItem equipableItem
	{
		get
		{
			return equipableItemPool.Pop();
		}
	}

    public WarningArrow warningArrow
    {
        get
        {
            return arrowWarningPool.Pop();
        }
    }

	public DamageUI damageUI
	{
		get
		{
			return damageUIPool.Pop();
		}
	}

	public AttackAreaGuide attackArea
	{
		get
		{
			return attackAreaGuidePool.Pop();
		}
	}

	public BuffList buffList
	{
		get
		{
			return buffListPool.Pop();
		}
	}
	#endregion

	#region 랜덤
	/// <summary>
	/// The index must be in 0 to BulletKindCount-1, because the group's list indexer throws
	/// ArgumentOutOfRangeException outside that range; the same holds for the other group getters
	/// below.
	/// </summary>
	public BaseBullet GetBulletByIndex(int index)
	{
		return bulletPoolGroup.GetPoolByIndex(index).Pop();
	}

	public IngameEnemy GetEnemyByIndex(int index)
	{
		return enemiesPoolGroup.GetPoolByIndex(index).Pop();
	}

	public IngameBoss GetBossByIndex(int index)
	{
		return bossPoolGroup.GetPoolByIndex(index).Pop();
	}

	public IngameEnemyAttack GetEnemyAttackByIndex(int index)
	{
		return enemyAttackPoolGroup.GetPoolByIndex(index).Pop();
	}

	public EffectController GetEffectByIndex(int index)
	{
		return effectPoolGroup.GetPoolByIndex(index).Pop();
	}

	public IngameItem GetIngameItemByIndex(int index)
	{
		return ingameItemPoolGroup.GetPoolByIndex(index).Pop();
	}
	#endregion

	/// <summary>
	/// The number of bullet pools, used as the exclusive upper bound for GetBulletByIndex.
	/// </summary>
	public int BulletKindCount
	{
		get
		{
			return bulletPoolGroup.Count;
		}
	}

	public int EnemiesKindCount
	{
		get
		{
			return enemiesPoolGroup.Count;
		}
	}

	public int BossKindCount
	{
		get
		{
			return bossPoolGroup.Count;
		}
	}

	public int EnemyAttackKindCount
	{
		get
		{
			return enemyAttackPoolGroup.Count;
		}
	}

	public int EffectKindCount
	{
		get
		{
			return effectPoolGroup.Count;
		}
	}

	public int IngameItemKindCount
	{
		get
		{
			return ingameItemPoolGroup.Count;
		}
	}
}
