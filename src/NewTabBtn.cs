/*
 * A tab button in a group of tabs that shows at most one tab as selected at a time. The editor
 * fills missing references. Start waits for PlayerDataSaveManager to finish loading, then sets the
 * localized label and wires the click. Every tab listens to EventTabClick: the tab that posted it
 * hides its unselected overlay, and all others show theirs. The tab with index 0 selects itself at
 * start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;

public class NewTabBtn : MonoBehaviour
{
	[SerializeField]
    private RectTransform rectTrs;
    [SerializeField]
    private Button button;
    [SerializeField]
	private string tabName = string.Empty;

    [SerializeField]
    private Text tabText;

    [SerializeField]
    private GameObject unselectedPanelObj;

	[Space(20f)]
	public int tabIndex;
	public ItemType filterType;

	public WeaponBtn linkedWeaponBtn;

	private void OnValidate()
    {
        if(rectTrs == null)
        {
            // Editor-only: references left empty in the inspector are looked up on this
            // GameObject.
            rectTrs = GetComponent<RectTransform>();
        }

        if(button == null)
        {
            button = GetComponent<Button>();
            if (button == null)
            {
                // ScrollRectBtn is stored in a Button field, so it derives from Button;
                // transitions are turned off so no tint or swap plays.
                button = gameObject.AddComponent<ScrollRectBtn>();
                button.transition = Selectable.Transition.None;
            }
        }

        if (tabText == null)
        {
            tabText = GetComponentInChildren<Text>();
        }
    }

    // Use this for initialization
    IEnumerator Start ()
    {
        // PlayerDataSaveManager가 데이터를 모두 불러온 후 시작해야 합니다.
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);

        // Overwritten at once by UpdateTabName, so tabName only shows if the lookup fails before
        // that assignment.
        tabText.text = tabName;
		UpdateTabName();

        button.onClick.AddListener(TabSelect);
        EventManager.Instance.AddListener(ConstValue.EventTabClick, new EventData(gameObject, (poster) =>
        {
            // Equals is compared against this component, so each tab reacts only to its own post.
            if (!poster.Equals(this))
            {
                TabUnselect();
                return;
            }
            unselectedPanelObj.SetActive(false);
        }));

        // If no tab has index 0, no tab starts selected; if several do, the last one to run Start
        // wins.
        if(tabIndex == 0)
        {
            TabSelect();
        }
	}

    private void TabSelect()
    {
        unselectedPanelObj.SetActive(false);
        EventManager.Instance.EventPost(ConstValue.EventTabClick, this);
    }

    private void TabUnselect()
    {
        unselectedPanelObj.SetActive(true);
    }

	private void UpdateTabName()
	{
		// The label key is the lowercased enum name, e.g. a filterType named Weapon looks up
		// weapon under ConstValue.ItemTypeTag.
		tabText.text = AlsaVo.Language.Instance.Get(ConstValue.ItemTypeTag, filterType.ToString().ToLower());
	}
}
