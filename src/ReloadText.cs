/*
 * Shows Init.Message when it is not empty, otherwise the localized reloadPlease text from the
 * ConstValue table.
 */
using UnityEngine;
using UnityEngine.UI;
using AlsaVo;

public class ReloadText : MonoBehaviour {
    [SerializeField]
    private Text guideText;
    void Start() {
        guideText.text = Init.Message != string.Empty ? Init.Message : Language.Instance.Get("ConstValue", "reloadPlease");
    }
}
