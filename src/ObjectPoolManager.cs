/*
 * Holds the scene's single set of object pools and pool groups, reached through a static instance
 * that is set in Awake. A second copy destroys itself before it registers anything. Awake also
 * maps item types to pools, currently only the main gun. Two helpers pop a warning arrow, or an
 * enemy attack chosen by its group index.
 */
using System.Collections.Generic;
using UnityEngine;
using PelranoScripts.UI;
public class ObjectPoolManager : MonoBehaviour
{
    #region Singleton
    static ObjectPoolManager instance;
    public static ObjectPoolManager Instance { get { return instance; } }
    #endregion
    public ObjectPool draggingItemPool;
    public ObjectPool mainGunPool;

    public ObjectPool arrowWarningPool;
    public Dictionary<ItemType, ObjectPool> equipablePools = new Dictionary<ItemType, ObjectPool>();

    public PoolGroup gunGroup;
    public PoolGroup bulletGroup;
    public PoolGroup enemyGroup;
    public PoolGroup bossGroup;
    public PoolGroup enemyAttackGroup;
    [Space]
    public PoolGroup effectGroup;
        
    private void Awake()
    {
        // A later duplicate is removed at once, so Instance keeps the first one.
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;
        InitEquipablePools();
    }

    void InitEquipablePools()
    {
        equipablePools.Add(ItemType.MainGun, mainGunPool);
    }

    public WarningArrow PopArrowWarning()
    {
        return arrowWarningPool.PopObject().GetComponent<WarningArrow>();
    }

    public IngameEnemyAttack GetIngameEnemyAttack(int index)
    {
        // The index must lie within the range of the group's pools list.
        return enemyAttackGroup.pools[index].PopObject().GetComponent<IngameEnemyAttack>();
    }
}
