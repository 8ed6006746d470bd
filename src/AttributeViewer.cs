/*
 * Shows a named attribute with its value text and two fill bars, one for the current rate and one
 * for an expected rate. Each bar animates from the rate given in the previous update toward the
 * new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AttributeViewer : MonoBehaviour
{
    public Text nameText;

    public Text valueText;

    public Image valueBar;

    public Image expectedValueBar;

    private Color expectedColor;

    public void UpdateViewer(string name, string value, Color titleColor, float currentRate, float expectedRate)
    {
        nameText.text = name;
        valueText.text = value;
        expectedColor = titleColor;
        expectedColor.a = 0.55f;

        // Stops both previous bar animations so two coroutines never drive the same bar. lastRate
        // starts at 0, so the first update animates each bar from empty.
        StopAllCoroutines();
        StartCoroutine(IeBarUpdate(lastRate[0], currentRate, valueBar));
        StartCoroutine(IeBarUpdate(lastRate[1], expectedRate, expectedValueBar, 0.75f));
        lastRate[0] = currentRate;
        lastRate[1] = expectedRate;
    }

    float[] lastRate = new float[2];

    IEnumerator IeBarUpdate(float startRate, float goalRate, Image updateBar, float maxTime = 2)
    {
        float nowTime = 0f;

        float currentValue = startRate;

        while (nowTime < maxTime)
        {
            // Lerps from the already moved value with t rising from 0 toward 1, so the bar eases
            // toward the goal; the line after the loop snaps it exactly to goalRate.
            currentValue = Mathf.Lerp(currentValue, goalRate, nowTime / maxTime);
            updateBar.fillAmount = currentValue;
            nowTime += Time.deltaTime;
            yield return null;
        }
        updateBar.fillAmount = goalRate;
    }
}
