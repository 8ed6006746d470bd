/*
 * Pooled objects record their pool in Create, start hidden, and return themselves to it through
 * Push.
 */
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
    [SerializeField]
    protected ObjectPool Pool;
    public virtual void Create(ObjectPool pool)
    {
        Pool = pool;
        gameObject.SetActive(false);
    }
    public virtual void Push()
    {
        Pool.PushObject(this);
    }

}
