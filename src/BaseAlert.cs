/*
 * Provides the base for alert panels. Visibility is the root canvas's enabled flag, not GameObject
 * activity. Opening enables the canvas and scales rectTrs from zero to one over sizingTime.
 * Closing scales back to zero and then disables the canvas through an overridable callback.
 * Subclasses override InitAlert and OnClickBtnOnAlert for their own content and buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseAlert : MonoBehaviour {
    
    public AlertManager.EAlertType alertType;

    public Canvas rootCanvas;

    public RectTransform rectTrs;

    [SerializeField]
    protected Text alertText;
    [SerializeField]
    protected Text titleText;

    /// <summary>
    /// True while a scale coroutine runs; CloseAlert reads it to refuse closing while the panel is
    /// still opening or closing.
    /// </summary>
    public bool isSizing = false;

    float sizingTime = 0.25f;

	public virtual void InitAlert(string alertStr, DataItem dataItem = null)
    {
        alertText.text = alertStr;
    }

    public void OpenAlert()
    {
        SetActiveCanvas(true);

        // Stopping a close halfway skips its callback, so the canvas stays enabled and the new
        // open starts again from zero scale.
        StopAllCoroutines();
        StartCoroutine(IeSizeTo(Vector3.zero, Vector3.one));
    }

	public void CloseAlert ()
    {
        if (isSizing)
        {
            return;
        }

        StopAllCoroutines();
        StartCoroutine(IeSizeTo(Vector3.one, Vector3.zero, CallbackAfterSizeZero));
    }

    protected virtual void CallbackAfterSizeZero()
    {
        SetActiveCanvas(false);
    }

    IEnumerator IeSizeTo(Vector3 sizeFrom, Vector3 scaleTo, System.Action callback = null)
    {
        float nowTime = 0;
        isSizing = true;
        rectTrs.localScale = sizeFrom;

        while (nowTime < sizingTime)
        {
            nowTime += Time.deltaTime;
            // Lerps from the current scale with t rising from 0, so the motion eases out; the
            // assignment after the loop snaps to the exact target.
            rectTrs.localScale = Vector3.Lerp(rectTrs.localScale, scaleTo, nowTime / sizingTime);
            yield return null;
        }

        rectTrs.localScale =  scaleTo;

        // For a close this is CallbackAfterSizeZero, which disables the canvas only after the
        // scale reaches zero.
        if(callback != null)
        {
            callback();
        }

        isSizing = false;
    }

    public bool IsAlertOn
    {
        get
        {
            return rootCanvas.enabled;
        }
    }

    public virtual void OnClickBtnOnAlert()
    {
        CloseAlert();
    }

    public void SetActiveCanvas(bool IsActive)
    {
        rootCanvas.enabled = IsActive;
    }
}
