/*
 * Shows a named HP bar with a current/max label. It fades its CanvasGroup in or out over 0.5
 * seconds, turning the wrapper object on at the start of a fade-in and off at the end of a
 * fade-out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HpView : MonoBehaviour
{
    public string hpTextFormat = "{0} HP : {1} / {2}";
    public string hpName = "BOSS";

    public CanvasGroup cg;
    public Image hpImg;
    public Text hpText;

    public GameObject hpWrapObj;

    public void SetHpFillAmount(float fillAmount)
    {
        hpImg.fillAmount = fillAmount;
    }

    public void SetHpText(int currentHp, int maxHp)
    {
        hpText.text = string.Format(hpTextFormat,hpName, currentHp.ToString("N0"), maxHp.ToString("N0"));
    }

    public void SetHp(int currentHp, int maxHp)
    {
        // HP is clamped to 0..maxHp before both the label and the fill, e.g. -5 of 100 shows 0 /
        // 100 and an empty bar. maxHp must be positive.
        currentHp = Mathf.Clamp(currentHp, 0, maxHp);
        SetHpText(currentHp, maxHp);
        SetHpFillAmount((float)currentHp / maxHp);        
    }

    public void SetHpName(string hpName)
    {
        this.hpName = hpName;
    }

    public void SetHpTextFormat(string formatToUse)
    {
        hpTextFormat = formatToUse;
    }

    public void SetActiveView(bool isActive)
    {
        float firstAlpha = isActive ? 0 : 1;
        float lastAlpha = isActive ? 1 : 0;

        FadeInOutByGoalAlpha(firstAlpha, lastAlpha, delegate
        {
            // Passing !isActive as isCallBackAtLast turns the wrapper on before a fade-in so the
            // fade is visible, and turns it off only after a fade-out finishes.
            hpWrapObj.SetActive(isActive);
        }, !isActive);
    }

    public void FadeInOutByGoalAlpha(float firstAlpha, float lastAlpha, UnityAction callback, bool isCallBackAtLast = true)
    {
        // Stopping every coroutine cancels any fade in progress, so the latest request wins.
        StopAllCoroutines();
        StartCoroutine(IeFadeInOutByGoalAlpha(firstAlpha, lastAlpha, callback, isCallBackAtLast));
    }

    System.Collections.IEnumerator IeFadeInOutByGoalAlpha(float firstAlpha, float lastAlpha, UnityAction callback, bool isCallBackAtLast = true)
    {
        if (!isCallBackAtLast) callback();

        float nowTime = 0;
        float maxTime = 0.5f;
        float currentAlpha = firstAlpha;

        cg.alpha = currentAlpha;
        while (nowTime < maxTime)
        {
            currentAlpha = Mathf.Lerp(currentAlpha, lastAlpha, nowTime / maxTime);
            cg.alpha = currentAlpha;
            nowTime += Time.deltaTime;
            yield return null;
        }
        cg.alpha = lastAlpha;
        if (isCallBackAtLast) callback();

    }
}
