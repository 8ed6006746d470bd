/*
 * Writes a nickname into a UI Text, given directly, taken from a PlayerSaveData, or read from the
 * local player's loaded data.
 */
using UnityEngine;
using UnityEngine.UI;

using AlsaVo;

public class NickNamePanel : MonoBehaviour {
    [SerializeField]
    private Text nameText;

    /// <summary>
    /// Falls back to the Text on this GameObject when no field is assigned, and caches that lookup
    /// after the first access.
    /// </summary>
    public string NameOnText {
        get {
            if(nameText == null) {
                nameText = GetComponent<Text>();
            }
            return nameText.text;
        }
        private set {
            if(nameText == null) {
                nameText = GetComponent<Text>();
            }
            nameText.text = value;
        }
    }

    public void SetName(string nickName){
        NameOnText = nickName;
    }

    public void SetNameWithPlayerData(PlayerSaveData playerSaveData){
        NameOnText = playerSaveData.nickName;
    }

    public void SetNameWithMyData(){
        SetNameWithPlayerData(PlayerDataSaveManager.Instance.PlayerData);
    }
}
