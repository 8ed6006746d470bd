/*
 * Base for pooled bullets linked to an equipped item. ShootTo places and orients the bullet and
 * snapshots the item's power. It sets sprites from the promotion level, can wait parented to the
 * item for shootDelay, then starts a lifetime counter and a move coroutine. Movement goes
 * straight, or toward where a target stood, until the bullet leaves the visible area, deactivates
 * or outlives data.lifeTime. PushBullet then runs the matching die or timeout hook and returns the
 * bullet to its pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BaseBullet : MonoBehaviour, IPoolableObj
{
    #region EnumDefine
    public enum EBulletState
    {
        Dead,
        OutOfTime,
        Etc
    }
    #endregion

    #region field
    [SerializeField] protected SpriteByIndex[] bulletSpriteGroups;
    public void SetBulletSpriteGroups(SpriteByIndex spriteByIndex)
    {
        // With no groups yet, a one-element array is created.
        if(bulletSpriteGroups == null || bulletSpriteGroups.Length == 0)
        {
            var newGroup = new List<SpriteByIndex>();
            newGroup.Add(spriteByIndex);

            this.bulletSpriteGroups = newGroup.ToArray();
            return;
        }

        // Otherwise earlier groups are discarded; the array ends up holding only the new group.
        var list = bulletSpriteGroups.ToList();
        list.Clear();

        list.Add(spriteByIndex);

        this.bulletSpriteGroups = list.ToArray();
    }


    [Space]
    public int bulletEffectIndex;
    [Space]
    [SerializeField] protected DataBullet data;
    public DataBullet BulletData { get { return data; } }
    
    public EquipableItem linkedItem;
    public Vector3 currentDir;
    /// <summary>
    /// Hides Component.transform; OnValidate fills it from GetComponent when it is empty.
    /// </summary>
    public Transform transform;
    public IngameBullet linkedIngameBullet;

    [SerializeField] protected bool isNeedSetParent;
    public bool IsNeedSetParent { get { return isNeedSetParent; } }

    [SerializeField] protected float shootDelay;

    public double AttackPower
    {
        get
        {
            // Finite powers pass through; positive infinity is capped to double.MaxValue.
            return System.Math.Min(this.linkedItem.GetItemData().GetCurrentPower(), double.MaxValue);
        }
    }

    /// <summary>
    /// Power snapshot taken in InitBullet for each shot.
    /// </summary>
    public double AttackPowerOnGame;

    float currentLifeTime;

    Coroutine moveByVectorCor;
    Coroutine moveByTrsCor;

    /// <summary>
    /// Set by SetNoDelay to skip shootDelay; InitWhenDie clears it.
    /// </summary>
    bool isNeedToForceNoDelay;

    BulletPool pool;
    #endregion

    void OnValidate()
    {
        if (transform == null) transform = GetComponent<Transform>();
        if (linkedIngameBullet == null) linkedIngameBullet = GetComponent<IngameBullet>();
    }

    protected virtual void Start()
    {
        // A push-bullet event clears every bullet without die or timeout actions.
        EventManager.Instance.AddListener(ConstValue.EventPushBullet, new EventData(gameObject, delegate (Component poster) 
        {
            this.PushBullet(EBulletState.Etc);
        }));
    }
    #region method
    public DataBullet GetBulletData() { return this.data; }

    public virtual void ShootTo(Vector2 shootDir, Vector2 shootFrom)
    {
        // Coroutines cannot start on an inactive object.
        if (!gameObject.activeInHierarchy) return;

        StartCoroutine(IeShootTo(shootDir, shootFrom));
    }

    protected virtual IEnumerator IeShootTo(Vector2 shootDir, Vector2 shootFrom)
    {
        InitBullet(shootFrom, shootDir);

        // During the delay the bullet rides under the item. isNeedSetParent is set so that the
        // move coroutine and PushBullet detach it later.
        if(shootDelay > 0 && !isNeedToForceNoDelay)
        {
            this.isNeedSetParent = true;
            transform.SetParent(linkedItem.transform);
            float nowTime = 0;

            while(nowTime < shootDelay)
            {
                nowTime += Time.deltaTime;
                yield return null;
            }
        }

        // The lifetime counter starts only after any delay.
        StartCoroutine(IeBulletLifeCheck());
        moveByVectorCor = StartCoroutine(IeMoveTo(shootDir));
    }

    protected void SetNoDelay()
    {
        isNeedToForceNoDelay = true;
    }

    protected virtual void InitBullet(Vector3 startPos, Vector3 dir)
    {
        if (isNeedSetParent)
        {
            transform.SetParent(linkedItem.transform);
        }

        transform.position = startPos;
        transform.up = dir;

        // Hidden weapons take the promotion level from the tank data, others from their item data.
        int promoIndex = linkedItem.IsHiddenWeapon ?
            TankManager.Instance.TankData.promotionLevelCheckSimulation :
            linkedItem.GetItemData().promotionLevelCheckSimulation;

        currentLifeTime = 0;
        // Resets per-shot state left over from this pooled instance's previous use.
        extraSpeed = 1;
        AttackPowerOnGame = AttackPower;
        SetBulletScale();

        if (bulletSpriteGroups != null)
        {
            for (int i = 0; i < bulletSpriteGroups.Length; i++)
            {
                var spriteBysIndex = bulletSpriteGroups[i];
                spriteBysIndex.SetIndex(promoIndex);
                if (spriteBysIndex.isNeedSetSpriteWhenInit) spriteBysIndex.SetSpriteWithInitFrame();
            }
        }
    }

    protected virtual void ChangeTarget(Transform moveTo)
    {
        if (!gameObject.activeInHierarchy) return;

        // A target replaces the running moves with one aimed at the target's position; a null
        // target resumes straight flight along the current facing.
        if (moveTo != null)
        {
            StopCoroutine(moveByVectorCor);
            if (moveByTrsCor != null) StopCoroutine(moveByTrsCor);
            moveByTrsCor = StartCoroutine(IeMoveTo(moveTo));
        }
        else
        {
            if (moveByTrsCor != null) StopCoroutine(moveByTrsCor);
            StopCoroutine(moveByVectorCor);
            moveByVectorCor = StartCoroutine(IeMoveTo(transform.up));
        }
    }


    protected virtual IEnumerator IeMoveTo(Transform moveTo)
    {
        // A speed of zero or less exits without pushing the bullet, unlike the vector version,
        // which waits out its life.
        if (data.moveSpeed <= 0) yield break;

        if (isNeedSetParent)
        {
            transform.SetParent(null);
        }

        // The direction is computed once and normalized, so the bullet does not follow a target
        // that moves.
        Vector3 dir = (moveTo.transform.position - transform.position).normalized;
        currentDir = dir;

        while (isBulletAlive())
        {
            transform.position += dir * data.moveSpeed * Time.deltaTime *extraSpeed;

            yield return null;
        }

        this.PushBullet(EBulletState.OutOfTime);
    }
    protected virtual IEnumerator IeMoveTo(Vector3 moveTo)
    {
        if (data.moveSpeed <= 0)
        {
            while (isBulletAlive())
            {
                yield return null;
            }

            this.PushBullet(EBulletState.OutOfTime);
            yield break;
        }

        if (isNeedSetParent)
        {
            // While parented the bullet's facing follows the item, so that facing replaces the
            // passed direction.
            moveTo = transform.up;
            transform.SetParent(null);
        }

        // Not normalized: e.g. a direction of length 2 at moveSpeed 3 covers 6 units per second,
        // times extraSpeed.
        Vector3 dir = moveTo;

        while (isBulletAlive())
        {
            transform.position += dir * data.moveSpeed * Time.deltaTime * extraSpeed;
            
            yield return null;
        }

        this.PushBullet(EBulletState.OutOfTime);
    }

    public float extraSpeed = 1;
    private float baseScale = 1;

    public virtual void PushBullet(EBulletState state)
    {
        // Detaching comes before the active check, so even an inactive bullet leaves the item's
        // hierarchy.
        if (isNeedSetParent)
            transform.SetParent(null);

        // An inactive bullet counts as already pushed, so the hooks and pool push run once.
        if (!gameObject.activeInHierarchy) return;

        // Etc runs neither hook.
        switch (state)
        {
            case EBulletState.Dead:
                ActionWhenDie();
                break;
            case EBulletState.OutOfTime:
                ActionWhenOutOfTime();
                break;
        }

        InitWhenDie();

        Push();
    }

    public virtual void TriggerCol()
    {
        // Credits the item's power read at hit time to this game's damage total.
        if (linkedItem != null)
            linkedItem.TotalDamageFromCurrentGame += AttackPower;
    }

    protected virtual void InitWhenDie()
    {
        isNeedToForceNoDelay = false;
    }

    protected virtual void ActionWhenDie() { }

    protected virtual void ActionWhenOutOfTime() { }

    #region time state check
    protected virtual bool isBulletAlive()
    {
        // Leaving the visible area ends the bullet whatever its lifetime; with no TankManager
        // every position counts as inside.
        if (!IsBulletInArea) return false;

        if (data.lifeTime < 0)
        {
            return gameObject.activeInHierarchy == true;
        }
        else
        {
            // E.g. with lifeTime 2, the bullet lives while the counter is below 2.
            return gameObject.activeInHierarchy == true && data.lifeTime > currentLifeTime;
        }
    }

    bool IsBulletInArea {
        get
        {
            return !TankManager.Instance || TankManager.Instance.CheckVisiable(transform.position);
        }
    }

    protected virtual IEnumerator IeBulletLifeCheck()
    {
        if (data.lifeTime < 0) yield break;

        // The counter uses scaled time and stops when the object deactivates.
        while (gameObject.activeInHierarchy)
        {
            currentLifeTime += Time.deltaTime;
            yield return null;
        }
    }
    #endregion

    public virtual void SetBulletScale(float scale = 1f)
    {
        // baseScale is never reassigned in this class, so the argument sets the size directly.
        transform.localScale = Vector3.one * scale * baseScale;
    }

    public virtual void LookAt(Vector3 target)
    {
        transform.up = target;
    }

    public void SetPool(Component pool)
    {
        this.pool = (pool as BulletPool);
    }

    public void Push(float delay = 0)
    {
        // The delay is ignored; the bullet returns to its pool at once.
        this.pool.Push(this);
    }
    #endregion
}

/// <summary>
/// 총알의 기본 실질 능력치에 관한 정보
/// </summary>
[System.Serializable]
public class DataBullet
{
    public int bulletIndex;
    public bool isThroughable;
    public int attackPower = 1;
    public float moveSpeed = 1;
    public float lifeTime = -1;    //-1을 표시하면 무한 수명
}
