/*
 * Shows the player's rank battle ticket count through the CoinView display and controls its
 * visibility with a CanvasGroup. Any value update makes it fully visible while the rank spawn
 * manager is active or the planet panel is open. FadeInSec waits for a delay, then fades the view
 * out unless one of those conditions still holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlsaVo;

public class EventTicketView : CoinView
{
    [SerializeField] CanvasGroup cg;

    public void UpdateView()
    {
        UpdateViewByValue(PlayerDataSaveManager.Instance.PlayerData.rankBattleTicketData.ObtainCount);
    }
    public void UpdateViewWithDelay(float delay)
    {
        StartCoroutine(IeViewUpdate(delay));
    }

    IEnumerator IeViewUpdate(float delay)
    {
        yield return new WaitForSeconds(delay);
        UpdateView();
    }

    public void UpdateViewByValue(double value)
    {
        SetCoinView(value, 0);
    }

    public override void SetCoinView(double goalValue, int changeSoundIndex)
    {
        base.SetCoinView(goalValue, changeSoundIndex);
        if (IsNeedShowMore) ViewAlpha = 1;
    }

    Coroutine fadeCor = null;

    protected virtual void FadeInSec(float delay)
    {
        // Only one fade runs at a time; a new call restarts the wait.
        if (fadeCor != null) StopCoroutine(fadeCor);
        fadeCor = StartCoroutine(IeFadeFadeCheck(delay));
    }

    private IEnumerator IeFadeFadeCheck(float delay)
    {
        float nowTime = 0f;
        while (nowTime < delay)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }
        // If the view should still show, this starts a fresh wait through FadeInSec, which stops
        // the current run, so the fade is put off by another delay.
        if(IsNeedShowMore) FadeInSec(delay);
        float fadeTime = 0.5f;
        float currentAlpha = ViewAlpha;
        nowTime = 0f;
        while(nowTime < fadeTime)
        {
            // Each step lerps from the latest alpha rather than the starting one, so the fade
            // speeds up toward the end before snapping to 0 after 0.5 s.
            currentAlpha = Mathf.Lerp(currentAlpha, 0f, nowTime / fadeTime);
            ViewAlpha = currentAlpha;
            nowTime += Time.deltaTime;
            yield return null;
        }
        ViewAlpha = 0;
        fadeCor = null;
    }

    private bool IsNeedShowMore => MonsterSpawnManager.Instance is RankSpawnManager || PlanetManager.Instance.IsPlanetPanelOn;

    public float ViewAlpha
    {
        get => cg.alpha;
        set
        {
            cg.alpha = value;
            // Below alpha 1 the group neither blocks raycasts nor is interactable.
            cg.blocksRaycasts = cg.interactable = value >= 1;
        }
    }
}
