/*
 * Base for units that collide and fight, holding HP, attack power and a timed poison state. On a
 * collision the attacker's ColliderTrigger scales its Power by the target's poison level, calls
 * the target's Damaged, then may show a damage number at the midpoint between the two. Setting
 * Max_Hp also refills Current_Hp, so that is how a unit is (re)initialised. Teardown runs from the
 * game-end event through GameEnd and DestroySelf to Push, and Push and SetPool are left empty for
 * pooled subclasses.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 물리력과 폭발 같은 이펙트와 Power Value를 소유함
/// </summary>
public class BaseUnit : MonoBehaviour, IPoolableObj
{
    /// <summary>
    /// Damage multipliers against a poisoned target, indexed by its poison level;
    /// GetPoisonRateByIndex clamps the index.
    /// </summary>
    private readonly float[] poisonRate = { 1.5f, 2f, 2.5f };

    [HideInInspector] public bool isDeadAlready;

    [SerializeField] protected Collider2D colliderItsef;
    [SerializeField] protected LayerMask layerMask;
    private Vector3 detectPos = Vector3.zero;

    private double max_hp;
    protected double current_hp;

    protected double power;

    protected bool isPoisoned;
    private int poisonLevel;
    [SerializeField] protected bool isAbleToTrig = true;

    private float baseEffectScale = 2f;
    private Coroutine poisonCor;


    public bool isNeedToShowDmg;

    /// <summary>
    /// Setting the maximum also refills Current_Hp to it, so assigning Max_Hp doubles as a full
    /// heal when a unit is initialised.
    /// </summary>
    protected double Max_Hp
    {
        get => max_hp;
        set
        {
            max_hp = value;
            Current_Hp = max_hp;
        }
    }

    public virtual double Current_Hp
    {
        get => current_hp;
        set
        {
            current_hp = value;

            if (current_hp > Max_Hp)
                current_hp = Max_Hp;

            // The AND can only clear the dead flag, when HP ends above zero; this setter never
            // sets it, so marking death is left to overriding setters.
            isDeadAlready &= current_hp <= 0;
        }
    }

    public virtual double Power
    {
        get => power;
        set
        {
            power = value;
        }
    }

    public int PoisonLevel => poisonLevel;
    public bool IsPoisoned => isPoisoned;
    public new Transform transform;

    private float GetPoisonRateByIndex(int index)
    {
        // Out-of-range levels are clamped instead of throwing: level -1 uses 1.5 and level 5 uses
        // 2.5.
        index = Mathf.Clamp(index, 0, poisonRate.Length - 1);
        return poisonRate[index];
    }

    public virtual void Poisoned(float duration, int poisonLv)
    {
        // A coroutine cannot be started on an inactive object, so an inactive unit just drops its
        // poison flag.
        if (!gameObject.activeInHierarchy)
        {
            isPoisoned = false;
            return;
        }
        // A new poison replaces level and duration instead of stacking; the stopped coroutine
        // never runs its clear step, so no not-poisoned notice fires in between.
        if (poisonCor != null)
            StopCoroutine(poisonCor);
        poisonCor = StartCoroutine(IePoisoned(duration, poisonLv));
    }

    private IEnumerator IePoisoned(float duration, int poisonLv)
    {
        isPoisoned = true;
        poisonLevel = poisonLv;

        PoisonStateUpdate();

        float nowTime = 0f;
        while (nowTime < duration)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }
        isPoisoned = false;

        PoisonStateUpdate();
    }

    /// <summary>
    /// 독 상태가 변경됨을 통보
    /// </summary>
    protected virtual void PoisonStateUpdate()
    {

    }

    protected virtual void Start()
    {
        // Each unit whose Start has run tears itself down when the in-game-end event is posted.
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(gameObject, (poster) => { GameEnd(); }));
    }

    /// <summary>
    /// 이동 등의 update문 정지
    /// </summary>
    public virtual void GameEnd()
    {
        DestroySelf();
    }

    /// <summary>
    /// 자신을 파괴함 (이펙트 등) (Die 아님)
    /// </summary>
    protected virtual void DestroySelf()
    {
        isPoisoned = false;

        // Push only runs while the object is active, so a unit already back in its pool is not
        // pushed again.
        if (gameObject.activeInHierarchy)
        {
            Push();
        }
    }

    /// <summary>
    /// 피해를 입었을 때
    /// </summary>
    public virtual void Damaged(double damage)
    {
        if (!isDeadAlready)
            Current_Hp -= damage;
    }

    /// <summary>
    /// 회복을 입었을 때
    /// </summary>
    public virtual void Heal(double healAmount)
    {
        Current_Hp += healAmount;

        if (Current_Hp > Max_Hp)
        {
            Current_Hp = Max_Hp;
        }
    }

    /// <summary>
    /// 에디터 반영
    /// </summary>
    protected virtual void OnValidate()
    {
        if (colliderItsef == null)
            colliderItsef = GetComponent<Collider2D>();

        if (transform == null)
            transform = GetComponent<Transform>();
    }

    public void SetTrigger(bool isAbleToTrig)
    {
        this.isAbleToTrig = isAbleToTrig;
    }

    public bool GetIsAbleTrigger()
    {
        return isAbleToTrig;
    }

    public virtual void ColliderTrigger(BaseUnit unit)
    {
        var opponentUnit = unit;

        if (opponentUnit == null)
            return;

        // Only positive Power deals damage, and only to a target not yet dead; e.g. Power 100
        // against a target poisoned at level 1 deals 100 × 2 = 200.
        if (Power > 0 && !opponentUnit.isDeadAlready)
        {
            double damage = Power;
            if (unit.IsPoisoned)
                damage *= GetPoisonRateByIndex(unit.PoisonLevel);

            opponentUnit.Damaged(damage);

            ShowDmgProcess(damage, unit);
        }
    }

    protected virtual void ShowDmgProcess(double dmg, BaseUnit unit)
    {
        if (unit.isNeedToShowDmg)
        {
            // The number appears halfway between the units, e.g. positions (0,0,0) and (2,4,0)
            // give (1,2,0).
            var midPos = (transform.position + unit.transform.position) / 2;
            unit.ShowDamageUI(dmg, midPos);
        }
    }

    public virtual void ShowDamageUI(double damage, Vector3 pos)
    {
        // Damage at or above int.MaxValue shows no number.
        if (damage < int.MaxValue)
        {
            DamageUiManager.Instance.ShowDamageUI(damage, pos);
        }
    }

    public virtual void ShowEffect(int index, int promotionLv, Transform posTrs,float scale = 1f, bool setDirAsHead = true)
    {
        // Both overloads do nothing when damage effects are switched off globally or the index is
        // negative.
        if (!DamageUiManager.Instance.IsNeedToShowDamageEffect)
            return;

        if (index < 0)
        {
            return;
        }

        if (posTrs == null)
            posTrs = transform;

        var effect = NewObjectPoolManager.Instance.GetEffectByIndex(index);
        effect.SetSpriteIndex(promotionLv);
        effect.SetPosition(posTrs.transform.position);
        // baseEffectScale doubles the requested size, so scale 1 gives a uniform scale of 2.
        effect.SetScale(Vector3.one* scale * baseEffectScale);
        // Points the effect along the anchor's up vector, or world up when setDirAsHead is false.
        effect.LookAt(setDirAsHead? posTrs.up : Vector3.up);
    }

    public virtual void ShowEffect(int index, int promotionLv, Vector3 pos, Vector3 dir, float scale = 1f)
    {
        if (!DamageUiManager.Instance.IsNeedToShowDamageEffect)
            return;

        if (index < 0)
        {
            return;
        }

        var effect = NewObjectPoolManager.Instance.GetEffectByIndex(index);
        effect.SetSpriteIndex(promotionLv);
        effect.SetPosition(pos);
        effect.SetScale(Vector3.one * scale * baseEffectScale);
        effect.LookAt(dir);
    }

    public virtual void SetPool(Component pool)
    {

    }

    public virtual void Push(float delay = 0f)
    {

    }
}
