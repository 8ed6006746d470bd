// Replacement for the Joystick Pack's base class (Joystick), written from what FixedJoystick,
// FloatingJoystick and the two example players in src/ call. The pointer's offset from the
// background's screen position, over half the background's size, is the input (length at most 1);
// the handle follows it.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [Header("Options")]
    [Range(0f, 2f)] public float handleLimit = 1f;

    [Header("Components")]
    public RectTransform background;
    public RectTransform handle;

    protected Vector2 inputVector = Vector2.zero;

    public float Horizontal
    {
        get
        {
            return inputVector.x;
        }
    }

    public float Vertical
    {
        get
        {
            return inputVector.y;
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        // Half the background's size (sizeDelta, as the derived joysticks read it).
        Vector2 half = background.sizeDelta / 2f;
        Vector2 center = RectTransformUtility.WorldToScreenPoint(null, background.position);
        Vector2 direction = eventData.position - center;
        inputVector = new Vector2(half.x != 0f ? direction.x / half.x : 0f, half.y != 0f ? direction.y / half.y : 0f);
        ClampJoystick();
        handle.anchoredPosition = new Vector2(inputVector.x * half.x, inputVector.y * half.y) * handleLimit;
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        inputVector = Vector2.zero;
        handle.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Keeps the input inside the unit circle.
    /// </summary>
    protected void ClampJoystick()
    {
        if (inputVector.magnitude > 1f)
        {
            inputVector = inputVector.normalized;
        }
    }
}
