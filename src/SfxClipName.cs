/// <summary>
/// Sfx indexes in AudioManager's clips; REWARD is the reward sound the other reward grants play as
/// 16 (PlayerDataSaveManager, LotteryManager, SlotMachineManager).
/// </summary>
public enum SfxClipName
{
    REWARD = 16
}
