/*
 * Fills every trophy row in the group from one ranking entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrophyListsGroup : MonoBehaviour
{
    [SerializeField] List<TrophyList> trophyLists;


    public void InitGroup(DataRanking data)
    {
        for (int i = 0; i < trophyLists.Count; i++)
        {
      // Row i pairs with definition i and obtainTrophies[i], so the entry's list needs at least as
      // many items as there are rows.
      trophyLists[i].Init(PlayerDataSaveManager.Instance.GetDataTrophyByIndex(i),data.obtainTrophies[i]);

        }
    }

}
