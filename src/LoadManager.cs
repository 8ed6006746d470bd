
/*
 * Starts the game's managers in sequence. It optionally wipes all PlayerPrefs, then activates each
 * GameObject in ManagerList in list order, one per frame, so each manager wakes a frame after the
 * one before it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadManager : MonoBehaviour
{
    #region 레퍼런스
    public List<GameObject>  ManagerList;
    #endregion
    #region 초기화
    public bool isNeedToReset;
    private void Awake()
    {
        // Clears every saved PlayerPrefs key before any manager is activated.
        if (isNeedToReset)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
        StartCoroutine(LoadManagerCoroutine());
    }
    private IEnumerator LoadManagerCoroutine()
    {
        for (int i = 0; i < ManagerList.Count; i++)
        {
            ManagerList[i].SetActive(true);
            yield return null;
        }
        // This closing wait counts real time, so Time.timeScale does not affect it.
        yield return new WaitForSecondsRealtime(1);
    }
    #endregion
}
