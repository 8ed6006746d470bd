/*
 * Applies one setting at a time to every canvas or canvas group assigned in the Inspector:
 * enabling the canvases, toggling raycast blocking on the groups, or setting the groups' alpha.
 */
using UnityEngine;

public class AllCanvasManager : MonoBehaviour
{
    [SerializeField]
    Canvas[] controllingCanvas;

    [SerializeField]
    CanvasGroup[] controllingCanvasGroup;

    public void SetEnableCanvases(bool isOn)
    {
        foreach(Canvas canvas in controllingCanvas)
        {
            canvas.enabled = isOn;
        }
    }

    public void SetBlockRayCast(bool isBlock)
    {
        foreach(CanvasGroup cg in controllingCanvasGroup)
        {
            cg.blocksRaycasts = isBlock;
        }
    }

    public void SetCanvasGroupsAlpa(float alpa)
    {
        foreach(CanvasGroup cg in controllingCanvasGroup)
        {
            cg.alpha = alpa;
        }
    }
}
