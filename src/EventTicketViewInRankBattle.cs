/*
 * A ticket view that never fades out. Once all player data has loaded, it asks CoinViewManager, if
 * one exists, to refresh the ticket view with no delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlsaVo;

public class EventTicketViewInRankBattle : EventTicketView
{
    protected override void FadeInSec(float delay)
    {

    }
    IEnumerator Start()
    {
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
        if (CoinViewManager.Instance) CoinViewManager.Instance.UpdateEventTicketView(0f);
    }
}
