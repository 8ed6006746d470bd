/*
 * Shows a localized alert that explains social sign-in; confirming calls the social login button
 * handler, and a cancel label is passed with a null callback.
 */
using UnityEngine;
using UnityEngine.UI;


public class SocialGuide : MonoBehaviour
{
    const string socialGuideTag = "socialGuide";
    public void OnClickSocialGuide()
    {
        string guideKey = "socialGuideAOS";

        AlertManager.Instance.CallbackAlert(AlsaVo.Language.Instance.Get(socialGuideTag, guideKey), AlsaVo.Language.Instance.Get(socialGuideTag, "connectSocial"),
            () =>
            {
                OtherButtonManager.Instance.OnClickSocialLoginBtn();
            },
            AlsaVo.Language.Instance.Get("overwrite", "cancel"), null, true);
    }
}
