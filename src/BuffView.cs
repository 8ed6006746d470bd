/*
 * A singleton that manages the buff icon row. It adds one icon per distinct reinforce item, or
 * restarts the timer of the icon already shown. Remove returns an icon to its pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffView : MonoBehaviour
{
    [SerializeField] Transform listRootTrs;

    static BuffView instance;

    public static BuffView Instance { get { return BuffView.instance; } }

    void Awake()
    {
        // A second instance destroys itself at once, keeping the first.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        BuffView.instance = this;
    }

    List<BuffList> buffLists = new List<BuffList>();

    public void Add(DataIngameItem data)
    {
        // Only Reinforce items get icons; other types are ignored.
        if (!data.type.Equals(IngameItemType.Reinforce)) return;

        BuffList searchList = buffLists.Find(delegate(BuffList obj)
        {
            return obj.CurrentData.Equals(data);
        });

        // An inactive tracked icon counts as expired: its entry is dropped and a new icon is
        // fetched.
        if(searchList != null && !searchList.gameObject.activeInHierarchy)
        {
            buffLists.Remove(searchList);
            searchList = null;
        }

        if(searchList == null)
        {
            BuffList newBuff = NewObjectPoolManager.Instance.buffList;
            newBuff.Init(data).SetParent(listRootTrs);
            buffLists.Add(newBuff);
        }
        else
        {
            searchList.ResetLifeTime();
        }
    }

    public void Remove(DataIngameItem data)
    {
        BuffList searchList = buffLists.Find(delegate(BuffList obj)
        {
            return obj.CurrentData.Equals(data);
        });

        if (searchList == null) return;

        // Only a still-active icon is pushed; the list entry is removed either way.
        if(searchList.gameObject.activeInHierarchy) searchList.Push();
        buffLists.Remove(searchList);
    }
}
