/*
 * Tutorial finger guide that, while enabled, waits for the lottery panel to open. It then advances
 * the tutorial and checks it against step 7.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelranoScripts.UI;

public class GoToLotteryTuto : FingerGuide
{
    protected override void OnEnable()
    {
        if(gameObject.activeInHierarchy)
        {
            StartCoroutine(IeWaitForEvent());
        }
    }

    /// <summary>
    /// Overrides the base OnDisable with nothing, so whatever the base does on disable is skipped
    /// here.
    /// </summary>
    protected override void OnDisable()
    {
    }

    private IEnumerator IeWaitForEvent()
    {
        yield return new WaitUntil(() => { return LotteryManager.Instance.IsLotteryPanelOn; });
        TutorialManager.Instance.StopAndMoveNextIndex();
        TutorialManager.Instance.CheckTutoIndex(7);
    }
}
