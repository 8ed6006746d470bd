/*
 * Runs the settings screen as a singleton whose visibility is the root canvas's enabled flag.
 * Opening it refreshes the two mute controls and the user id view. Inside it, two canvas-group
 * panels, index 0 for the main page and index 1 for the language page, are swapped by alpha and
 * raycast blocking. The back button steps from panel 1 to panel 0 before it closes the screen.
 * Other handlers open external pages, toggle damage numbers, or show a nickname create or change
 * prompt while connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingManager : MonoBehaviour
{
    #region Singleton
    static SettingManager instance;
    public static SettingManager Instance { get { return instance; } }
    #endregion
    [SerializeField] Canvas rootCanvas;

    [SerializeField] MuteControl bgmSc;
    [SerializeField] MuteControl otherSc;
    [SerializeField] CanvasGroup[] controllingCgs;
    /// <summary>
    /// Index of the panel made active last; the back button handles only 0 and 1.
    /// </summary>
    int currentIndex = 0;
    [SerializeField] LocalUserIdView localUserIdView;

    NickNameCheck nameCheck;
    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;
    }
    public void SetActiveSettingPanel(bool isActive)
    {
        rootCanvas.enabled = isActive;
        if (isActive)
        {
            bgmSc.UpdateUI();
            otherSc.UpdateUI();
            localUserIdView.UpdateView();
        }
    }

    public bool IsSettingPanelOn { get { return rootCanvas.enabled; } }

    public void OnClickBackBtn()
    {
        if(currentIndex == 0)
        {
            SetActiveSettingPanel(false);
        }
        else if(currentIndex == 1)
        {
            SetActivePanelByIndex(0, true);
            SetActivePanelByIndex(1, false);
        }
    }

    public void SetActivePanelByIndex(int index, bool IsActive)
    {
        // Hiding by alpha keeps the panel's object active; turning off raycasts stops it from
        // catching input.
        controllingCgs[index].alpha = IsActive ? 1 : 0;
        controllingCgs[index].blocksRaycasts = IsActive;
        // Only showing a panel moves currentIndex, so the hide call that follows does not reset
        // it.
        if (IsActive)
            currentIndex = index;
    }
    public void OnClickLanguageBtn()
    {
        SetActivePanelByIndex(1, true);
        SetActivePanelByIndex(0, false);
    }
    public void OnClickGpgs()
    {
    }

    public void OnClickCompanyPolicy()
    {
        Application.OpenURL("https://www.publisher.example/terms-of-service");
    }

    public void OnClickUserDataPolicy()
    {
        Application.OpenURL("https://www.publisher.example/privacy-policy");
    }

    public void OnClickCommunity()
    {
        Application.OpenURL("https://community.example/game-page/");
    }

    public void OnClickShowDamage()
    {
        DamageUiManager.Instance.IsNeedToShowDamageNumber = !DamageUiManager.Instance.IsNeedToShowDamageNumber;
    }

    public void OnClickShowMeTheMoney()
    {
    }

    public void OnClickChangeName()
    {
        // Found once by a scene search and then cached; if no NickNameCheck exists, the field
        // stays null.
        if(nameCheck == null)
        {
            nameCheck = FindObjectOfType<NickNameCheck>();
        }
        if (AlsaVo.Init.HasBeenUnconnected == false)
        {
            // An empty nickname means none was ever set, so the create prompt opens instead of the
            // change prompt.
            if(string.IsNullOrEmpty(PlayerDataSaveManager.Instance.PlayerData.nickName))
            {
                nameCheck.CreateNickNameAlert();
            }
            else
            {
                nameCheck.ChangeNameAlert();
            }
        }
        else
        {
            // When offline, a connection-required message shows for 3 seconds.
            MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3f);
        }
    }
}
