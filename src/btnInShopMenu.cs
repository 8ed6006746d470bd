/*
 * Wires a shop category button. A click asks ShopManager to open its item type, the title is
 * looked up by the lower-cased type name, and the badge shows how many items of that type can be
 * paid for.
 */
using UnityEngine;
using UnityEngine.UI;
using AlsaVo;

public class btnInShopMenu : MonoBehaviour
{
    [SerializeField]
    private ItemType btnType;
    [SerializeField]
    private Button btn;
    [SerializeField]
    private Text alertText;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private GameObject alertObj;

    //참조 알림이 필요 없을 경우
    [SerializeField]
    bool IsNeedAlert = true;



    private void Start()
    {
        // 버튼 이벤트 입력
        btn.onClick.AddListener(() => { ShopManager.Instance.OnClickShopBtnInGroup(btnType); });
        UpdateTitleText();
    }

    public int CurrentAlertAmount
    {
        get
        {
            // Recomputed on every read, and UpdateAlertUI reads it twice.
            return ShopManager.Instance.GetPayAbleItemAmount(btnType);
        }
    }

    public void UpdateAlertUI()
    {
        if (!(IsNeedAlert)) return;

        alertObj.SetActive(CurrentAlertAmount > 0);
        alertText.text = CurrentAlertAmount.ToString();
    }

    private void UpdateTitleText()
    {
        titleText.text = Language.Instance.Get(ConstValue.ItemTypeTag, btnType.ToString().ToLower());
    }
}
