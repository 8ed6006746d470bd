/*
 * An item of a SwiperWrapper carousel that scales up when selected and back down otherwise. Init
 * must run first, because it finds the wrapper and records the sibling index that clicks compare
 * against CurrentIndex. SetSelect restarts an animation toward a scale of 1 or toward
 * listNormalSize. A click on the current item calls ClickSelected; a click on any other item calls
 * Go with this item's index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace AlsaVo
{
    [RequireComponent(typeof(CanvasGroup))]
    public class SwiperList : MonoBehaviour, IPointerClickHandler
    {
        CanvasGroup canvasGroup;

        float size = 0.8f;
        int siblingIndex;
        SwiperWrapper swiperWrapper;


        public void Init(float size)
        {
            canvasGroup = GetComponent<CanvasGroup>();
            swiperWrapper = GetComponentInParent<SwiperWrapper>();
            this.size = size;
            // Read only once, so moving the item among its siblings later leaves this index stale.
            siblingIndex = transform.GetSiblingIndex();
            transform.localScale = Vector3.one * size;
            if (swiperWrapper.listNormalAlpha < 1)
            {
                canvasGroup.alpha = swiperWrapper.listNormalAlpha;
            }
        }

        public void SetSelect(bool isSelected)
        {
            // Stopping any running animation first keeps two animations from writing the scale at
            // the same time.
            StopAllCoroutines();
            StartCoroutine(Anim(isSelected));
        }

        IEnumerator Anim(bool isSelected)
        {
            float prev = this.transform.localScale.x;
            float next = swiperWrapper.listNormalSize;
            if (isSelected)
            {
                next = 1f;
            }
            // Alpha switches at once rather than animating, and only when the wrapper's normal
            // alpha is below 1.
            if (swiperWrapper.listNormalAlpha < 1)
            {
                if (isSelected)
                {
                    canvasGroup.alpha = 1;
                }
                else
                {
                    canvasGroup.alpha = swiperWrapper.listNormalAlpha;
                }
            }
            if (prev < next)
            {
                // Each frame closes deltaTime * 10 of the remaining gap, about 0.17 at 60 fps, so
                // a scale of 0.8 heading for 1 reaches about 0.833 after one frame. The loop stops
                // within 0.01 of the target, and the final line snaps the scale to it.
                while (prev < next - 0.01f)
                {
                    prev = Mathf.Lerp(prev, next, Time.deltaTime * 10);
                    this.transform.localScale = Vector3.one * prev;
                    yield return null;
                }
            }
            else
            {
                while (prev - 0.01f > next)
                {
                    prev = Mathf.Lerp(prev, next, Time.deltaTime * 10);
                    this.transform.localScale = Vector3.one * prev;
                    yield return null;
                }
            }

            this.transform.localScale = Vector3.one * next;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (siblingIndex == swiperWrapper.CurrentIndex)
            {
                swiperWrapper.ClickSelected();
            }
            else
            {
                swiperWrapper.Go(siblingIndex);
            }
        }
    }
}
