/*
 * A string-keyed event hub singleton. Listeners are combined into one multicast delegate per event
 * name, and EventPost calls that delegate with the poster. Once disabled, it clears every handler
 * and sets a static flag that makes Instance return null from then on.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObserverManager : MonoBehaviour
{
    public delegate void EventHandler(string eventName, Component eventPoster = null);

    Dictionary<string, EventHandler> eventHandlerDic = new Dictionary<string, EventHandler>();

    private static ObserverManager instance;

    /// <summary>
    /// Static, so the flag outlives the instance; nothing in this class resets it to false.
    /// </summary>
    private static bool isHasBeenDestroy;
    public static ObserverManager Instance
    {
        get
        {
            if (isHasBeenDestroy)
            {
                return null;
            }

            if (instance == null)
            {
                // A fresh object registers itself through InstanceInit; if another instance
                // already exists, the new object is destroyed.
                var obj = new GameObject("ObserverManager", typeof(ObserverManager));
                var comp = obj.GetComponent<ObserverManager>();
                comp.InstanceInit();
                return comp;
            }
            
            return instance;
        }
    }

    public void InstanceInit()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    public void AddListener(string eventName, EventHandler handlingEvent)
    {
        if (!eventHandlerDic.ContainsKey(eventName))
        {
            // Each chain starts with a no-op handler, so it never becomes null when every real
            // listener is removed, and Invoke below cannot throw for that reason.
            EventHandler handler = DefaultEventHandler;
            eventHandlerDic.Add(eventName, handler);
            eventHandlerDic[eventName] += handlingEvent;
            return;
        }
        // Adding the same handler twice makes it run twice per post.
        eventHandlerDic[eventName] += handlingEvent;
    }

    private void DefaultEventHandler(string eventName, Component eventPoster = null)
    {

    }

    public void RemoveListener(string eventName, EventHandler handlingEvent)
    {
        if (!eventHandlerDic.ContainsKey(eventName))
        {
            return;
        }

        if (handlingEvent != null)
        {
            // Removes one occurrence of the handler; removing one that was never added does
            // nothing.
            eventHandlerDic[eventName] -= handlingEvent;
        }
    }

    public void EventPost(string eventName, Component eventPoster = null)
    {
        if (!eventHandlerDic.ContainsKey(eventName))
        {
            return;
        }
        // Posting a name that was never registered, or was removed with RemoveEvent, is ignored.
        eventHandlerDic[eventName].Invoke(eventName, eventPoster);
    }

    public void RemoveEvent(string eventName)
    {
        if (!eventHandlerDic.ContainsKey(eventName))
        {
            return;
        }
        // Drops the whole chain, including every listener added under this name.
        eventHandlerDic.Remove(eventName);
    }

    private void OnDisable()
    {
        eventHandlerDic.Clear();
        // Disabling the object, not only destroying it, sets this flag and turns Instance into
        // null for good.
        isHasBeenDestroy = true;
    }

    //For using from inspector

    public void EventPostFromInspector(string eventName)
    {
        EventPost(eventName, null);
    }
}
