/*
 * Animates a fill gauge drawn with two images. The main image eases to a new fill in 0.5s, and
 * 0.2s later a trailing image follows over 1s, which leaves a visible catch-up band. Each
 * animation keeps its own Coroutine field, so a new update stops the running one before starting
 * again. The UpdateUI overloads turn a current/max pair into a fill ratio and an "a/b" label, and
 * one overload also fades the gauge color over 1.5s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GageView : MonoBehaviour
{
    [SerializeField] private Image gageImg;
    [SerializeField] private Image lerpImg;
    [SerializeField] private Text stateOnGageText;
    [SerializeField] private Text detailText;

    private Color currentColor = Color.white;

    private WaitForSeconds waitForImgLerp;

    private const string stateTextFormat = "{0}/{1}";

    private Coroutine currentGageCor;
    private Coroutine followGageCor;
    private Coroutine updateGageCor;
    private Coroutine colorChangeCor;

    public void UpdateGageUI(float fillAmount)
    {
        // Stopping the pending sequence drops its trailing fill if that fill has not started yet;
        // the main fill coroutine is stopped separately inside the next sequence.
        if (updateGageCor != null)
        {
            StopCoroutine(updateGageCor);
        }
        updateGageCor = StartCoroutine(IeUpdateGageUI(fillAmount));
    }

    IEnumerator IeUpdateGageUI(float fillAmount)
    {
        if (currentGageCor != null)
        {
            StopCoroutine(currentGageCor);
        }
        currentGageCor = StartCoroutine(IeFillAmount(gageImg, fillAmount, 0.5f));

        if (waitForImgLerp == null)
        {
            waitForImgLerp = new WaitForSeconds(0.2f);
        }
        yield return waitForImgLerp;
        if (followGageCor != null)
        {
            StopCoroutine(followGageCor);
        }
        followGageCor = StartCoroutine(IeFillAmount(lerpImg, fillAmount, 1f));
    }

    IEnumerator IeFillAmount(Image targetImg, float fillAmountTo, float lerpTime)
    {
        float currentFillAmount = targetImg.fillAmount;
        float lastFillAmount = fillAmountTo;

        float nowTime = 0f;
        float maxTime = lerpTime;

        // Lerp starts from the running value with t = nowTime/maxTime, so each frame covers a
        // growing share of the remaining gap and the fill eases in; e.g. going from 0 to 1, at t =
        // 0.5 the fill moves half of what is left. The assignment after the loop snaps to the
        // exact target.
        if (currentFillAmount != lastFillAmount)
        {
            while (nowTime < maxTime)
            {
                currentFillAmount = Mathf.Lerp(currentFillAmount, lastFillAmount, nowTime / maxTime);
                targetImg.fillAmount = currentFillAmount;
                nowTime += Time.deltaTime;

                yield return null;
            }
            targetImg.fillAmount = lastFillAmount;
            // Only the trailing fill's own end clears followGageCor.
            if (targetImg.Equals(lerpImg)) followGageCor = null;
        }
    }

    public void UpdateStateTextOnGage(double currentState, double maxState)
    {
        stateOnGageText.text = string.Format(
            stateTextFormat,
            currentState.ToStringInt(),
            maxState.ToStringInt());
    }

    public void UpdateDetailText(string detailStr)
    {
        detailText.text = detailStr;
    }

    public void UpdateUI(double currentState, double maxState, string detailStr)
    {
        UpdateUI(currentState, maxState);
        UpdateDetailText(detailStr);
    }

    public void UpdateUI(double currentState, double maxState)
    {
        // The ratio comes straight from currentState / maxState with no check, so maxState must be
        // nonzero.
        UpdateGageUI((float)(currentState / maxState));
        UpdateStateTextOnGage(currentState, maxState);
    }

    public void UpdateUI(double currentState, double maxState, Color gageColor)
    {
        if (colorChangeCor != null)
        {
            StopCoroutine(colorChangeCor);
        }
        colorChangeCor = StartCoroutine(IeGageColorChange(gageColor));

        UpdateUI(currentState, maxState);
    }

    IEnumerator IeGageColorChange(Color colorTo)
    {
        currentColor = gageImg.color;
        // Equal colors end the coroutine at once. Otherwise the color eases over 1.5s the same way
        // the fill does and then snaps to the target.
        if (currentColor.Equals(colorTo))
        {
            yield break;
        }

        float nowTime = 0f;
        float maxTime = 1.5f;

        Color nowColor = currentColor;
        Color lastColor = colorTo;

        while (nowTime < maxTime)
        {
            nowColor = Color.Lerp(nowColor, lastColor, nowTime / maxTime);
            gageImg.color = nowColor;
            nowTime += Time.deltaTime;

            yield return null;
        }
        gageImg.color = lastColor;
        colorChangeCor = null;
    }
}
