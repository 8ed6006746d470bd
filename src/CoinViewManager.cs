/*
 * Refreshes every coin, diamond and event ticket display from one place. Once player data has
 * loaded, Start pushes the current coin and diamond totals to the views. Later callers pass new
 * totals. Only views active in the hierarchy animate, so hidden ones keep their old text until the
 * next update reaches them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CoinViewManager : MonoBehaviour
{
    private static CoinViewManager instance;
    public static CoinViewManager Instance { get { return instance; } }

    private void Awake()
    {
        if (!!instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    [SerializeField] private CoinView[] coinViewers;
    [SerializeField] private CoinView[] diaViewers;

    [SerializeField] private EventTicketView eventTicketView = null;

    private IEnumerator Start()
    {
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
        UpdateCoinViews(TankManager.Instance.Coin);
        UpdateDiaViews(TankManager.Instance.Dia);
    }

    public void UpdateCoinViews(double coin)
    {
        if (coinViewers == null) return;

        for (int i = 0; i < coinViewers.Length; i++)
        {
            if (coinViewers[i].gameObject.activeInHierarchy)
            {
                coinViewers[i].SetCoinView(coin, (int)AudioManager.TSfxSource.ITEM_GET);
            }

        }
    }

    public void UpdateDiaViews(double dia)
    {
        if (diaViewers == null) return;

        for (int i = 0; i < diaViewers.Length; i++)
        {
            if (diaViewers[i].gameObject.activeInHierarchy)
            {
                diaViewers[i].SetCoinView(dia, (int)AudioManager.TSfxSource.GEM_GET);
            }
        }
    }

    /// <summary>
    /// When the ticket view is not assigned, it is looked up in the scene and kept for later calls;
    /// if none is found, the call does nothing. A positive delay defers the update.
    /// </summary>
    public void UpdateEventTicketView(float delay = 0f)
    {
        if (eventTicketView == null)
        {
            eventTicketView = FindObjectOfType<EventTicketView>();

            if (eventTicketView == null) 
                return;
        }

        if (delay <= 0) eventTicketView.UpdateView();
        else eventTicketView.UpdateViewWithDelay(delay);
    }
}
