/*
 * Shows one item-detail popup in three modes (lobby weapon button, shop and preview) and runs the
 * buy, upgrade and promotion actions from its buttons. Each Show method records the item and
 * whether the popup is in shop mode, opens the popup, positions it, fills the viewer and equips
 * the item on the simulation tank. The buy button reads that shop flag to choose between purchase
 * and upgrade. Visibility is tracked through the canvas group alpha and also switches the tank
 * simulation. The popup starts hidden once all saved player data has loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;

public class PopUpManager : MonoBehaviour
{
    private static PopUpManager instance;
    public static PopUpManager Instance
    {
        get { return instance; }
    }
    Camera mainCamera;

    [SerializeField] Canvas popupCs;

	[SerializeField] CanvasGroup cg;

    [SerializeField] DataItem CurrentItemData;

	[SerializeField] Image backImg;
	[SerializeField] RectTransform backRectTrs;
	[SerializeField] Image rootImg;
    [SerializeField] RectTransform rootRtrs;

    [Space(20), Header("----Content UI Obj----")]
    public Viewer popUpView;
    [Header("----------------------")]
    public Button buyBtn;
    public Button promotionBtn;

	bool IsOnShop = false;
	RectTransform canvasRectTrs;
	[SerializeField] RectTransform leftLimitRectTrs;
	[SerializeField] RectTransform rightLimitRectTrs;

	public bool IsProBtnOn
	{
		get
		{
			return promotionBtn.gameObject.activeInHierarchy;
		}

		set
		{
			promotionBtn.gameObject.SetActive(value);
		}
	}


    /// <summary>
    /// The first instance becomes the singleton; any later one destroys its whole GameObject at
    /// once.
    /// </summary>
    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;
    }

    IEnumerator Start()
    {
		buyBtn.onClick.AddListener(OnClickBuyBtn);
		promotionBtn.onClick.AddListener(OnClickPromotionBtn);

		// A click elsewhere closes the popup, but only when it is showing.
		EventData eventData = new EventData(gameObject, (poster) =>
		{
			if (IsPopupOn())
				SetActivePopup(false);
		});

		EventManager.Instance.AddListener(ConstValue.EventClickOther, eventData);
		EventManager.Instance.AddListener(ConstValue.EventClickOther, eventData);


		mainCamera = Camera.main;
        canvasRectTrs = popupCs.GetComponent<RectTransform>();

        // Hides the popup only after the save manager reports that everything has loaded.
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);

        SetActivePopup(false);
    }

    public void ShowPopUpForWeaponBtn(WeaponBtn btn)
    {
        DataWeaponItem data = btn.itemData;
		IsOnShop = false;
		CurrentItemData = data;

        SetActivePopup(true);

        Vector3 worldPos = btn.btnRtrs.transform.position;

        // Viewport x runs 0 to 1 across the screen. Using it as both anchor and pivot lines the
        // same fraction of the panel up with the button: a button at 25% of the width gives anchor
        // and pivot 0.25.
        Vector2 pivotPos = (Vector2)WorldposToViewpos(worldPos);

        backRectTrs.anchorMax = new Vector2(pivotPos.x, backRectTrs.anchorMax.y);
        backRectTrs.anchorMin = new Vector2(pivotPos.x, backRectTrs.anchorMin.y);
        backRectTrs.pivot = new Vector2(pivotPos.x, backRectTrs.pivot.y);

        Color titleColor = GetTitleColorByIndex(data, 0);
		rootImg.gameObject.SetActive(true);

		// The root image is shown and aligned on the same fraction, so it follows the button as
		// well.
		rootRtrs.anchorMax = new Vector2(pivotPos.x, rootRtrs.anchorMax.y);
		rootRtrs.anchorMin = new Vector2(pivotPos.x, rootRtrs.anchorMin.y);
		rootRtrs.pivot = new Vector2(pivotPos.x, rootRtrs.pivot.y);

		popUpView.UpdateViewerForWeaponBtnInLobby(data, titleColor);

		EquipCurrentItem();
	}

	public void ShowPopUpForShopByWeaponItem(DataWeaponItem itemData)
	{
		IsOnShop = true;
		CurrentItemData = itemData;

		SetActivePopup(true);

		Color titleColor = GetTitleColorByIndex(itemData, 1);
		// This mode has no button position, so the panel is centred at 0.5 and the root image is
		// hidden.
		SetPopupPosToMidAndTurnOffRootImg();

		popUpView.UpdateViewerForShop(itemData, titleColor, -1);
		EquipCurrentItem();
	}

    public void ShowPopUpForWeaponPreview(DataWeaponItem itemData)
    {
        IsOnShop = false;
        CurrentItemData = itemData;

        SetActivePopup(true);

        Color titleColor = GetTitleColorByIndex(itemData, 0);
        SetPopupPosToMidAndTurnOffRootImg();

        popUpView.UpdateViewerForPreview(itemData, titleColor);
        EquipCurrentItem();
    }

	public void EquipCurrentItem()
	{
		TankManager.Instance.simulationTank.EquipItem(CurrentItemData as DataWeaponItem);
    }

    void SetPopupPosToMidAndTurnOffRootImg()
    {
        rootImg.gameObject.SetActive(false);
        float pivotPos = 0.5f;
        backRectTrs.anchorMax = new Vector2(pivotPos, backRectTrs.anchorMax.y);
        backRectTrs.anchorMin = new Vector2(pivotPos, backRectTrs.anchorMin.y);
        backRectTrs.pivot = new Vector2(pivotPos, backRectTrs.pivot.y);
    }

    /// <summary>
    /// Index 0 is upgrade: shop items are coloured by price and others get the lottery colour.
    /// Index 1 is buy and is always coloured by price. Any other index stays grey.
    /// </summary>
    private Color GetTitleColorByIndex(DataItem dataItem, int index)
    {
        Color titleColor = Color.grey;

        switch (index)
        {
            //Upgrade
            case 0:
                titleColor = dataItem.IsSellInShop ? ColorSetting.GetColorByPrice(dataItem.needCoinForBuy) : ColorSetting.GetLotteryItemColor();
                break;

            //Buy
            case 1:
                titleColor = ColorSetting.GetColorByPrice(dataItem.needCoinForBuy);
                break;
        }

        return titleColor;
    }

    /// <summary>
    /// Visibility is judged by alpha alone, not by whether the canvas is enabled.
    /// </summary>
    public bool IsPopupOn()
	{
        return cg.alpha > 0f;
	}

	/// <summary>
	/// Opening turns the viewer on and caches the panel, root and screen widths. Closing is skipped
	/// entirely while tutorial panel 8 is showing, so the popup, its alpha and the simulation flag
	/// stay as they are.
	/// </summary>
	public void SetActivePopup(bool isActive)
	{
		if (isActive)
        {
            if (!popUpView.gameObject.activeInHierarchy)
            {
                popUpView.gameObject.SetActive(true);
            }

            backPanelWidth = backRectTrs.rect.width;
            rootWidth = rootRtrs.rect.width;
            screenWidth = Screen.width;
        }
        else if (TutorialManager.Instance && TutorialManager.Instance.IsTutoPanelOn && TutorialManager.Instance.TutorialIndex == 8)
        {
            return;
        }

        popupCs.enabled = isActive;
		cg.alpha = isActive ? 1f : 0f;
		// Simulation mode follows the popup, so closing it also ends the tank simulation.
		TankManager.Instance.IsSimulation = isActive;
	}

	public DataItem GetNowPopupData()
	{
		return CurrentItemData;
	}

	public Vector3 ViewposToWorldPos(Vector3 viewPos)
	{
		return mainCamera.ViewportToWorldPoint(viewPos);
	}

	public Vector3 WorldposToViewpos(Vector3 worldPos)
	{
		return mainCamera.WorldToViewportPoint(worldPos);
	}

	public Vector3 WorldposToScreenPos(Vector3 worldPos)
	{
		return mainCamera.WorldToScreenPoint(worldPos);
	}

	Vector3 ViewToScreenPos(Vector3 viewPos)
	{
		return mainCamera.ViewportToScreenPoint(viewPos);
	}

	/// <summary>
	/// In shop mode the button buys, and a sold-out item shows a 3-second message instead. Outside
	/// the shop the same button upgrades.
	/// </summary>
	public void OnClickBuyBtn()
	{
		if(IsOnShop)
		{
			if ((CurrentItemData as DataWeaponItem).IsSoldOut)
			{
				MessageManager.Instance.Open(ConstValue.maxObtainCountMsg, 3f);
				return;
			}

			BuyItem();
		}
		else
		{
			UpgradeItemProcess();
		}

    }

	public void OnClickPromotionBtn()
	{
		PromotionProcess();
	}

	/// <summary>
	/// Buys from outside the popup: it replaces the current item and skips the popup refresh and
	/// the weapon-button update event.
	/// </summary>
	public void BuyProcess(DataWeaponItem dataItem)
	{
		CurrentItemData = dataItem;
		BuyItem(false);
	}

	void BuyItem(bool isNeedUIUpdate = true)
	{
		// A purchase stops with a 3-second message when the connection has been lost.
		if (AlsaVo.Init.HasBeenUnconnected)
		{
			MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3f);
			return;
		}

		// Goods items go through their own purchase path; everything else is bought as a weapon.
		if (CurrentItemData.IsGoodsItem)
		{
			BuyGoodsProcess(isNeedUIUpdate);
		}
		else
		{
			BuyItemProcess(isNeedUIUpdate);
		}
	}

	void BuyItemProcess(bool isNeedUiUpdate = true)
	{
		DataWeaponItem dataItem = (DataWeaponItem)CurrentItemData;

		// 구매에 성공 했을 때
		if (dataItem.BuyProcess())
		{
			if (isNeedUiUpdate)
			{
				// 팝업창 UI 갱신
				popUpView.UpdateViewerForShop(dataItem, GetTitleColorByIndex(dataItem, 1));

				// 현재 사용하고 있는 무기 표시 갱신을 위해
				EventManager.Instance.EventPost(ConstValue.EventWeaponBtnNeedToUpdate);
			}
		}
	}

	void BuyGoodsProcess(bool isNeedUiUpdate = true)
	{
		CurrentItemData.BuyProcess();
	}

	/// <summary>
	/// Works only on weapon data, through the direct cast, and refreshes the lobby view only when
	/// the upgrade succeeds.
	/// </summary>
	void UpgradeItemProcess()
	{
		if (AlsaVo.Init.HasBeenUnconnected)
		{
			MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3f);
			return;
		}

		DataWeaponItem dataItem = (DataWeaponItem)CurrentItemData;

		// 업그레이드에 성공 했을 때
		if (dataItem.UpgradeProcess())
		{
			// 팝업창 UI 갱신
			popUpView.UpdateViewerForWeaponBtnInLobby(dataItem, GetTitleColorByIndex(dataItem, 0));
		}
	}



	/// <summary>
	/// On success the popup is closed (unless the tutorial blocks it), the item's button content is
	/// refreshed, and a reward alert names the promoted item.
	/// </summary>
	void PromotionProcess()
	{
		if (AlsaVo.Init.HasBeenUnconnected)
		{
			MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3f);
			return;
		}

		DataWeaponItem dataItem = (DataWeaponItem)CurrentItemData;

		// 승급에 성공 했을 때
		if (dataItem.PromotionProcess())
		{
			SetActivePopup(false);
			WeaponBtnManager.Instance.UpdateContent(dataItem);
			AlertManager.Instance.RewardAlert(string.Format(ConstValue.HasBeenPromotedMsg, dataItem.itemName), dataItem);
		}
	}

	/// <summary>
	/// The viewer's open index picks the refresh: 0 is the lobby view, 1 is the shop view, and any
	/// other value is the preview. Each passes 0 as the third argument. The current item is then
	/// equipped again on the simulation tank.
	/// </summary>
	public void UpdatePopup()
	{
		// Lobby타입에서 Popup이 열리고,
		//  다른 캐릭터에 대해 Popup을 팔 때 UI 갱신을 위해
		if (popUpView.currentOpendViewIndex == 0)
		{
			popUpView.UpdateViewerForWeaponBtnInLobby(CurrentItemData as DataWeaponItem, GetTitleColorByIndex(CurrentItemData, 0), 0);
		}
		else if (popUpView.currentOpendViewIndex == 1)
		{
			popUpView.UpdateViewerForShop(CurrentItemData as DataWeaponItem, GetTitleColorByIndex(CurrentItemData, 1), 0);
		}
		// 나머지에 대한 갱신
		else
		{
			popUpView.UpdateViewerForPreview(CurrentItemData as DataWeaponItem, GetTitleColorByIndex(CurrentItemData, 0), 0);
		}

		EquipCurrentItem();
	}

	/// <summary>
	/// Starting values only; each opening of the popup replaces them with measured widths.
	/// </summary>
	float screenWidth = 1920f;
    float backPanelWidth = 1070f;
    float rootWidth = 160f;
}
