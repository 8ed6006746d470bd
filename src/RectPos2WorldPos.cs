/*
 * Copies its RectTransform's world position and anchored position into public fields every frame
 * for reading or inspection.
 */
using UnityEngine;

public class RectPos2WorldPos : MonoBehaviour
{
    public Vector3 RectPos;
    public Vector3 AnchorPos;
    [SerializeField] RectTransform rectTrs;

    void OnValidate()
    {
        if(rectTrs == null)
        {
            rectTrs = GetComponent<RectTransform>();
        }
    }
    private void Update()
    {
        RectPos = rectTrs.position;
        AnchorPos = rectTrs.anchoredPosition;
    }
}
