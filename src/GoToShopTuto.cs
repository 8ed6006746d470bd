/*
 * Tutorial finger guide that, while its object is active, waits for the shop to open and then
 * moves the tutorial to its next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelranoScripts.UI;

public class GoToShopTuto : FingerGuide
{

    protected override void OnEnable()
    {
        // StartCoroutine needs an active GameObject, so the wait only starts when the object is
        // active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(IeWaitForShopOpen());
        }
    }

    /// <summary>
    /// Empty override, so the base class's OnDisable logic is skipped.
    /// </summary>
    protected override void OnDisable()
    {
    }

    private IEnumerator IeWaitForShopOpen()
    {
        // Waits for the shop to open.
        yield return new WaitUntil(() => { return ShopManager.Instance.IsShopActive; });
        TutorialManager.Instance.StopAndMoveNextIndex();
    }
}
