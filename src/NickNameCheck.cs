/*
 * Drives the nickname dialogs: a free first-time name prompt and a paid rename. Start waits for
 * saved player data to load, then opens the free prompt only when no nickname is stored and
 * Init.HasBeenUnconnected is false. Each entered name goes to PlayerDataSaveManager.ChangeName
 * with a diamond total, and the integer callback picks the outcome. 0 stores, saves and broadcasts
 * the name, 1 and 2 reopen the prompt with a red warning line, and any other value shows a failure
 * message. The block panel is raised for each request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

using AlsaVo;

public class NickNameCheck : MonoBehaviour {
    private PlayerSaveData checkData;
    /// <summary>
    /// Rich-text template that colors the first line red; used for the retry prompts after a
    /// rejected name.
    /// </summary>
    private const string warningForm = "<color=red>{0}</color>\n{1}";
    private const string normalForm = "{0}\n{1}";

    private const string changeNameTag = "changeName";

    private const string invalidNameKey = "invalidName";
    private const string warningName = "warningNameChange";
    private const string placeHolderKey = "inputNameGuide";
    private const string usedName = "usedName";
    private const string inputGuide = "warningTitle";
    private const string failChangeName = "failChangeName";
    private const string confirm = "confirm";
    /// <summary>
    /// Diamond price of a rename; the first-name path passes 0 instead.
    /// </summary>
    private const int costOfNameChange = 100;

    private IEnumerator Start() {
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
        checkData = PlayerDataSaveManager.Instance.PlayerData;

        if(string.IsNullOrEmpty(checkData.nickName) && (Init.HasBeenUnconnected == false)) {
            CreateNickNameAlert();
        }
    }

    public void CreateNickNameAlert() {
        int createPrice = 0;

        // Passes empty cancel text and a null cancel callback, unlike the paid prompt, which
        // supplies both.
        AlertManager.Instance.CallbackAlert(
            string.Format(normalForm, Language.Instance.Get(changeNameTag, inputGuide), Language.Instance.Get(changeNameTag, warningName)),
            Language.Instance.Get(changeNameTag, placeHolderKey),
            Language.Instance.Get(changeNameTag, confirm), createPrice,
            (nickName) => { PostCreateNickName(nickName); },
            string.Empty, null, false);
    }

    private void PostCreateNickName(string nickName) {
        int createPrice = 0;

        SetBlockPanel(true);
        // Sends the unchanged diamond total, since creating the first name costs nothing.
        PlayerDataSaveManager.Instance.ChangeName(Init.LocalUserId, nickName, TankManager.Instance.Dia, (callbackIndex) => {
            switch(callbackIndex) {
                case 0:
                    // The in-memory name is set before Save so the saved data carries it, and
                    // EventNameChange is posted after saving.
                    checkData.nickName = nickName;
                    PlayerDataSaveManager.Instance.Save(false, true, null);
                    EventManager.Instance.EventPost(ConstValue.EventNameChange);
                    break;

                case 1:
                    // Used name: reopens the free prompt with the used-name text in red.
                    // Confirming starts another request, so retries can repeat as often as the
                    // result is 1 or 2.
                    AlertManager.Instance.CallbackAlert(
                string.Format(warningForm, Language.Instance.Get(changeNameTag, usedName), Language.Instance.Get(changeNameTag, warningName)),
                Language.Instance.Get(changeNameTag, placeHolderKey),
                Language.Instance.Get(changeNameTag, confirm), createPrice,
                (arg0) => { PostCreateNickName(arg0); },
                string.Empty, null, false);
                    break;

                case 2:
                    AlertManager.Instance.CallbackAlert(
                string.Format(warningForm, Language.Instance.Get(changeNameTag, invalidNameKey), Language.Instance.Get(changeNameTag, warningName)),
                Language.Instance.Get(changeNameTag, placeHolderKey),
                Language.Instance.Get(changeNameTag, confirm), createPrice,
                 (arg0) => { PostCreateNickName(arg0); },
                string.Empty, null, false);
                    break;
                default:
                    MessageManager.Instance.Open(Language.Instance.Get(changeNameTag, failChangeName), 3);
                    break;
            }

            // Runs after every result, including the retry branches that have just opened a new
            // alert.
            SetBlockPanel(false);
            AlertManager.Instance.MakeSureOtehrAlertOff();
        });
    }

    private void PostChangeNickName(string nickName, int changeDiaCost) {
        SetBlockPanel(true);
        // Sends the balance after the charge, for example Dia 250 and cost 100 sends 150. The
        // local SpendDia happens only when the result is 0.
        PlayerDataSaveManager.Instance.ChangeName(Init.LocalUserId, nickName, TankManager.Instance.Dia - changeDiaCost, (callbackIndex) => {
            switch(callbackIndex) {
                case 0:
                    checkData.nickName = nickName;
                    TankManager.Instance.SpendDia(changeDiaCost, false, false);
                    PlayerDataSaveManager.Instance.Save(false, true, null);
                    EventManager.Instance.EventPost(ConstValue.EventNameChange);
                    break;

                case 1:
                    // Retry prompts stay paid: same price, the same hash and balance checks before
                    // another request, and a cancel button that only calls MakeSureOtehrAlertOff.
                    AlertManager.Instance.CallbackAlert(
                string.Format(warningForm, Language.Instance.Get(changeNameTag, usedName), Language.Instance.Get(changeNameTag, warningName)),
                Language.Instance.Get(changeNameTag, placeHolderKey),
                Language.Instance.Get(changeNameTag, confirm), costOfNameChange,
                (arg0) => {
                    if(hashCode != costOfNameChange.GetHashCode()){
                        BanCheck.Instance.Ban(BanTypes.CHANGENAME_RESULT, true);
                        return;
                    }
                    
                    if(TankManager.Instance.Dia >= costOfNameChange) {
                        PostChangeNickName(arg0, costOfNameChange);
                    } else {
                        MessageManager.Instance.Open(ConstValue.notEnoughDiaMsg, 3);
                    }
                },
                Language.Instance.Get("overwrite", "cancel"), (arg0) => { AlertManager.Instance.MakeSureOtehrAlertOff(); }, false);
                    break;

                case 2:
                    AlertManager.Instance.CallbackAlert(
                string.Format(warningForm, Language.Instance.Get(changeNameTag, invalidNameKey), Language.Instance.Get(changeNameTag, warningName)),
                Language.Instance.Get(changeNameTag, placeHolderKey),
                Language.Instance.Get(changeNameTag, confirm), costOfNameChange,
                (arg0) => {
                    if(hashCode != costOfNameChange.GetHashCode()){
                        BanCheck.Instance.Ban(BanTypes.CHANGENAME_RESULT, true);
                        return;
                    }
                    
                    if(TankManager.Instance.Dia >= costOfNameChange) {
                        PostChangeNickName(arg0, costOfNameChange);
                    } else {
                        MessageManager.Instance.Open(ConstValue.notEnoughDiaMsg, 3);
                    }
                },
                Language.Instance.Get("overwrite", "cancel"), (arg0) => { AlertManager.Instance.MakeSureOtehrAlertOff(); }, false);
                    break;
                default:
                    MessageManager.Instance.Open(Language.Instance.Get(changeNameTag, failChangeName), 3);
                    break;
            }

            SetBlockPanel(false);
            AlertManager.Instance.MakeSureOtehrAlertOff();
        });
    }

    /// <summary>
    /// Holds the hash of costOfNameChange from construction. Every paid confirm compares it with a
    /// fresh hash of the constant; on a mismatch it calls BanCheck.Ban with CHANGENAME_RESULT and
    /// returns without charging.
    /// </summary>
    private int hashCode = costOfNameChange.GetHashCode();
    /// <summary>
    /// Paid rename entry point. With a cost of 100, a balance of 99 shows notEnoughDiaMsg, while
    /// 100 or more proceeds to PostChangeNickName.
    /// </summary>
    public void ChangeNameAlert() {
        AlertManager.Instance.CallbackAlert(
            string.Format(normalForm, Language.Instance.Get(changeNameTag, inputGuide), Language.Instance.Get(changeNameTag, warningName)),
            Language.Instance.Get(changeNameTag, placeHolderKey),
            Language.Instance.Get(changeNameTag, confirm), costOfNameChange,
            (nickName) => {
                if(hashCode != costOfNameChange.GetHashCode()){
                    BanCheck.Instance.Ban(BanTypes.CHANGENAME_RESULT, true);
                    return;
                }
                    
                if(TankManager.Instance.Dia >= costOfNameChange) {
                    PostChangeNickName(nickName, costOfNameChange);
                } else {
                    MessageManager.Instance.Open(ConstValue.notEnoughDiaMsg, 3);
                }
            },
            Language.Instance.Get("overwrite", "cancel"),
            (arg0) => { AlertManager.Instance.MakeSureOtehrAlertOff(); }, false);
    }

    /// <summary>
    /// Raised before each ChangeName request and lowered once its callback has handled the result.
    /// </summary>
    private void SetBlockPanel(bool isActive) {
        AlertManager.Instance.SetBlockPanelActive(isActive);
    }
}
