/*
 * Walking enemy with five times the stage HP that drops a random pooled item when destroyed by a
 * hit. A coroutine restarted on each Init counts its time alive, and the HP setter uses that time
 * to block damage for its first second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IngameBoxEnemy : IngameWalkEnemy
{
    float currentLifeTime;
    Coroutine lifeTimeCheckCor;
    public override double Current_Hp { get => base.Current_Hp; set {
            // Damage is ignored during its first second alive; the refill to full HP is not.
            if (currentLifeTime > 1 || value >= Max_Hp)
            {
                base.Current_Hp = value;
            } }
    }
    public override void DestroySelf(bool IsDestroyByHit)
    {
        if (IsDestroyByHit)
        {
            MakeBox();
        }
        base.DestroySelf(IsDestroyByHit);
    }
    void MakeBox ()
    {
        IngameItem ingameItem;
        // Below 10 RewardDia every item kind can drop; otherwise the last kind is excluded,
        // because Random.Range's int maximum is exclusive, e.g. 4 kinds give 0–3 or 0–2.
        if(CoinCalculator.Instance.RewardDia < 10)
        {
            ingameItem = NewObjectPoolManager.Instance.GetIngameItemByIndex(Random.Range(0, NewObjectPoolManager.Instance.IngameItemKindCount));
        }
        else
        {
            ingameItem = NewObjectPoolManager.Instance.GetIngameItemByIndex(Random.Range(0, NewObjectPoolManager.Instance.IngameItemKindCount - 1));
        }
        ingameItem.Init(transform.position);       
    }
    public override void Init(int stage_index)
    {
        base.Init(stage_index);
        // Applied after base.Init, so the stage-based HP is multiplied, e.g. 40 becomes 200.
        Max_Hp *= 5;
        LifeTimeCheck();
    }
    void LifeTimeCheck()
    {
        // A coroutine cannot be started on an inactive object, so an inactive box gets no lifetime
        // count.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (lifeTimeCheckCor != null)
        {
            StopCoroutine(lifeTimeCheckCor);
        }
        lifeTimeCheckCor = StartCoroutine(IeCheckLifeTime());
    }
    IEnumerator IeCheckLifeTime ()
    {
        // Reset here, so a pooled box gets a fresh one-second shield on each Init.
        currentLifeTime = 0;
        while (gameObject.activeInHierarchy)
        {
            currentLifeTime += Time.deltaTime;
            yield return null;            
        }
        lifeTimeCheckCor = null;
    }
}
