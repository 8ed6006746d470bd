/*
 * On each enable, gives a screen-space-camera Canvas that has no camera the main camera, leaving
 * any camera already assigned in place.
 */
using UnityEngine;

public class FindMainCameraToCanvas : MonoBehaviour
{
    private Canvas cs;
    void OnEnable()
    {
        cs = GetComponent<Canvas>();
        if (cs != null)
        {
            if (cs.renderMode.Equals(RenderMode.ScreenSpaceCamera) && cs.worldCamera == null)
            {
                cs.worldCamera = Camera.main;
            }
        }
    }
}
