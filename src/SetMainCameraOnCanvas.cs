/*
 * Points a canvas at the main camera when this object awakes.
 */
using UnityEngine;

public class SetMainCameraOnCanvas : MonoBehaviour
{
    [SerializeField]
    Canvas targetCs;

    private void Awake()
    {
        targetCs.worldCamera = Camera.main;
    }
}
