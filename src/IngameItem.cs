/*
 * Pickup that shows its data's sprite and idles until the tank's collider touches it or
 * data.lifeTime runs out. A touch sets hasTriggered, plays the triggered animation and a sound,
 * and hands data to BuffView. A timeout sets hasDestroyed and plays the destroy animation. Either
 * flag blocks further touches until Init clears both for pooled reuse. Both in-game end events
 * push it back to its pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IngameItem : MonoBehaviour, IPoolableObj
{
    public DataIngameItem data;
    [SerializeField] Animator anim;
    [SerializeField] SpriteRenderer itemSr;
    [SerializeField] SpriteRenderer shadowSr;

    const string DestroyAnimKey = "Destory";
    const string TriggeredAnimKey = "Triggered";
    const string IdleAnimKey = "IngameItemIdle";

    bool hasTriggered = false;
    bool hasDestroyed = false;
    Coroutine lifeTimeCor;

    const string colorForm = "<color={0}>{1}</color>";
    /// <summary>
    /// Indexed by (int)data.type: {0} is the item info text and {1} the value.
    /// </summary>
    readonly string[] effectStringFoms = new string[]
    {    
        "{1}% {0}", //  BUFF_BASE_DAMAGE = 0,       증진당 감소 '%'
        "{0}",  //    BUFF_RETRIEVAL_DIA = 1,       수집 '금액'
        "{1} {0}", //      BUFF_FORCE_RATE_BASE = 2,  증진당 '금액' 증진
        "{1}% {0}", //      BUFF_BASE_MOVE_SPEED_RATE = 3,   증진당 증가 '%'        
    };

    /// <summary>
    /// Editor-only autofill: child 0 holds the item sprite and child 1 the shadow.
    /// </summary>
    private void OnValidate()
    {
        if(anim == null)
        {
            anim = GetComponent<Animator>();
        }
        if (itemSr == null)
        {
            itemSr = transform.GetChild(0).GetComponent<SpriteRenderer>();
        }
        if (shadowSr == null)
        {
            shadowSr = transform.GetChild(1).GetComponent<SpriteRenderer>();
        }
    }
    private void Start()
    {
        // One listener object is registered for both the normal and the forced end event.
        EventData poolData = new EventData(gameObject, arg0 => Push());
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, poolData);
        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, poolData);
    }
    public virtual void Init(Vector3 pos)
    {
        // The shadow uses the same sprite as the item.
        itemSr.sprite = shadowSr.sprite = data.itemSprite;
        transform.position = pos;
        hasTriggered = false;
        hasDestroyed = false;
        anim.Play(IdleAnimKey);
        CheckLifeTime(data.lifeTime);
    }
    void CheckLifeTime(float lifeTime)
    {
        if (lifeTimeCor != null)
        {
            StopCoroutine(lifeTimeCor);
        }
        lifeTimeCor = StartCoroutine(IeCheckLifeTime(lifeTime));
    }
    IEnumerator IeCheckLifeTime(float lifeTime)
    {
        float nowTime = 0;   
        // Ends early once the item is triggered, and then the destroy animation is skipped.
        while(nowTime < lifeTime && !hasTriggered)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }
        lifeTimeCor = null;
        if (hasTriggered)
        {
            yield break;
        }
        OnOutOfLifeTime();
    }
    protected virtual void OnOutOfLifeTime()
    {
        hasDestroyed = true;
        anim.Play(DestroyAnimKey);
    }     
    void OnEffect ()
    {
        // For example, with the format "{1}% {0}", info "Damage" and value 10, the text is "10%
        // Damage", then wrapped in the colour tag with data.colorKey.
        string effectString =
            string.Format(effectStringFoms[(int) data.type],
            data.ItemInfo, data.value);
        DamageUiManager.Instance.ShowTextUI(string.Format(colorForm, data.colorKey, effectString), transform.position);
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(hasTriggered || hasDestroyed)
        {
            return;
        }
        // Only the player tank's own collider counts; anything else touching the item is ignored.
        if (collision != IngameTank.Instance.collider2D)
        {
            return;
        }        
        OnTriggered();
    }    
    protected virtual void OnTriggered ()
    {
        hasTriggered = true;
        anim.Play(TriggeredAnimKey);
        AudioManager.Instance.PlaySfxByIndex(18);
        BuffView.Instance.Add(data);
    }
    GenericObjectPool<IngameItem> pool;
    public void SetPool(Component pool)
    {
        this.pool = pool as GenericObjectPool<IngameItem>;
    }

    public void Push(float delay = 0)
    {
        pool.Push(this);
    }
}
