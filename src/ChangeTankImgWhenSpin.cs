using UnityEngine;

public class ChangeTankImgWhenSpin : ChangeTankImgWhenSplit {
    /// <summary>
    /// Uses the game start (the aim pose) instead of the split as the trigger for the sprite swap.
    /// </summary>
    protected override int ListeningEvent => ConstValue.EventInGameStart;
}
