/*
 * A lightning bullet that strikes the nearest enemy inside its trigger circle every shootDelay
 * seconds and stretches a bolt image to it. Trigger events keep a list of candidate enemies;
 * before each strike, inactive ones are dropped and GetNearZombie picks one. Static dictionaries
 * keyed by the owning EquipableItem let all bullets of one item share which enemy each bullet is
 * locked on, so two bullets of the same item do not pick the same enemy. InitBullet registers the
 * bullet there and InitWhenDie removes it, so each init needs a matching die.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightningShockBullet : BaseBullet
{
    public Transform lightningImgTf;
    public Transform targetEffectTf;
    /// <summary>
    /// Per item, maps each bullet's instance id to its current target, which is null until the
    /// first pick.
    /// </summary>
    private static Dictionary<EquipableItem, Dictionary<int, IngameEnemy>> currentTargetDic = new Dictionary<EquipableItem, Dictionary<int, IngameEnemy>>();
    /// <summary>
    /// Per item, maps an enemy to the item that last targeted it. It is cleared whenever a bullet
    /// of that item is initialised or dies.
    /// </summary>
    private static Dictionary<EquipableItem, Dictionary<IngameEnemy, EquipableItem>> currentLinkedItemDic = new Dictionary<EquipableItem, Dictionary<IngameEnemy, EquipableItem>>();

    /// <summary>
    /// Creates the item's inner dictionary on first access, so reads never miss the outer key;
    /// linkedItem must be set before this is used.
    /// </summary>
    private Dictionary<int, IngameEnemy> CurrentTargetDic
    {
        get
        {
            if (!currentTargetDic.ContainsKey(linkedItem))
            {
                currentTargetDic.Add(linkedItem, new Dictionary<int, IngameEnemy>());
            }
            return currentTargetDic[linkedItem];
        }
    }

    private Dictionary<IngameEnemy, EquipableItem> CurrentLinkedItemDic
    {
        get
        {
            if (!currentLinkedItemDic.ContainsKey(linkedItem))
            {
                currentLinkedItemDic.Add(linkedItem, new Dictionary<IngameEnemy, EquipableItem>());
            }
            return currentLinkedItemDic[linkedItem];
        }
    }

    protected override void InitWhenDie()
    {
        base.InitWhenDie();
        CurrentTargetDic.Remove(this.GetInstanceID());
        CurrentLinkedItemDic.Clear();
    }
    private void Awake()
    {
        isNeedSetParent = true;
    }
    protected override void InitBullet(Vector3 startPos, Vector3 dir)
    {
        base.InitBullet(startPos, dir);
        if (CurrentLinkedItemDic.Count > 0)
        {
            CurrentLinkedItemDic.Clear();
        }
        // Registers this bullet with no target yet; Add throws if the same instance id is
        // registered twice without InitWhenDie removing it.
        CurrentTargetDic.Add(this.GetInstanceID(), null);
        // The trigger radius grows with promotionLevelCheckSimulation: a value of 4 gives 4 * 0.5
        // + 2 = 4, and 0 gives 2.
        this.GetComponent<CircleCollider2D>().radius = linkedItem.GetItemData().promotionLevelCheckSimulation * 0.5f + 2;
    }

    private List<IngameEnemy> targetUnitList = new List<IngameEnemy>();
    private void OnTriggerEnter2D(Collider2D collision)
    {
        IngameEnemy enemy = collision.GetComponent<IngameEnemy>();
        if (enemy != null)
        {
            // IngameEnemyAttack enemies are never listed, and each enemy is listed at most once.
            if (enemy is IngameEnemyAttack == false && !targetUnitList.Contains(enemy))
            {
                targetUnitList.Add(enemy);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        IngameEnemy enemy = collision.GetComponent<IngameEnemy>();

        if (enemy != null)
        {
            if (enemy is IngameEnemyAttack == false )
            {
                targetUnitList.Remove(enemy);
            }
        }
    }
    private float t;
    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step. With a step of 0.02 and a
        // shootDelay of 0.5, a strike runs every 25 steps, and subtracting instead of zeroing
        // keeps the leftover time.
        t += Time.deltaTime;
        if (t >= shootDelay)
        {
            t -= shootDelay;
            CheckTargets();
            var targetObj = GetNearZombie();
            if (targetObj != null)
            {
                lightningImgTf.gameObject.SetActive(true);

                targetEffectTf.transform.position = targetObj.transform.position;
                targetEffectTf.gameObject.SetActive(true);

                SetLightningTf(targetObj.transform);

                linkedIngameBullet.ColliderTrigger(targetObj);
                TriggerCol();
            }
            else
            {
                // With no valid target, the bolt and hit effect stay hidden until a later strike
                // finds one.
                lightningImgTf.gameObject.SetActive(false);
                targetEffectTf.gameObject.SetActive(false);
            }
        }
    }

    private void CheckTargets()
    {
        // Walks backwards so RemoveAt does not shift entries that are still to be checked.
        for (int i = targetUnitList.Count - 1; i >= 0; i--)
        {
            if (targetUnitList[i].gameObject.activeInHierarchy == false)
            {
                targetUnitList.RemoveAt(i);
            }
        }
    }

    private BaseUnit GetNearZombie()
    {
        if (targetUnitList.Count <= 0)
        {
            return null;
        }
        else
        {
            int targetIndex = -1;
            float lastDistance = 999999f;
            for (int i = 0; i < targetUnitList.Count; i++)
            {
                float currentDistance = (this.transform.position - targetUnitList[i].transform.position).sqrMagnitude;
                // A sqrMagnitude below 10 limits strikes to about 3.16 units, whatever the trigger
                // radius is.
                if (currentDistance < 10)
                {
                    // An enemy qualifies if it is this bullet's own current target or if no bullet
                    // of the same item holds it.
                    if (CurrentTargetDic[this.GetInstanceID()] == targetUnitList[i] || !CurrentTargetDic.ContainsValue(targetUnitList[i]))
                    {
                        // A targetIndex of -1 means nothing is picked yet, so the first qualifying
                        // enemy is taken whatever lastDistance holds.
                        if (targetIndex == -1 || lastDistance > currentDistance)
                        {
                            targetIndex = i;
                            lastDistance = (this.transform.position - targetUnitList[i].transform.position).sqrMagnitude;
                        }
                    }
                }

            }
            if (targetIndex == -1)
            {
                return null;
            }

            // Locks the chosen enemy to this bullet so other bullets of the same item pass it
            // over.
            CurrentTargetDic[this.GetInstanceID()] = targetUnitList[targetIndex];
            CurrentLinkedItemDic[targetUnitList[targetIndex]] = linkedItem;
            return targetUnitList[targetIndex];
        }
    }

    private void SetLightningTf(Transform targetTf)
    {
        Vector3 direction = (targetTf.position - this.transform.position);
        float distance = direction.magnitude;
        // The y scale is distance * 2.1, so a target 2 units away gives 4.2. Rotating up to the
        // direction points the bolt at the target.
        lightningImgTf.localScale = new Vector3(1, distance * 2.1f, 1);
        lightningImgTf.up = direction;
    }

}
