/*
 * Shows or hides its object depending on whether the saved play count has reached minPlayCount,
 * and checks again after each in-game end event once the fade manager's active index is back at
 * the main canvas index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ActiveByPlayCount : AutoActiveWithCondition
{
    [SerializeField]
    private int minPlayCount;

    protected override bool Condition => PlayerDataSaveManager.Instance.PlayerData.playCount >= minPlayCount;

    protected override void OnItit()
    {
        base.OnItit();
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(this.gameObject, (component) => StartCoroutine(IeWaitForGetToLobby())));
    }

    private IEnumerator IeWaitForGetToLobby()
    {
        yield return new WaitUntil(() => FadeInOutManager.Instance.CurrentActiveIndex == ConstValue.FadeMainCanvasIndex);
        SetActiveByCondition();
    }


}
