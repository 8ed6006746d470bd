using UnityEngine;

public class ChangeTankImgWhenSpin : ChangeTankImgWhenSplit {
    /// <summary>
    /// Uses the aim button instead of player death as the trigger for swapping the tank sprite.
    /// </summary>
    protected override int ListeningEvent => EventTriggerType.AIM_BUTTON_DOWN;
}
