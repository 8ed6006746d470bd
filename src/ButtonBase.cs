/*
 * Gives a UI element press feedback and click callbacks. Pointer down shrinks transformAnimation
 * toward downSize. Pointer up grows it to upSize and eases it back to 1. Leaving while pressed
 * returns it straight to 1. isDown ties the three handlers together, so up and exit only act after
 * a down, and each handler first stops the running scale coroutine so only one animation drives
 * the scale. A click calls both the action set from code and the inspector event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonBase : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler, IPointerClickHandler
{

    public OnButtonBaseClickEvent onButtonBaseClickEvent;
    /// <summary>
    /// Only one code-set action is kept: SetClickAction replaces any earlier one, and passing null
    /// clears it.
    /// </summary>
    UnityAction action;

    public Transform transformAnimation;
    public float downSize = 0.9f;
    public float upSize = 1.05f;

    private bool isDown = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (isDown)
            return;
        isDown = true;
        StopAllCoroutines();
        StartCoroutine(IeAnim(downSize));
    }



    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isDown)
            return;
        isDown = false;
        StopAllCoroutines();
        StartCoroutine(IeAnim(upSize));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        action?.Invoke();
        onButtonBaseClickEvent?.Invoke();
    }

    public void SetClickAction(UnityAction action)
    {
        this.action = action;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isDown)
            return;
        // Clearing isDown here makes a later pointer up do nothing, so releasing outside the
        // button shows no bounce.
        isDown = false;
        StopAllCoroutines();
        StartCoroutine(IeAnim(1f));
    }

    /// <summary>
    /// Reads the current size from localScale.x and writes it to all three axes. Each frame moves
    /// 30 × deltaTime of the way, and Mathf.Lerp clamps that factor to 1, so below about 30 fps it
    /// jumps straight to the goal. For upSize 1.05 the scale rises to 1.05, snaps there, then the
    /// second loop eases it back to 1. For downSize 0.9 or for 1 the second loop is skipped and the
    /// scale stays put.
    /// </summary>
    IEnumerator IeAnim(float size)
    {
        while (Mathf.Abs(transformAnimation.localScale.x - size) > 0.01f)
        {
            transformAnimation.localScale = Vector3.one * Mathf.Lerp(transformAnimation.localScale.x, size, Time.deltaTime * 30);
            yield return null;
        }
        transformAnimation.localScale = Vector3.one * size;
        while (size > 1.01f && Mathf.Abs(transformAnimation.localScale.x - 1f) > 0.01f)
        {
            transformAnimation.localScale = Vector3.one * Mathf.Lerp(transformAnimation.localScale.x, 1f, Time.deltaTime * 30);
            yield return null;
        }

        if(size > 1.01f) transformAnimation.localScale = Vector3.one;
    }

    [System.Serializable]
    public class OnButtonBaseClickEvent : UnityEvent
    {
        public OnButtonBaseClickEvent() : base() { }
    }
}
