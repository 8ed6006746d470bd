using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button inside a scroll view. A button takes the pointer, so without this a drag that starts
/// on it would not scroll; the drag is handed on to the ScrollRect above it.
/// </summary>
public class ScrollRectBtn : Button, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private ScrollRect scrollRect;

    protected override void Start()
    {
        base.Start();

        scrollRect = GetComponentInParent<ScrollRect>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (scrollRect != null)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (scrollRect != null)
        {
            scrollRect.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (scrollRect != null)
        {
            scrollRect.OnEndDrag(eventData);
        }
    }
}
