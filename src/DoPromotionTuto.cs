/*
 * A tutorial step that places its pointer over the promotion button and waits until the tank with
 * index 0 has been promoted at least once. It then advances the tutorial, closes the popup and
 * refreshes the weapon button content. Like DoLotteryTuto, it skips FingerGuide's event listening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;

public class DoPromotionTuto : FingerGuide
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

        Button target = PopUpManager.Instance.promotionBtn;
        RectTransform myRect = GetComponent<RectTransform>();
        RectTransform targetRect = target.GetComponent<RectTransform>();
        // The position is copied once, so the pointer does not follow the button if the button
        // moves later.
        myRect.position = targetRect.position;

        yield return new WaitUntil(() =>
        {
            // Checked every frame; if no tank has index 0, Find returns null and this line throws.
            return PlayerDataSaveManager.Instance.PlayerData.tankDatas.Find((obj) => obj.index == 0).currentPromotionLevel > 0;
        });
        TutorialManager.Instance.StopAndMoveNextIndex();
        PopUpManager.Instance.SetActivePopup(false);
        WeaponBtnManager.Instance.UpdateContent(PlayerDataSaveManager.Instance.tankAsItems[0]);
    }

}
