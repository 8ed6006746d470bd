/// <summary>
/// Info row showing the play count. It falls back to the saved player data when none is passed and
/// formats the count with StringNumber.ToStringInt.
/// </summary>
public class GamePlayCountInfo : InfoList
{
    protected override string GetValueString(PlayerSaveData playerData = null)
    {
        if (playerData == null)
        {
            playerData = PlayerDataSaveManager.Instance.PlayerData;
        }
        return StringNumber.ToStringInt(playerData.playCount);
    }

}
