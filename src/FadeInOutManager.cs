/*
 * Singleton that switches between UI canvases. In Start it gathers every CanvasFadeInOut in the
 * scene into a map keyed by canvasIndex. FadeFromTo then looks up the two canvases, asks the
 * outgoing one to fade out toward the incoming one, records the new active index and runs an
 * optional callback after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class FadeInOutManager : MonoBehaviour
{
    private static FadeInOutManager instance;
    public static FadeInOutManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
    }

    public int CurrentActiveIndex { get; set; }

    [SerializeField] CanvasFadeInOut[] fadeInOutCavasGroup;
    Dictionary<int, CanvasFadeInOut> fadeInOutCanvasDic = new Dictionary<int, CanvasFadeInOut>();

    // Start is called before the first frame update
    void Start()
    {
        // Replaces the serialized array with the result of a scene search, which in Unity returns
        // only active objects.
        fadeInOutCavasGroup = FindObjectsOfType<CanvasFadeInOut>();
        InitDic();
    }

    void InitDic()
    {
        for(int i = 0; i < fadeInOutCavasGroup.Length; i++)
        {
            CanvasFadeInOut cavasFadeInOut = fadeInOutCavasGroup[i];

            // Stops the same component being added twice; two components with the same canvasIndex
            // would still make Add throw ArgumentException, so the indices must be unique.
            if (!fadeInOutCanvasDic.ContainsValue(cavasFadeInOut))
            {
                fadeInOutCanvasDic.Add(cavasFadeInOut.canvasIndex, cavasFadeInOut);
            }
        }
    }

    public CanvasFadeInOut GetFadeCanvasByIndex(int cavasIndex)
    {
        if (!fadeInOutCanvasDic.ContainsKey(cavasIndex))
        {
            return null;
        }

        return fadeInOutCanvasDic[cavasIndex];
    }

    /// <summary>
    /// 캔버스 전환(Fade in & out)
    /// </summary>
    /// <param name="fromCavasIndex"></param>
    /// <param name="toCavasIndex"></param>
    /// <param name="callback"></param>
    Coroutine fadingCor;
    /// <summary>
    /// Stopping the previous coroutine cancels its pending callback, so only the latest request's
    /// callback runs.
    /// </summary>
    public void FadeFromTo(int fromCanvasIndex, int toCanvasIndex, UnityAction callback = null, float callbackDelay = 0f)
    {
        if (fadingCor != null)
        {
            StopCoroutine(fadingCor);
        }
        fadingCor = StartCoroutine(IeFadeFromTo(fromCanvasIndex, toCanvasIndex, callback, callbackDelay));
    }

    IEnumerator IeFadeFromTo(int fromCanvasIndex, int toCanvasIndex, UnityAction callback = null, float callbackDelay = 0f)
    {
        // Both indices must be registered, because an unknown index returns null and from is used
        // directly.
        CanvasFadeInOut from = GetFadeCanvasByIndex(fromCanvasIndex);
        CanvasFadeInOut to = GetFadeCanvasByIndex(toCanvasIndex);

        from.FadeOut(to);

        // Set at once, before callbackDelay has passed, so readers see the target index during the
        // delay.
        CurrentActiveIndex = toCanvasIndex;

        // WaitForSeconds uses scaled time, so a time scale of 0 holds the callback back.
        yield return new WaitForSeconds(callbackDelay);

        if (callback != null)
        {
            callback();
        }
    }
}
