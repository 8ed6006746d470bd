/*
 * Holds the player's tank as one static instance whose hp drives the in-game UI and the game-over
 * flow. Setting Current_Hp clamps it and posts a damaged event while hp is below max during play.
 * At zero, the setter posts the split event and then, if hp is still zero, marks the tank dead and
 * posts the end and destroy events. StartIngame runs on the game-start event and resets the death
 * flags and max hp. Trigger contacts make both units react, which removes a non-throughable enemy
 * without a reward.
 */
using UnityEngine;

public class IngameTank : BaseUnit
{
    static IngameTank instance;
    public static IngameTank Instance
    {
        get
        {
            return instance;
        }
    }
    public Collider2D collider2D
    {
        get
        {
            return colliderItsef;
        }
    }
    bool isAlreadySplit;

    public override double Current_Hp
    {
        get
        {
            return base.Current_Hp;
        }
        set
        {
            // Clamps to [0, Max_Hp]: with max 100, 130 becomes 100 and -5 becomes 0; the UI below
            // receives the value as passed.
            base.Current_Hp = System.Math.Min(value, Max_Hp);
            base.Current_Hp = System.Math.Max(base.Current_Hp, 0);
            NewInGameUIManager.Instance.CurrentHp = value;
            if(Current_Hp < Max_Hp)
            {
                if (TankManager.Instance.isOnGame == true)
                {
                    if (isDeadAlready == false)
                    {
                        EventManager.Instance.EventPost(ConstValue.EventTankDamaged, this);
                    }
                }
            }
            // While split parts remain, the next part splits off and refills the HP (an extra life).
            if(Current_Hp <= 0) EventManager.Instance.EventPost(ConstValue.EventNeedSplit, this);
            // Current_Hp is read again after the split event, so the end and destroy events fire
            // only if that event's listeners left hp at zero.
            if(Current_Hp <= 0)
            {
                isDeadAlready = true;
                EventManager.Instance.EventPost(ConstValue.EventInGameEnd, this);
                EventManager.Instance.EventPost(ConstValue.EventTankDestory, this);
            }
        }
    }
    public void SetFullHp()
    {
        Current_Hp = Max_Hp;
    }

    void Awake()
    {
        // A second instance removes its own component and does not register itself.
        if (instance)
        {
            Destroy(this);
            return;
        }
        else
        {
            instance = this;
        }
        Power = 0;
    }

    public override void GameEnd()
    {
        TankManager.Instance.DeadTank();
    }


    protected override void Start()
    {
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, (_) => { StartIngame(); }));
    }

    public void StartIngame()
    {
        // Clears the death flag so Damaged and Heal take effect again in a new game.
        isDeadAlready = false;
        isAlreadySplit = false;
        Max_Hp = TankManager.Instance.TankMaxHp;
        NewInGameUIManager.Instance.InitUI(Max_Hp);
    }
    public override void Damaged(double damage)
    {
        if (isDeadAlready == false)
        {
            if(NewInGameUIManager.Instance)
            {
                NewInGameUIManager.Instance.TankDamagedEffect();
            }
            TankManager.Instance.PlayTankDamagedAnimation();
            AudioManager.Instance.PlaySfxByIndex(13);
            base.Damaged(damage);
        }
    }

    public override void Heal(double healAmount)
    {
        if(isDeadAlready == false)
        {
            // Heals are ignored in simulation mode and after death.
            if (TankManager.Instance.IsSimulation == false)
            {
                base.Heal(healAmount);
            }
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        BaseUnit baseUnit = collision.GetComponent<BaseUnit>();
        if(baseUnit != null)
        {
            // Both sides react to the contact, each through its own ColliderTrigger.
            baseUnit.ColliderTrigger(this);
            this.ColliderTrigger(baseUnit);
        }
        lastCol = collision;
    }
    Collider2D lastCol;

    public override void ColliderTrigger(BaseUnit unit)
    {
        // An enemy that does not pass through is destroyed without a reward; this override does
        // not call the base.
        if (unit is IngameEnemy && (unit as IngameEnemy).isThroughable == false)
        {
            (unit as IngameEnemy).DestroySelf(false);
        }
    }
}
