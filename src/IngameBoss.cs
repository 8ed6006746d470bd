/*
 * Boss enemy that keeps its HP bar in the in-game UI, takes HP, damage and coin reward from the
 * stage table, and returns itself to a BossPool. The Current_Hp setter drives both the bar and
 * death: the first drop to zero or below marks it dead, posts the boss-destroyed event and starts
 * teardown.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameBoss : IngameEnemy
{
    public int rewardDia;

    [HideInInspector] public Image hpFillImage;
    [HideInInspector] public NewInGameUIManager uiManager;

    private BossPool bossPool;

    public override double Current_Hp
    {
        get => current_hp;
        set
        {
            current_hp = value;

            if (current_hp > Max_Hp)
            {
                current_hp = Max_Hp;
            }

            // A positive value clears the dead flag, so refilling HP through Max_Hp on Init
            // revives a pooled boss.
            if(current_hp > 0)
            {
                isDeadAlready = false;
            }

            if (uiManager != null)
            {
                uiManager.EnemyView.UpdateUI(current_hp, Max_Hp, uiManager.bossColor);
            }

            // The dead flag makes this branch run once per death, however many hits land
            // afterwards.
            if (current_hp <= 0 && !isDeadAlready)
            {
                isDeadAlready = true;

                EventManager.Instance.EventPost(ConstValue.EventBossDestory, this);

                // Calls the bool overload of DestroySelf, not the parameterless override below.
                DestroySelf(true);
            }
        }
    }

    public override void ColliderTrigger(BaseUnit unit)
    {
        if (isDeadAlready)
            return;

        AudioManager.Instance.PlaySfxByIndex(4);

        base.ColliderTrigger(unit);
    }

    public override void Init(int stage_index)
    {
        isThroughable = true;
        // Runs before Max_Hp is set so uiManager exists when the Current_Hp setter updates the
        // bar.
        ShowHpView();
        IsAlreadyStartDestroy = false;

        move_speed = firstMoveSpeed;

        Stage t_stage = MonsterSpawnManager.Instance.GetStageDataByIndex(stage_index);

        Max_Hp = t_stage.boss_Hp;
        Power = t_stage.boss_Dmg;
        rewardCoin = t_stage.boss_RewardCoin;

        MoveByTrs(MonsterSpawnManager.Instance.GetNearTargetTrs(transform));

        if (uiManager != null)
        {
            uiManager.EnemyView.UpdateUI(Current_Hp, Max_Hp, uiManager.bossColor);
        }
    }

    public override void KnockBack(Vector3 forceFrom, float knockBackForce)
    {
        // Bosses take a tenth of the knockback, e.g. 50 becomes 5.
        knockBackForce *= 0.1f;
        
        base.KnockBack(forceFrom, knockBackForce);
    }

    void ShowHpView()
    {
        uiManager = NewInGameUIManager.Instance;
        uiManager.PlayBossTextAnim(true);
    }

    protected override void DestroySelf()
    {
        if (gameObject.activeInHierarchy)
        {
            ShowEffect(4, 0, transform);
        }

        CameraController.Instance.ShakeEffect(1.5f);
        AudioManager.Instance.PlaySfxByIndex(3);

        base.DestroySelf();
    }

    public override void Slow(float slowRate, float duration)
    {
        // Rates below 0.8 are raised to 0.8, e.g. 0.3 becomes 0.8.
        slowRate = Mathf.Max(slowRate, 0.8f);
        base.Slow(slowRate, duration);
    }

    public override void SetPool(Component pool)
    {
        bossPool = pool as BossPool;
    }

    public override void Push(float delay = 0)
    {
        // SetPool must have stored a BossPool first, since bossPool is used directly.
        bossPool.Push(this);

    }
}
