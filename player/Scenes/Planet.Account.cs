// The planet scene's account parts: the mailbox and its rows, the nickname check with the input
// alert it opens, the update notes (MenuManager), the language buttons of the settings panel and
// the texts and objects that follow the language.
using AlsaVo;
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class Planet
    {
        public Mail Mail;
        public Button MailButton;
        public NickNameCheck NickNameCheck;

        partial void BuildAccount()
        {
            BuildMail();
            NickNameCheck = Kit.Share(Kit.Add<NickNameCheck>("NickNameCheck", MainCanvas));

            MenuManager menu = Kit.Share(Kit.Add<MenuManager>("MenuManager", MainCanvas));
            GameObject notes = SceneKit.Obj("UpdateLists", menu.transform);
            menu.Set("updateListParent", notes).Set("updateListPrefab", Engine.Prefab("UpdateList", go =>
            {
                go.AddComponent<UpdateList>().Set("headerText", SceneKit.Obj("Header", go.transform).AddComponent<Text>())
                    .Set("contentText", SceneKit.Obj("Content", go.transform).AddComponent<Text>());
            }).GetComponent<UpdateList>());
            GameData.Fill(menu);

            Transform settings = Kit.Shared<SettingManager>().transform;
            foreach (SystemLanguage language in new[] { SystemLanguage.English, SystemLanguage.Korean })
            {
                SystemLanguage chosen = language;
                Kit.Add<Button>("Language" + language, settings).onClick.AddListener(() => User.SetLanguage(chosen, () => { }));
            }
            Kit.Add<ActiveByLanguage>("KoreanOnly", MainCanvas).Set("useLanguage", SystemLanguage.Korean);
            LocalTextComponent title = SceneKit.Obj("SettingsTitle", settings).AddComponent<Text>().gameObject.AddComponent<LocalTextComponent>();
            title.selectedTagIndex = 0;
            title.selectedIdIndex = 0;
            title.selectedTagKey = "mainUi";
            title.selectedIdKey = "settings";
        }

        /// <summary>The mailbox canvas with its template row, and the lobby button that opens it.</summary>
        private void BuildMail()
        {
            GameObject box = SceneKit.Obj("Mail", MainCanvas);
            box.AddComponent<Canvas>();
            Transform rows = SceneKit.Obj("List", box.transform).transform;
            MailList row = Kit.Add<MailList>("MailRow", rows);
            row.button = Kit.Add<ButtonBase>(row.gameObject);
            Mail = Kit.Share(Kit.Add<Mail>(box));
            Mail.listParent = rows;
            Mail.ori = row;
            MailButton = Kit.Add<Button>("MailBtn", MainCanvas);
            MailButton.onClick.AddListener(Mail.Open);
        }

    }
}
