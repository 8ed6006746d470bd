/*
 * Shows a promotion level, stored from 0 and displayed from 1, with previous and next buttons. The
 * buttons step SimultaionTank's PromotionLevel and refresh the popup.
 */
using AlsaVo;
using UnityEngine;
using UnityEngine.UI;

public class PromotionLevelControl : MonoBehaviour
{
    [SerializeField] Text levelText;
    [SerializeField] Button prvBtn;
    [SerializeField] Button nextBtn;
    int focusedLevel;
    int currentLevel;

    const string currentLvTag = "promotionLevelForm";
    const string prevLvTag = "promotionPreview";
    const string popupKey = "popup";

	private void Start()
	{
        prvBtn.onClick.AddListener(OnClickPrevBtn);
        nextBtn.onClick.AddListener(OnClickNextBtn);
    }

	public void InitUI(int focusedLv, int currentLv)
    {
        focusedLevel = focusedLv;
        currentLevel = currentLv;
        UpdateUI();
    }

    private void UpdateUI()
    {
        levelText.text = (focusedLevel + 1).ToString();
        // Uses the current-level text when the focused level equals the current one, and the
        // preview text otherwise; e.g. focused level 0 is shown as "1".
        levelText.text = string.Format(Language.Instance.Get(popupKey,
            focusedLevel == currentLevel ? currentLvTag: prevLvTag), (focusedLevel+1).ToString("N0"));
        // White for the current level, red for a level above it, grey for a level below it.
        levelText.color = (currentLevel == focusedLevel) ? Color.white : (focusedLevel > currentLevel) ? Color.red : Color.grey;
        // Previous is hidden at focused level 0 and next at focused level 2, which limits clicks
        // to that range.
        prvBtn.gameObject.SetActive(focusedLevel != 0);
        nextBtn.gameObject.SetActive(!(focusedLevel == 2));
    }

    public void OnClickPrevBtn()
    {
        focusedLevel = --SimultaionTank.Instance.PromotionLevel;
        UpdateUI();
        PopUpManager.Instance.UpdatePopup();
    }
    public void OnClickNextBtn()
    {
        focusedLevel = ++SimultaionTank.Instance.PromotionLevel;
        UpdateUI();
        PopUpManager.Instance.UpdatePopup();
    }
}
