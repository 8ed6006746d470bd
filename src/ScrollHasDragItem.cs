/*
 * Turns off vertical scrolling on the ScrollRect when the main drag-start event is posted and
 * turns it back on at drag-end. OnValidate fills a missing ScrollRect reference from this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollHasDragItem : MonoBehaviour
{
    [SerializeField] private ScrollRect scrollRect;

    void OnValidate()
    {
        if(scrollRect == null){
            scrollRect = GetComponent<ScrollRect>();
        }
    }

    void Start()
    {
        // Both listeners register with this gameObject as their owner.
        EventManager.Instance.AddListener(ConstValue.EventMainDragStart, new EventData(gameObject, (poster) => {
            scrollRect.vertical = false;
        }));
        EventManager.Instance.AddListener(ConstValue.EventMainDragEnd, new EventData(gameObject, (poster) => {
            scrollRect.vertical = true;
        }));
    }
}
