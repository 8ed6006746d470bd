/*
 * A pool for buff icons. On the first validation after the prefab is set, it renames its
 * GameObject to the prefab name plus "Pool", then clears the flag so later manual renames stick.
 */
using UnityEngine;

public class BuffListPool : GenericObjectPool<BuffList>
{
    [SerializeField] private bool nameChangeAsPoolingObj = true;

    void OnValidate()
    {
        if(poolingPrefab != null && nameChangeAsPoolingObj)
        {
            gameObject.name = poolingPrefab.name + "Pool";
            nameChangeAsPoolingObj = false;
        }
    }
}
