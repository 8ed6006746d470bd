using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of inactive copies of poolingPrefab. Pop hands out an active copy and makes more when the
/// pool is empty; Push takes one back. Each copy is told its pool through IPoolableObj.SetPool.
/// </summary>
public class GenericObjectPool<T> : MonoBehaviour where T : Component
{
    [SerializeField] protected T poolingPrefab;
    /// <summary>
    /// Copies made in Awake; an empty pool grows by the same number.
    /// </summary>
    [SerializeField] private int allocateCount = 5;

    /// <summary>
    /// Copies waiting to be popped, all inactive.
    /// </summary>
    protected List<T> pool = new List<T>();

    protected virtual void Awake()
    {
        Allocate(allocateCount);
    }

    /// <summary>
    /// Makes count inactive copies under this pool and adds them to it.
    /// </summary>
    protected virtual void Allocate(int count)
    {
        for (int i = 0; i < count; i++)
        {
            T obj = Instantiate(poolingPrefab, transform);
            IPoolableObj poolable = obj.GetComponent<IPoolableObj>();
            if (poolable != null)
            {
                poolable.SetPool(this);
            }
            obj.gameObject.SetActive(false);
            pool.Add(obj);
        }
    }

    /// <summary>
    /// Hands out an active copy. Copies destroyed while pooled (by a scene change, for example)
    /// are skipped.
    /// </summary>
    public T Pop()
    {
        T obj = null;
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
    /// Takes a copy back and deactivates it. Its parent is left as is: callers detach what they
    /// parented before pushing, and DamageUIPool keeps its copies on the damage canvas. A copy
    /// already in the pool is not added twice, so it is never handed out twice.
    /// </summary>
    public void Push(T obj)
    {
        obj.gameObject.SetActive(false);
        if (!pool.Contains(obj))
        {
            pool.Add(obj);
        }
    }

    /// <summary>
    /// Takes a copy back after delay seconds of scaled time; zero or less pushes now.
    /// </summary>
    public void Push(T obj, float delay)
    {
        if (delay <= 0f)
        {
            Push(obj);
            return;
        }
        StartCoroutine(IePush(obj, delay));
    }

    private IEnumerator IePush(T obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        Push(obj);
    }
}
