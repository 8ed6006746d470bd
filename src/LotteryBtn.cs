/*
 * One slot in the lottery view. InitData fills it from a DataWeaponItem with images and a grade
 * icon, plus either the lottery obtain count or a dark panel when the item is out of the lottery.
 * A click opens a weapon preview popup, and UpdateUI redraws from the stored item.
 */
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;

public class LotteryBtn : MonoBehaviour
{
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private Button linkedBtn;
    [SerializeField]
    private DataWeaponItem itemData;
    [Space]
    [SerializeField]
    private Image[] itemImage;
    [SerializeField]
    private ImageGroupInSlot imgGroup;
    [SerializeField]
    private Image boundaryImg;
    [SerializeField]
    private Image rankImg;
    [SerializeField]
    private Text obtainCountText;

    [SerializeField]
    private GameObject blackPanelImg;

    private const string introAnimKey = "LotterBtnIntro";

    private void Start()
    {
        linkedBtn.onClick.AddListener(OnClickBtn);
    }
    public void PlayIntroAnim()
    {
        anim.Play(introAnimKey);
    }

    public void OnClickBtn()
    {
        // Clicks are ignored while the tutorial panel is shown, and goods items open no preview.
        if (TutorialManager.Instance.IsTutoPanelOn)
        {
            return;
        }
        if (itemData.IsGoodsItem == false)
        {
            PopUpManager.Instance.ShowPopUpForWeaponPreview(itemData);
        }
    }


    public void InitData(DataWeaponItem data)
    {
        this.itemData = data;
        this.imgGroup.UpdateUI(data);
        if (itemData.IsOutOfLottery)
        {
            this.obtainCountText.gameObject.SetActive(false);
            this.blackPanelImg.SetActive(true);
        }
        else
        {
            this.obtainCountText.gameObject.SetActive(true);
            // Shows the count obtained from the lottery against the lottery total, using
            // ConstValue.obtainInfoFormat.
            this.obtainCountText.text = string.Format(ConstValue.obtainInfoFormat, itemData.currentFromLotteryCount, itemData.lotteryCount);
            this.blackPanelImg.SetActive(false);
        }
        this.rankImg.sprite = ColorSetting.GetRankSprite(data.grade);
    }

    public void UpdateUI()
    {
        // Redraws from the item last passed to InitData or set in the inspector.
        InitData(itemData);
    }
}
