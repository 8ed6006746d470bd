/*
 * Button handler that shows a localized alert. Confirming calls OtherButtonManager's internet
 * connection handler, and the cancel button gets a null callback.
 */
using AlsaVo;
using UnityEngine;
using UnityEngine.Events;

public class InternetGuide : MonoBehaviour
{
  const string socialGuideTag = "socialGuide";

  public void OnClickInternetGuide()
  {
    AlertManager.Instance.CallbackAlert(
      AlsaVo.Language.Instance.Get(socialGuideTag,"internetGuide"),
      AlsaVo.Language.Instance.Get(socialGuideTag, "connectInternet"), () =>
       {
        OtherButtonManager.Instance.OnClickConnectInternet();
      },
       AlsaVo.Language.Instance.Get("overwrite", "cancel") , //취소
      null
    );
  }
}
