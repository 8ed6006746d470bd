using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The older pool: inactive copies of PoolObj, each a PoolableObject told its pool through
/// Create. PopObject hands out an active copy and makes another when the pool is empty.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    /// <summary>
    /// The prefab copied; it must carry a PoolableObject.
    /// </summary>
    public GameObject PoolObj;

    [SerializeField] private int allocateCount = 5;

    private List<PoolableObject> pool = new List<PoolableObject>();

    private void Awake()
    {
        Allocate(allocateCount);
    }

    private void Allocate(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PoolableObject obj = Instantiate(PoolObj, transform).GetComponent<PoolableObject>();
            // Create stores this pool and deactivates the copy.
            obj.Create(this);
            pool.Add(obj);
        }
    }

    public PoolableObject PopObject()
    {
        PoolableObject obj = null;
        while (obj == null)
        {
            if (pool.Count == 0)
            {
                Allocate(Mathf.Max(allocateCount, 1));
            }
            obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        obj.gameObject.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Takes a copy back and deactivates it; a copy already in the pool is not added twice.
    /// </summary>
    public void PushObject(PoolableObject obj)
    {
        obj.gameObject.SetActive(false);
        if (!pool.Contains(obj))
        {
            pool.Add(obj);
        }
    }
}
