// The planet scene's settings and services: the settings panel, mail, nickname and notices.
using System.Collections.Generic;
using AlsaVo;
using Player.Host;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class Planet
    {
        /// <summary>The settings panel's buttons by name (Bgm, Sfx, Joystick, DamageNumber, DamageEffect, Language, Back, ...).</summary>
        public readonly Dictionary<string, Button> SettingButtons = new Dictionary<string, Button>();

        partial void BuildSettings()
        {
            SettingManager settings = Kit.Share(Kit.Add<SettingManager>("SettingManager", MainCanvas));
            Canvas root = settings.gameObject.AddComponent<Canvas>();
            root.enabled = false;
            Transform main = SceneKit.Obj("MainPanel", settings.transform).transform;
            Transform language = SceneKit.Obj("LanguagePanel", settings.transform).transform;
            CanvasGroup languageGroup = language.gameObject.AddComponent<CanvasGroup>();
            languageGroup.alpha = 0f;
            languageGroup.blocksRaycasts = false;
            MuteControl bgm = Kit.Add<MuteControl>("BgmMute", main).Set("muteKey", 0);
            MuteControl sfx = Kit.Add<MuteControl>("SfxMute", main).Set("muteKey", 1);
            settings.Set("rootCanvas", root).Set("bgmSc", bgm).Set("otherSc", sfx)
                .Set("controllingCgs", new[] { main.gameObject.AddComponent<CanvasGroup>(), languageGroup })
                .Set("localUserIdView", Kit.Add<LocalUserIdView>("LocalUserId", main));
            Kit.Add<VersionCheck>("Version", main);
            SettingButton(main, "Bgm", bgm.OnClickBtn);
            SettingButton(main, "Sfx", sfx.OnClickBtn);
            SettingButton(main, "Joystick", Kit.Add<JoyStickControl>("JoystickMode", main).OnClickBtn);
            SettingButton(main, "DamageNumber", Kit.Add<DamageNumberControl>("DamageNumber", main).Set("saveKey", "ShowDmgUI").OnClickBtn);
            SettingButton(main, "DamageEffect", Kit.Add<DamageEffectControl>("DamageEffect", main).Set("saveKey", "ShowDmgEffect").OnClickBtn);
            SettingButton(main, "Language", settings.OnClickLanguageBtn);
            SettingButton(main, "CompanyPolicy", settings.OnClickCompanyPolicy);
            SettingButton(main, "UserDataPolicy", settings.OnClickUserDataPolicy);
            SettingButton(main, "Community", settings.OnClickCommunity);
            SettingButton(main, "ChangeName", settings.OnClickChangeName);
            SettingButton(main, "InternetGuide", Kit.Add<InternetGuide>("InternetGuide", main).OnClickInternetGuide);
            SettingButton(settings.transform, "Back", settings.OnClickBackBtn);
            TapToStart();
            // The damage toggles wait for DamageUiManager, found only while active: it keeps no
            // view of its own, so it stands with the managers that are on in the lobby too.
            Kit.Shared<DamageUiManager>()?.transform.SetParent(Managers, false);
        }

        private void SettingButton(Transform parent, string name, UnityAction onClick)
        {
            Button button = Kit.Add<Button>(name + "Btn", parent);
            button.onClick.AddListener(onClick);
            SettingButtons[name] = button;
        }

        /// <summary>
        /// The loading panel's tap-to-start: its tap finishes loading (and starts the music); its title
        /// music follows the saved music mute (key "0", AudioManager's music group).
        /// </summary>
        private void TapToStart()
        {
            DataLoadingPanel loading = Kit.Shared<DataLoadingPanel>();
            GameObject tap = Inspector.Get<GameObject>(loading, "tapToStartObj");
            if (tap == null)
            {
                tap = Kit.Add<Button>("TapToStart", loading.transform, false).gameObject;
                tap.GetComponent<Button>().onClick.AddListener(loading.Finish);
                loading.Set("tapToStartObj", tap);
            }
            AudioSource title = tap.AddComponent<AudioSource>();
            title.clip = new AudioClip { name = "title" };
            title.loop = true;
            title.playOnAwake = false;
            tap.AddComponent<SoundControl>().Set("muteKey", "0").Set("controllingAudioSounds", new[] { title });
            tap.AddComponent<PlayBgm>().Set("muteKey", "0").Set("targetAs", title);
        }
    }
}
