/*
 * On each enable, waits until the save manager exists and has finished loading, then asks the
 * tutorial manager to check the configured tutorial index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelranoScripts.UI;

/// <summary>
/// 특정 튜토리얼인덱스 순서가 될 때 이 튜토가 실행되는 방식
/// </summary>

public class TutoCheckOnActive : MonoBehaviour
{
    [SerializeField] bool IsNeedCheckConnection;
    [SerializeField] int checkTutoIndex;

    void OnEnable()
    {
        // Unity stops this coroutine when the object is disabled, and the next enable starts it
        // again from the beginning.
        StartCoroutine(IeCheckTuto());
    }

    IEnumerator IeCheckTuto()
    {
        // The first wait guarantees Instance exists before the second one reads IsLoadAll.
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance);
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
        if (IsNeedCheckConnection)
        {

            // With the connection check on, an unconnected state ends the coroutine without any
            // tutorial check.
            if (AlsaVo.Init.HasBeenUnconnected)
                yield break;
        }

        // If no tutorial manager exists by then, nothing happens.
        if (TutorialManager.Instance)
        {
            TutorialManager.Instance.CheckTutoIndex(checkTutoIndex);
        }
    }
}
