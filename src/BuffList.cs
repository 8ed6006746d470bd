/*
 * A pooled icon for an active reinforce buff. Init sets the sprite and schedules a return to the
 * pool after the item's lifetime, and ResetLifeTime restarts that countdown. The game-end and
 * forced-end events return it at once, and every return also unparents it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class BuffList : MonoBehaviour, IPoolableObj
{
    GenericObjectPool<BuffList> pool;
    Coroutine pushCor;

    [SerializeField] Image image;

    [HideInInspector]
    public DataIngameItem CurrentData;

    void Start()
    {
        EventData eventData = new EventData(gameObject, delegate(Component arg0)
         {
             Push();
         });

        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, eventData);
        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, eventData);
    }

    /// <summary>
    /// A positive delay runs a countdown coroutine, replacing any pending one; zero or negative
    /// returns it at once. StartCoroutine cannot run on an inactive object, so an inactive icon is
    /// returned immediately.
    /// </summary>
    public void Push(float delay = 0)
    {
        if(delay > 0)
        {
            if (!gameObject.activeInHierarchy)
            {
                PushAndParentNull();
                return;
            }

            if (pushCor != null) StopCoroutine(pushCor);
            pushCor = StartCoroutine(IePush(delay));
        }
        else
        {
            PushAndParentNull();
        }
    }

    void PushAndParentNull()
    {
        pool.Push(this);
        SetParent(null);
    }

    /// <summary>
    /// Counts scaled deltaTime, so the countdown stops at timeScale 0; e.g. a delay of 5 at
    /// timeScale 0.5 takes 10 real seconds.
    /// </summary>
    IEnumerator IePush(float delay)
    {
        float nowTime = 0;

        while(nowTime < delay)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }

        pushCor = null;
        PushAndParentNull();
    }

    public void SetPool(Component pool)
    {
        // Becomes null if the component is not a GenericObjectPool<BuffList>.
        this.pool = (pool as GenericObjectPool<BuffList>);
    }

    public BuffList Init(DataIngameItem data)
    {
        this.CurrentData = data;
        image.sprite = CurrentData.itemSprite;

        Push(CurrentData.lifeTime);

        return this;
    }

    public BuffList ResetLifeTime()
    {
        // Without data there is no lifetime to restart.
        if(CurrentData != null) Push(CurrentData.lifeTime);
        return this;
    }

    public BuffList SetParent(Transform parent)
    {
        transform.SetParent(parent);
        // SetParent keeps world scale by default, which alters localScale. Resetting localScale to
        // one makes the icon take the parent's scale.
        transform.localScale = Vector3.one;

        return this;
    }
}
