/*
 * A non-generic pool group. In the editor it fills the pools array from child ObjectPools when the
 * array is empty. Ticking IsNeedBulletIndexReset renumbers each pool's bullet prefab to its array
 * position, then clears the tick.
 */
using UnityEngine;
public class PoolGroup : MonoBehaviour
{
    public ObjectPool[] pools;
    public bool IsNeedBulletIndexReset = false;

    private void OnValidate()
    {
        if (pools.Length < 1)
        {
            pools = GetComponentsInChildren<ObjectPool>();
        }
        if (IsNeedBulletIndexReset)
        {
            for (int i=0;i<pools.Length;i++) 
            {
                // Every pool's object must carry a BaseBullet, e.g. the third pool gets
                // bulletIndex 2.
                pools[i].PoolObj.GetComponent<BaseBullet>().BulletData.bulletIndex = i;
            }
            IsNeedBulletIndexReset = false;
        }
    }
}
