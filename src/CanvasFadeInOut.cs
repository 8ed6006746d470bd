/*
 * Fades the canvases held by AllCanvasManager in or out over unscaled time, so a fade still runs
 * while the game is paused. Raycast blocking is off during a fade. A fade in enables the canvases
 * first and turns raycast blocking back on at the end; a fade out disables the canvases at the
 * end. A fade out can start another instance's fade in, so two screens cross over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CanvasFadeInOut : MonoBehaviour
{
    [SerializeField] private AllCanvasManager allCanvasManager;

    [SerializeField] private float fadeInTime = 0.5f;
    [SerializeField] private float fadeOutTime = 0.5f;
    public int canvasIndex;

    private WaitForSecondsRealtime waitForFadeInOut;

    private bool isFading = false;
    public bool IsFading { get { return isFading; } }

    private void OnValidate()
    {
        if (allCanvasManager == null) allCanvasManager = GetComponent<AllCanvasManager>();
    }
    public void FadeIn(float delay)
    {
        // Calls made while a fade is running are dropped, not queued.
        if (isFading) return;

        StopAllCoroutines();
        StartCoroutine(IeFadeIn(delay));
    }

    private IEnumerator IeFadeIn(float delay = 0) {
        waitForFadeInOut = new WaitForSecondsRealtime(delay);
        yield return waitForFadeInOut;
        StartCoroutine(IeFadeInOut(true));
    }
    
    public void FadeOut(CanvasFadeInOut callBackCanvas = null)
    {
        if (isFading) return;

        StopAllCoroutines();

        StartCoroutine(IeFadeInOut(false, callBackCanvas, 0.2f));
    }

    private IEnumerator IeFadeInOut(bool isFadeIn, CanvasFadeInOut callBackCanvas = null, float callbackDelay = 0)
    {
        float nowTime = 0f;
        float nowAlpa = isFadeIn ? 0f : 1f;
        float finishAlpa = isFadeIn ? 1f : 0f;
        float local_nowAlpa = nowAlpa;
        float fadeInOutTime = isFadeIn ? fadeInTime : fadeOutTime;

        allCanvasManager.SetBlockRayCast(false);
        if (isFadeIn) allCanvasManager.SetEnableCanvases(true);
        isFading = true;

        allCanvasManager.SetCanvasGroupsAlpa(nowAlpa);
        if (callBackCanvas != null) callBackCanvas.FadeIn(callbackDelay);

        while (nowTime < fadeInOutTime)
        {
            nowTime += Time.unscaledDeltaTime;
            // The lerp starts from the last alpha rather than the start value, so it moves toward
            // the target quickly. The assignment after the loop makes the final alpha exact.
            local_nowAlpa = Mathf.Lerp(local_nowAlpa, finishAlpa, nowTime / fadeInOutTime);

            allCanvasManager.SetCanvasGroupsAlpa(local_nowAlpa);

            yield return null;
        }

        allCanvasManager.SetCanvasGroupsAlpa(finishAlpa);

        if (!isFadeIn) allCanvasManager.SetEnableCanvases(false);
        else allCanvasManager.SetBlockRayCast(true);

        isFading = false;
    }
}
