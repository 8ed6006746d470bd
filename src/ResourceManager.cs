/*
 * Singleton that caches enemy and boss prefabs loaded from Resources by numeric path, each loaded
 * once per key. Its pool getters delegate to NewObjectPoolManager. The boss getter first maps a
 * stage index to its boss index and, for the last boss, activates the spawn manager's animation
 * parent and stops regular spawning.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
    static ResourceManager instance;
    Dictionary<int, IngameEnemy> enemyObjs;
    Dictionary<int, IngameBoss> bossObjs;
    const string ENEMY_PREFAB_PATH = "prefabs/enemy/{0}";
    const string BOSS_PREFAB_PATH = "prefabs/boss/{0}";

    public static ResourceManager Instance
    {
        get { return instance; }
    }
    void Awake()
    {
        if (instance)
        {
            // Removes only this duplicate component, not its GameObject.
            Destroy(this);
            return;
        }
        else
        {
            instance = this;
        }
        enemyObjs = new Dictionary<int, IngameEnemy>();
        bossObjs = new Dictionary<int, IngameBoss>();
    }
    public IngameEnemy GetEnemy (int type)
    {
        if (!enemyObjs.ContainsKey(type))
        {
            // The result is cached even if loading fails, so later calls return the same missing
            // prefab without retrying.
            enemyObjs.Add(type, Resources.Load<IngameEnemy>(string.Format(ENEMY_PREFAB_PATH, type)));
        }
        return enemyObjs[type];
    }
    public IngameEnemy GetBoss(int index)
    {
        if (!bossObjs.ContainsKey(index))
        {
            bossObjs.Add(index, Resources.Load<IngameBoss>(string.Format(BOSS_PREFAB_PATH, index)));
        }
        return bossObjs[index];
    }
    public IngameEnemy GetEnemyFromPool (int type)
    {        
        return NewObjectPoolManager.Instance.GetEnemyByIndex(type);
    }

    public IngameEnemy GetBossFromPool(int index)
    {
        // The argument is a stage index, translated here to that stage's boss index.
        int bossIndex = MonsterSpawnManager.Instance.GetStageDataByIndex(index).boss_Index;
        if (bossIndex == ConstValue.LastBossIndex)
        {
            MonsterSpawnManager.Instance.lastBossAnimationParentObj.SetActive(true);
            MonsterSpawnManager.Instance.StopWave();
        }
        return NewObjectPoolManager.Instance.GetBossByIndex(bossIndex);
    }
}
