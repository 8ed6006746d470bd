/*
 * Fills the BulletPool list from children only while it is empty.
 */
using System;
using UnityEngine;
using System.Linq;

public class BulletPoolGroup : PoolGroup<BulletPool>
{
    private void OnValidate()
    {
        if (pools.Count < 1)
        {
            pools = GetComponentsInChildren<BulletPool>().ToList();
        }
    }
}
