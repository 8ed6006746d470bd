/*
 * Drives the dark backdrop canvas shown during a main drag, using three drag events from
 * EventManager. When a drag starts, it enables the backdrop at alpha 0.8 and starts a coroutine
 * that hides it once no item is being dragged. A drag-destroyed event raises the alpha to full,
 * and a drag-end event hides the backdrop at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewPanelManager : MonoBehaviour
{
    [SerializeField]
    private Canvas blackBackPanel;

    CanvasGroup backPanelCg;

    private void Start()
    {
        // Cached and reused; it is checked each frame until DraggingItem.CurrentDraingItem is
        // null.
        waitUntilDragItemOff = new WaitUntil(() => DraggingItem.CurrentDraingItem == null);
        // blackBackPanel must carry a CanvasGroup, or SetBackAlpha will fail.
        backPanelCg = blackBackPanel.GetComponent<CanvasGroup>();

        EventManager.Instance.AddListener(ConstValue.EventMainDragStart, new EventData(this.gameObject, (poster) =>
        {
            blackBackPanel.enabled = true;
            SetBackAlpha(0.8f);
            // The panel is also hidden here if the dragged item disappears without an end event.
            StartWaitDrag();
        }));

        EventManager.Instance.AddListener(ConstValue.EventDragableItemDestoryedForSure, new EventData(this.gameObject, (poster) =>
        {
            SetBackAlpha(1f);
        }));

        EventManager.Instance.AddListener(ConstValue.EventMainDragEnd, new EventData(this.gameObject, (poster) =>
        {
            blackBackPanel.enabled = false;
        }));
    }

    public void PostClickEvent()
    {
        EventManager.Instance.EventPost(ConstValue.EventClickOther);
    }

    Coroutine waitForDragOffCor;
    WaitUntil waitUntilDragItemOff;
    private void StartWaitDrag()
    {
        // Restarting keeps only one waiter, so repeated drag starts cannot hide the panel early
        // from an older coroutine.
        if (waitForDragOffCor != null)
        {
            StopCoroutine(waitForDragOffCor);
        }
        waitForDragOffCor = StartCoroutine(IeWaitForEndOfDrag());
    }

    IEnumerator IeWaitForEndOfDrag()
    {
        yield return waitUntilDragItemOff;
        blackBackPanel.enabled = false;
    }

    private void SetBackAlpha(float alpha)
    {
        backPanelCg.alpha = alpha;
    }
}
