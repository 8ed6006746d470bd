/*
 * Fills the menu with update-notes entries when the scene loads. In Awake, if isHaveUpdateData is
 * set, one UpdateList is instantiated under updateListParent for each entry in updateDatas, in
 * list order. Each instance gets its text from its matching entry and is kept in updateLists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;

public class MenuManager : MonoBehaviour
{
    [SerializeField]
    private Button playButton;

    [SerializeField]
    private Button scoreButton;

    [SerializeField]
    private Button moreButton;

    [SerializeField]
    private UpdateList updateListPrefab;

    [SerializeField]
    private GameObject updateListParent;

    [Space]
    [SerializeField]
    private bool isHaveUpdateData = true;
    [SerializeField]
    private List<UpdateData> updateDatas;
    private List<UpdateList> updateLists = new List<UpdateList>();
    private void Awake()
    {
        UpdateDataInit();
    }

    /// <summary>
    /// When the flag is off, no entries are created, whatever updateDatas holds.
    /// </summary>
    private void UpdateDataInit()
    {
        if (isHaveUpdateData)
        {
            for (int i = 0; i < updateDatas.Count; i++)
            {
                CreateUpdateList(i);
            }
        }
    }

    private void CreateUpdateList(int index)
    {
        var updateInstance = Instantiate(updateListPrefab, updateListParent.transform);
        updateInstance.InitText(updateDatas[index]);
        updateLists.Add(updateInstance);
    }

}
