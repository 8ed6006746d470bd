/*
 * Animates a currency label toward a new value over half a second with a brief scale pop, then
 * writes the final formatted text. A new call stops the running animation and starts from the
 * value last shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinView : MonoBehaviour
{
    [SerializeField] private Text coinText;

    private void OnValidate()
    {
        if (coinText != null && parentRectTrs == null) parentRectTrs = coinText.transform.parent.GetComponent<RectTransform>();
    }
    [SerializeField] private RectTransform parentRectTrs;

    /// <summary>
    /// Reads the text's own scale but writes the parent's scale, so the two values can differ.
    /// </summary>
    public float ViewSize { get { return coinText.rectTransform.localScale.x; } set { parentRectTrs.localScale = Vector3.one * value; } }
    private double nowValue = 0f;

    private void SetGoodsText(string goodsStr) {
        coinText.text = goodsStr;
    }

    public virtual void SetCoinView(double goalValue, int changeSoundIndex)
    {
        StopAllCoroutines();
        StartCoroutine(IeCoinSetter(goalValue, changeSoundIndex));
    }

    private IEnumerator IeCoinSetter(double goalValue, int changeSoundIndex)
    {
        int dividedCnt;
        // The goal is split into a mantissa and a count of suffix steps for the final text; the
        // shown value counts in whole amounts, so each frame takes its own suffix step.
        float goalMantissa = StringNumber.ToFloat(goalValue, out dividedCnt);

        float nowTime = 0f;
        float maxTime = 0.5f;

        float nowScale = 1f;
        float changeScale = 1.05f;
        float lastScale = 1f;

        nowScale = changeScale;
        ViewSize = nowScale;

        while (nowTime < maxTime)
        {
            nowTime += Time.deltaTime;
            // Each frame moves by a growing fraction of the remaining gap and reaches the goal
            // once the fraction hits 1. For example, going from 0 to 1000, at a tenth of the time
            // it jumps to 100.
            nowValue += (goalValue - nowValue) * Mathf.Clamp01(nowTime / maxTime);

            SetGoodsText(StringNumber.ToStringInt(nowValue));

            nowScale = Mathf.Lerp(nowScale, lastScale, nowTime / maxTime);
            ViewSize = nowScale;

            yield return null;
        }

        SetGoodsText(StringNumber.StringNumberFormat(goalMantissa, dividedCnt));
        ViewSize = nowScale;
    }
}
