// The host's boot scenes: AlsaVoLogo (the AlsaVo services, dialogs and Loading), AsyncLoading, and
// the one-screen scenes the game sends the player to (Ban, Update, UnmatchedToken, Reload).
using System;
using AlsaVo;
using Player.Host;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The AlsaVo object keeps the services and dialogs across scenes; Language and Loading stand beside it.</summary>
        private static void BuildLogo()
        {
            SceneKit kit = new SceneKit();
            Init init = kit.Add<Init>("AlsaVo");
            kit.Add<Request>(init.gameObject);
            CommonError error = Dialog<CommonError>(kit, init.transform);
            DialogButton(kit, error, "ErrorConfirmBtn", error.OnClickConfirm);
            Confirm confirm = Dialog<Confirm>(kit, init.transform);
            DialogButton(kit, confirm, "ConfirmBtn", confirm.OnClickConfirm);
            confirm.Set("btnCancel", DialogButton(kit, confirm, "CancelBtn", confirm.OnClickCancel).gameObject);
            Dialog<CommonLoading>(kit, init.transform);
            UrgentNotice notice = Dialog<UrgentNotice>(kit, init.transform);
            DialogButton(kit, notice, "NoticeCloseBtn", notice.Close);
            kit.Add<Language>("AlsaVo.Language");
            kit.Add<Loading>("AlsaVo.Loading");
            kit.Wire();
        }

        /// <summary>A dialog is a canvas that its script turns on and off.</summary>
        private static T Dialog<T>(SceneKit kit, Transform parent) where T : Component
        {
            GameObject go = SceneKit.Obj(typeof(T).Name, parent);
            go.AddComponent<Canvas>();
            return kit.Add<T>(go);
        }

        private static Button DialogButton(SceneKit kit, Component dialog, string name, UnityEngine.Events.UnityAction onClick)
        {
            Button button = kit.Add<Button>(name, dialog.transform);
            button.onClick.AddListener(onClick);
            return button;
        }

        private static void BuildAsyncLoading()
        {
            SceneKit kit = new SceneKit();
            kit.Add<LoadingSceneManager>("LoadingSceneManager");
            kit.Wire();
        }

        /// <summary>A screen with a message; the reload screens take the player back to the logo.</summary>
        private static void BuildNotice(string name, Action<SceneKit, GameObject> extra)
        {
            SceneKit kit = new SceneKit();
            GameObject screen = SceneKit.Obj(name);
            screen.AddComponent<Canvas>();
            kit.Add<Text>("Message", screen.transform);
            if (name == "Reload" || name == "UnmatchedToken")
            {
                LoadScene loader = kit.Add<LoadScene>(screen);
                kit.Add<Button>("ReloadButton", screen.transform).onClick.AddListener(() => loader.LoadSceneByName(Init.Const.sceneAlsaVoLogo));
            }
            extra?.Invoke(kit, screen);
            kit.Wire();
        }
    }
}
