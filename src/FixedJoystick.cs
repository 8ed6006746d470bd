/*
 * A joystick that stays in place. Start records the background's screen position once. Each press
 * or drag turns the pointer's offset from that point into an input vector and moves the handle to
 * match, and release zeroes both.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FixedJoystick : Joystick
{

    Vector2 joystickPosition = Vector2.zero;
    // No camera: on a screen-space overlay canvas a position is already in screen pixels.
    Camera cam = null;

    void Start()
    {
        // This is measured only once, so a background moved after Start would give offsets from a
        // stale centre.
        joystickPosition = RectTransformUtility.WorldToScreenPoint(cam, background.position);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        Vector2 direction = eventData.position - joystickPosition;
        // The radius is half the background width. Offsets past it are normalized to length 1, and
        // smaller ones scale linearly: with width 200, an offset of (50, 0) gives (0.5, 0).
        inputVector = (direction.magnitude > background.sizeDelta.x / 2f) ? direction.normalized : direction / (background.sizeDelta.x / 2f);
        ClampJoystick();
        // The handle sits at the input times the radius, scaled by handleLimit.
        handle.anchoredPosition = (inputVector * background.sizeDelta.x / 2f) * handleLimit;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        inputVector = Vector2.zero;
        handle.anchoredPosition = Vector2.zero;
    }
}
