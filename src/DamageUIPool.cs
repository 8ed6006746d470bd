/*
 * Fills the damage-number pool with count inactive copies of poolingPrefab, each parented under
 * DamageUiManager and told which pool it returns to.
 */
using UnityEngine;

public class DamageUIPool : GenericObjectPool<DamageUI>
{
    protected override void Allocate(int count)
    {
        for (int i = 0; i < count; i++)
        {
            DamageUI obj = Instantiate(poolingPrefab, DamageUiManager.Instance.transform);
            obj.name += i;
            obj.GetComponent<IPoolableObj>().SetPool(this);
            obj.gameObject.SetActive(false);
            pool.Add(obj);
        }
    }
}
