/*
 * Base for the ranking screen panels, which show or hide by fading a CanvasGroup over half a
 * second; derived panels override Init.
 */
using UnityEngine;
using System.Collections;

public class RankViewPanel : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup cg;

    Coroutine fadeCor;

    void OnValidate()
    {
        if (cg == null)
        {
            cg = GetComponent<CanvasGroup>();
        }
    }

    /// <summary>
    /// Input is switched at once, so a panel being hidden stops taking clicks while it is still
    /// fading out.
    /// </summary>
    public void SetActivePanel(bool isActive)
    {
        cg.interactable = isActive;
        cg.blocksRaycasts = isActive;
        FadeInOut(isActive ? 1.0f : 0.0f);
    }

    void FadeInOut(float toAlpha)
    {
        // Stopping the running fade keeps only one fade per panel, so a quick show followed by a
        // hide can't fight over alpha.
        if (fadeCor != null)
        {
            StopCoroutine(fadeCor);
        }
        fadeCor = StartCoroutine(IeFadeInOut(toAlpha));
    }

    IEnumerator IeFadeInOut(float toAlpha)
    {
        float nowTime = 0.0f;
        float fadeTime = 0.5f;
        float currentAlpha = cg.alpha;

        while (nowTime < fadeTime)
        {
            // Lerping from the alpha already moved, with a growing t, gives an ease-out curve; the
            // loop stops at 0.5 s and the line after it snaps to the exact target.
            currentAlpha = Mathf.Lerp(currentAlpha, toAlpha, nowTime / fadeTime);
            cg.alpha = currentAlpha;
            nowTime += Time.deltaTime;

            yield return null;
        }

        cg.alpha = toAlpha;

        fadeCor = null;
    }

    public virtual void Init() {}
}
