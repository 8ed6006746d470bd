/*
 * Demo screen that mirrors the signed-in user's state into UI widgets and forwards button presses
 * to the User API. Start fills every widget once and subscribes to mail-count changes so that
 * label stays current. The public methods are UI callbacks; the nickname and language calls show
 * the shared loading overlay and close it in their callbacks.
 */
using UnityEngine;
using AlsaVo;
using System;
using UnityEngine.UI;

public class AlsaVoDemo : MonoBehaviour
{
    public DemoConfig config;
    public Text textConfig;

    public Text textDuoUserId;
    public LocalTextComponent textIsTestUser;

    public Toggle toggleSyncGooglePlayGame;
    public Text textMailCount;
    public InputField inputNickname;
    public Dropdown dropdownLanguage;

    void Start()
    {
        // Load is asynchronous, so the JSON text only appears once its callback runs.
        config.Load((res) =>
        {
            textConfig.text = config.Json;
        });

        textDuoUserId.text = "duo_user_id : " + User.duoUserId + " / " + User.data.nickname;
        if (User.data.is_tester == true)
            textIsTestUser.SetTextId("words", "testUser");

        toggleSyncGooglePlayGame.isOn = User.data.google_play_game_uid != null;
        inputNickname.text = User.data.nickname;

        textMailCount.text = User.MailCount.ToString();
        // Subscribes so that later count changes refresh the label; the line above sets the
        // starting value.
        User.AddChangeMailCountEvent(() =>
        {
            textMailCount.text = User.MailCount.ToString();
        });

        int i = 0;
        // Selects the option whose text equals the stored language name. If several options match,
        // the last one wins; if none match, the dropdown keeps its current value.
        foreach(var data in dropdownLanguage.options)
        {
            if(data.text.ToString() == User.language)
            {
                dropdownLanguage.value = i;
            }
            i++;
        }
    }

    private void OnCheck(User.JsonCheck res)
    {
        textMailCount.text = res.new_mail_count.ToString();
    }

    public void SyncGooglePlayGame()
    {
        // If the toggle is on when this runs, it is only switched off locally and no sync request
        // is made. Otherwise the toggle ends up showing the sync result.
        if(toggleSyncGooglePlayGame.isOn == true) {
            toggleSyncGooglePlayGame.isOn = false;
            return;
        }

        User.SyncGooglePlayGame((isSync) => toggleSyncGooglePlayGame.isOn = isSync);
    }

    public void Block()
    {
        CommonLoading.Instance.Show();
        User.SetBlock(User.BlockCode.ManipulateData);
    }

    public void ChangeNickname()
    {
        CommonLoading.Instance.Show();
        User.SetNickname(inputNickname.text, (success) =>
        {
            CommonLoading.Instance.Close();
            if(success == true)
            {
                textDuoUserId.text = "duo_user_id : " + User.duoUserId + " / " + User.data.nickname;
            }
        });
    }

    public void ChangeLanguage()
    {
        CommonLoading.Instance.Show();
        // The caption must be a SystemLanguage member name such as "Korean", because Enum.Parse
        // throws on any other text.
        User.SetLanguage((SystemLanguage)Enum.Parse(typeof(SystemLanguage), dropdownLanguage.captionText.text), () =>
        {
            CommonLoading.Instance.Close();
        });
    }
}
