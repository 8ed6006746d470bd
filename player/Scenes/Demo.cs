// The host's AlsaVoDemo scene (Init.nextSceneName, the AlsaVo SDK's own sample): the static data
// (DemoConfig), the user's id and nickname, the Play Games link, the mail count, the nickname and
// language forms and the block button.
using System.Collections.Generic;
using AlsaVo;
using Player.Host;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        private static void BuildDemo()
        {
            SceneKit kit = new SceneKit();
            AlsaVoDemo demo = kit.Add<AlsaVoDemo>("AlsaVoDemo");
            demo.gameObject.AddComponent<Canvas>();
            demo.config = GameData.DemoConfig;
            demo.textIsTestUser = SceneKit.Obj("TestUser", demo.transform).AddComponent<Text>().gameObject.AddComponent<LocalTextComponent>();
            demo.textIsTestUser.selectedTagIndex = 0;
            demo.textIsTestUser.selectedIdIndex = 0;
            demo.textIsTestUser.selectedTagKey = "words";
            demo.textIsTestUser.selectedIdKey = "normalUser";
            demo.dropdownLanguage = kit.Add<Dropdown>("Language", demo.transform);
            demo.dropdownLanguage.captionText = kit.Add<Text>("Caption", demo.dropdownLanguage.transform);
            demo.dropdownLanguage.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("English"), new Dropdown.OptionData("Korean") };
            kit.Add<Button>("SyncGooglePlayGameBtn", demo.transform).onClick.AddListener(demo.SyncGooglePlayGame);
            kit.Add<Button>("BlockBtn", demo.transform).onClick.AddListener(demo.Block);
            kit.Add<Button>("ChangeNicknameBtn", demo.transform).onClick.AddListener(demo.ChangeNickname);
            kit.Add<Button>("ChangeLanguageBtn", demo.transform).onClick.AddListener(demo.ChangeLanguage);
            kit.Wire();
        }
    }
}
