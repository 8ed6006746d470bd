/*
 * Event bus keyed by integer ids. Listeners register EventData pairs of a GameObject and a
 * callback, and EventPost runs, in registration order, the callbacks whose GameObject still exists
 * and is active in the hierarchy. The Instance getter falls back to a scene search, so it works
 * even before this component's Awake has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventManager : MonoBehaviour
{
    private static EventManager instance;
    public static EventManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = FindObjectOfType<EventManager>();
            }
            return instance;
        }
    }

    private Dictionary<int, List<EventData>> eventDic = new Dictionary<int, List<EventData>>();

    void Awake()
    {
        // A duplicate removes only this component, not its GameObject.
        if (instance != null && instance != this)
        {
            DestroyImmediate(this);
            return;
        }

        instance = this;
    }

    public void AddListener(int eventId, EventData eventData)
    {
        if (eventDic.ContainsKey(eventId))
        {
            // EventData does not override Equals, so this compares references; a new EventData
            // wrapping the same callback is added again.
            if (eventDic[eventId].Contains(eventData))
            {
                return;
            }
            else
            {
                eventDic[eventId].Add(eventData);
            }
        }
        else
        {
            eventDic.Add(eventId, new List<EventData>());
            eventDic[eventId].Add(eventData);
        }
    }

    public void RemoveListner(int eventId, EventData eventData)
    {
        if (!eventDic.ContainsKey(eventId))
        {
            return;
        }

        // Removal also matches by reference, so the caller must pass the same EventData instance
        // it registered.
        if (!eventDic[eventId].Contains(eventData))
        {
            return;
        }

        eventDic[eventId].Remove(eventData);
    }

    public void EventPost(int eventId, Component poster)
    {
        if (!eventDic.ContainsKey(eventId))
        {
            return;
        }

        if (eventDic[eventId].Count < 1)
        {
            return;
        }

        // Count is read again on each step, so listeners added by a callback during the post also
        // run in this pass.
        for(int i = 0; i < eventDic[eventId].Count; i++)
        {
            EventData eventData = eventDic[eventId][i];

            // Unity's null check also catches destroyed GameObjects; their entries are skipped but
            // stay in the list.
            if(eventData.eventListner == null)
            {
                continue;
            }

            if(eventData.eventListner.activeInHierarchy)
            {
                eventData.unityAction(poster);
            }
        }
    }

    public void EventPost(int eventId)
    {
        EventPost(eventId, null);
    }
}

public class EventData
{
    public GameObject eventListner;
    public UnityAction<Component> unityAction;

    public EventData(GameObject listener, UnityAction<Component> action)
    {
        eventListner = listener;
        unityAction = action;
    }
}
