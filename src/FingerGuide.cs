/*
 * A base tutorial pointer that listens on EventManager under eventKey while enabled and stops the
 * current tutorial when that event fires. The listener object is built once in Awake so the same
 * instance can be added and later removed.
 */
using UnityEngine;
using PelranoScripts.UI;

public class FingerGuide : MonoBehaviour
{
    [SerializeField] private int eventKey = 0;
    private EventData stopEvent;

    protected virtual void Awake()
    {
        stopEvent = new EventData(gameObject, (arg0)=>ListenEvent());
    }

    protected virtual void OnEnable()
    {
        // Subclasses that override OnEnable without calling base never register this listener.
        EventManager.Instance.AddListener(eventKey, stopEvent);
    }

    protected virtual void OnDisable()
    {
        if(EventManager.Instance) EventManager.Instance.RemoveListner(eventKey, stopEvent);
    }

    protected void ListenEvent()
    {
        SetActiveFingerFalse();
    }

    public void SetActiveFingerFalse()
    {
        TutorialManager.Instance.StopCurrentTuto();
    }

}
