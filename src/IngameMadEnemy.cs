/*
 * An enemy whose health setter clamps health to the maximum, puts it into its mad state below 30%
 * health, and posts the destroy event once when health reaches zero. Its movement turns toward the
 * given point and scales speed by madSpeed.
 */
using UnityEngine;

public class IngameMadEnemy : IngameEnemy
{
 
    public override double Current_Hp
    {
        get => base.Current_Hp;
        set
        {
            // Values above Max_Hp are clamped, but there is no lower clamp, so health can go
            // negative.
            current_hp = value;
            if (current_hp > Max_Hp) current_hp = Max_Hp;
            //이미 Dead였다면 HP가 0 이하로 떨어졌다고 해도 추가 작동은 없도록 !
            isDeadAlready &= current_hp <= 0;
            //Mad 상태 감지 
            if(current_hp < Max_Hp * 0.3f)
            {
                // Runs on every set that lands below 30% of Max_Hp, not just the first. With
                // Max_Hp 100, setting 25 calls it, and so does each later hit while health stays
                // under 30.
                Mad();
            }
            // isDeadAlready stays true only while health stays at or below zero, so this branch
            // fires once per drop to zero. Healing above zero clears the flag, and a later drop
            // fires the branch again.
            if (!isDeadAlready && current_hp <= 0)
            {
                isDeadAlready = true;
                EventManager.Instance.EventPost(ConstValue.EventEnemyDestory, this);
                DestroySelf(true);
            }
        }
    }

    protected override void MoveByPos(Vector3 moveTo)
    {
        if (!TankManager.Instance.isOnGame) DestroySelf();
        Vector3 targetVec = moveTo - this.transform.position;
        this.transform.up = targetVec;
        // madSpeed multiplies move_speed, so this enemy covers move_speed * madSpeed units per
        // second toward moveTo.
        this.transform.Translate(this.transform.up * move_speed * madSpeed * Time.deltaTime, Space.World);
    }
}
