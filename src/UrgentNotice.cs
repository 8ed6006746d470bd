/*
 * Singleton notice banner. Show sets the text, enables the canvas and restarts a short pop-in
 * animation, optionally hiding the canvas again after 2.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UrgentNotice : MonoBehaviour
{
    [SerializeField] private Text textMessage;
    [SerializeField] private RectTransform rect;
    [SerializeField] private CanvasGroup canvasGroup;
    /// <summary>
    /// Cached and reused for every auto-close.
    /// </summary>
    private WaitForSeconds wait = new WaitForSeconds(2.5f);

    private static UrgentNotice instance;
    public static UrgentNotice Instance => instance;

    private Canvas canvas;

    void Awake()
    {
        if (instance == null)
        {
            canvas = GetComponent<Canvas>();
            canvas.enabled = false;
            instance = this;
        }
    }

    public void Show(string message, bool isDisapear = false)
    {
        textMessage.text = message;
        canvas.enabled = true;

        // Stops any earlier animation and pending auto-close, so only the latest message's timer
        // can hide the canvas.
        StopAllCoroutines();
        StartCoroutine(IeAnim(isDisapear));
    }

    public void Close()
    {
        canvas.enabled = false;
    }

    private IEnumerator IeAnim(bool isDisapear)
    {
        // 투명도가 0이다가 1로 1/5초가 걸림
        canvasGroup.alpha = 0f;
        rect.localScale = Vector3.one * 1.1f;
        float t = 0f;
        while (t < 0.2f)
        {
            canvasGroup.alpha = t * 5f;
            // Scale shrinks from 1.1 to 1.0 as t reaches 0.2; at t 0.1, alpha is 0.5 and scale is
            // 1.05.
            rect.localScale = Vector3.one * (1.1f - t * 0.5f);
            // Uses scaled deltaTime, so the animation does not advance while Time.timeScale is 0.
            t += Time.deltaTime;
            yield return null;
        }
        // Snaps to the final values because the last step can stop short of them.
        canvasGroup.alpha = 1;
        rect.localScale = Vector3.one;

        // 강제 사라지기
        if (isDisapear == true)
        {
            yield return wait;
            Close();
        }
    }

}
