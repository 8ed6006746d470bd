/*
 * Drives a dummy enemy for the tank simulation that is hard to kill. Each enable refills it to a
 * huge HP and power. While TankManager reports simulation mode, it walks toward the transform
 * given to MoveByTrs or back to its spawn point.
 */
using UnityEngine;

public class SimulationEnemy : IngameEnemy {
    private Vector3 startPos = Vector3.zero;
    private SimultaionTank simultaionTank;
    private Transform targetTrs;

    private const string playerTag = "Player";
    private void OnEnable() {
        Max_Hp = 9.9999999e7;
        Current_Hp = Max_Hp;
        Power = 1.999999999e9;
        isPoisoned = false;
        PoisonStateUpdate();
    }
    protected override void Start()
    {
        startPos = transform.position;
        move_speed = 1f;
    }
    void Update()
    {
        if (TankManager.Instance.IsSimulation)
        {
            if (targetTrs == null)
            {
                // 타겟이 없을때.
                MoveByPos(startPos);
            }
            else if (!targetTrs.gameObject.activeInHierarchy || targetTrs.Equals(MonsterSpawnManager.Instance.GetNearTargetTrs(transform)))
            {
                // A target that is inactive, or is the same transform MonsterSpawnManager returns
                // as nearest to this enemy, sends the enemy back to its spawn point instead of
                // being chased.
                MoveByPos(startPos);
            }
            else
            {
                MoveByPos(targetTrs.position);
            }
        }
    }

    public override double Current_Hp
    {
        get
        {
            return base.Current_Hp;
        }

        // Incoming damage never lowers HP; only a refill (OnEnable) raises it.
        set
        {
            if (value > base.Current_Hp)
            {
                base.Current_Hp = value;
            }
        }
    }


    /// <summary>
    /// Only records the target; the movement toward it happens each frame in Update.
    /// </summary>
    public override void MoveByTrs(Transform targetTrs)
    {
        this.targetTrs = targetTrs;
    }

    override protected void MoveByPos(Vector3 moveTo) {
        // Distance is taken as Vector2, so z is ignored. Within 0.01 units the enemy stops moving
        // and turns to face the simulation tank.
        if (Vector2.Distance(transform.position, moveTo) > 0.01f) {
            Vector3 dirTarget = moveTo - transform.position;

            transform.up = dirTarget;
            transform.Translate(transform.up * move_speed * Time.deltaTime, Space.World);
        }
        else {
            transform.up = TankManager.Instance.simulationTank.transform.position - transform.position;
        }

    }
}
