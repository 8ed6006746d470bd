/*
 * A tutorial step that advances once the lottery has been tried at least once. It replaces
 * FingerGuide's enable and disable handling, so it never registers the stop event and only waits
 * on LotteryTryCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelranoScripts.UI;

public class DoLotteryTuto : FingerGuide
{
    protected override void OnEnable()
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(IeWaitForEvent());
        }
    }

    protected override void OnDisable()
    {
        
    }

    IEnumerator IeWaitForEvent()
    {
        yield return new WaitUntil(() => LotteryManager.Instance.LotteryTryCount > 0);
        TutorialManager.Instance.StopAndMoveNextIndex();
    }

}
