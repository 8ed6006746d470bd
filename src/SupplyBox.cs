/*
 * A destructible supply box with 1000 HP that adds 2000 coins to the game reward a little over
 * once a second while alive, destroys any non-boss enemy that touches it, and mirrors its HP on a
 * scaled bar. Its removal goes through the supplier manager, which ends the game when no box is
 * left.
 */
using System.Collections;
using UnityEngine;

public class SupplyBox : BaseUnit
{
    [SerializeField]
    SpriteRenderer boxSr;
    [SerializeField]
    Transform hpTrs;

    [SerializeField]
    Animator anim;

    Collider2D lastCol;

    const string hitKey = "SupplyBoxHit";
    const string deadKey = "Dead";
    const string createCoinKey = "Coin";
    const string uiOrder = "UI";
    const string defaultOrder = "Default";

    Vector3 hpBaseV = new Vector3(0, 1, 1);

    Vector3 controlHp = Vector3.right;

    public override double Current_Hp
    {
        get
        {
            return base.Current_Hp;
        }

        set
        {
            // The first drop to zero or below starts the death animation and clamps HP to zero.
            if (value <= 0 && !isDeadAlready)
            {
                anim.SetBool(deadKey, true);
                value = 0;
            }
            value = System.Math.Min(value, double.MaxValue);
            base.Current_Hp = value;
            // Bar x scale is the HP ratio added to a base of (0,1,1); for example, 500 of 1000 HP
            // gives (0.5,1,1).
            hpTrs.localScale = Vector3.right * (float)(Current_Hp / Max_Hp) + hpBaseV;
        }
    }

    public void Init(Vector3 pos)
    {
        anim.SetBool(deadKey, false);
        // Max_Hp is assigned first, so the setter computes the bar against a valid maximum.
        Current_Hp = Max_Hp = 1000;
        isDeadAlready = false;
        transform.position = pos;
        StartCoroutine(IeAddCoin());
    }

    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        BaseUnit other = collision.GetComponent<BaseUnit>();
        if (other != null)
        {
            // Both sides are told about the contact: the other unit reacts to the box, and the box
            // reacts to it.
            other.ColliderTrigger(this);

            anim.Play(hitKey);
            ColliderTrigger(other);
        }
        lastCol = collision;
    }
    /// <summary>
    /// Any non-boss enemy touching the box is destroyed.
    /// </summary>
    public override void ColliderTrigger(BaseUnit unit)
    {
        if (unit is IngameEnemy && !(unit is IngameBoss))
        {
            (unit as IngameEnemy).DestroySelf(false);
        }
    }

    public void SetActiveFalse()
    {
        SupplierManager.Instance.Remove(this);
        Destroy(gameObject);
    }
    void SetUIOrder()
    {
        boxSr.sortingLayerName = uiOrder;
    }
    void SetDefaultOrder()
    {
        boxSr.sortingLayerName = defaultOrder;
    }

    IEnumerator IeAddCoin()
    {
        float nowTime = 0;
        float maxTime = 1;
        while(Current_Hp > 0)
        {
            if(nowTime > maxTime)
            {
                CoinCalculator.Instance.RewardCoinFromGame += 2000;
                anim.SetTrigger(createCoinKey);
                nowTime = 0;
            }
            nowTime += Time.deltaTime;
            yield return null;
        }
    }
}
