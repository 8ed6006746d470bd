/*
 * On trigger, posts the all-enemies-will-kill event with itself as poster before the base trigger
 * runs.
 */
using UnityEngine;

public class BombItem : IngameItem
{
    protected override void OnTriggered()
    {
        EventManager.Instance.EventPost(ConstValue.EventAllEnemyWillKill, this);
        base.OnTriggered();
    }
}
