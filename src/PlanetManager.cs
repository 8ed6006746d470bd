/*
 * Singleton behind the planet selection panel. After player data has loaded, Start builds one
 * PlanetList per PlanetData under rootTrs, locks each whose Index is above TankManager's
 * BestAreaIndex, and moves the swiper to the current planet. Each change of swiper index refreshes
 * the title and state texts. A click on the centered entry either shows a message, closes the
 * panel, or sets and saves the current planet and loads its scene. planetLists and planetDatas
 * share indices, and the panel is shown and hidden by toggling rootCanvas, not the GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlsaVo;
using UnityEngine.UI;

public class PlanetManager : MonoBehaviour
{
    private static PlanetManager instance;
    public static PlanetManager Instance { get { return instance; } }
    public SwiperWrapper swiperWrapper;
    [SerializeField] Canvas rootCanvas;
    [SerializeField] Transform rootTrs;
    [SerializeField] PlanetList planetListPrefab;

    [SerializeField] List<PlanetData> planetDatas;
    List<PlanetList> planetLists;

    [SerializeField] Text planetTitleText;
    [SerializeField] Text planetStateTopText;
    [SerializeField] Text planetStateBottomText;

    [SerializeField] EventTicketView eventTicketView;
    const string playSceneNameForm = "NewPlay{0}";

    private void Awake()
    {
        // A second instance destroys itself at once and returns before subscribing, so only the
        // first instance registers OnClickEnter.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        swiperWrapper.OnClickCurrentIndex += OnClickEnter;
    }

    /// <summary>
    /// Maps the state index chosen in UpdateTextUI to a localized string by panel and key; any
    /// index outside 0 to 4 gives an empty string.
    /// </summary>
    string GetBotStateStrs(int index)
    {
        switch (index)
        {
            case 0:// Conquering
                return Language.Instance.Get("planetPanel", "conquereOnGoin");
            case 1:// Already Completed
                return Language.Instance.Get("planetPanel", "conquereCompleted");
            case 2:// Locked
                return Language.Instance.Get("planetPanel", "locked");
            case 3:// wait For Update
                return Language.Instance.Get("ConstValue", "waitForUpdate");
            case 4:// Rank Battle
                return Language.Instance.Get("planetPanel", "challengeRankBattle");
            default: return string.Empty;
        }
    }

    IEnumerator Start()
    {
        // Swiper setup reads TankManager progress and the planet data, so it waits until the save
        // manager reports that all data is loaded.
        yield return new WaitUntil(() => { return PlayerDataSaveManager.Instance.IsLoadAll; });
        InitSwiper();
        OnChanged();
        // Moves the swiper to the position given by TankManager's current planet index.
        swiperWrapper.Go(TankManager.Instance.CurrentPlanetIndex);
    }
    /// <summary>
    /// Instantiates the entries in planetDatas order, so planetLists[i] belongs to planetDatas[i].
    /// swiperWrapper.Init runs after every child exists, and the change handler is subscribed after
    /// that.
    /// </summary>
    void InitSwiper()
    {
        planetLists = new List<PlanetList>();
        for (int i = 0; i < planetDatas.Count; i++)
        {
            PlanetList planetList = Instantiate(planetListPrefab, rootTrs);
            // An entry is locked when its planet lies beyond the best area reached; e.g. with
            // BestAreaIndex 2, Index 3 is locked and Index 2 is open.
            planetList.SetLock((planetDatas[i].Index > TankManager.Instance.BestAreaIndex));
            planetList.SetPlanetSprite(planetDatas[i].PlanetSprite);
            planetList.SetBossSprite(planetDatas[i].bossSprite);
            planetLists.Add(planetList);
        }
        swiperWrapper.Init();
        swiperWrapper.OnChangeIndex += OnChanged;
        OnChanged();
    }
    /// <summary>
    /// Applies the same lock rule as InitSwiper to the existing entries; InitSwiper must have run
    /// first, because that is where planetLists is created.
    /// </summary>
    public void UpdateLockUI()
    {
        for (int i = 0; i < planetLists.Count; i++)
        {
            planetLists[i].SetLock((planetDatas[i].Index > TankManager.Instance.BestAreaIndex));
        }
    }
    /// <summary>
    /// Picks the bottom status by comparing the planet's Index with the best area. Example with
    /// BestAreaIndex 3: Index -1 gives 4, 2 gives 1, 3 gives 0 (or 3 when the planet waits for an
    /// update), and 5 gives 2.
    /// </summary>
    public void UpdateTextUI()
    {
        int currentIndex = swiperWrapper.CurrentIndex;
        PlanetData planetData = planetDatas[currentIndex];
        int bestStageIndex = TankManager.Instance.BestAreaIndex;
        int targetStageIndex = planetData.Index;
        int strIndex = 0;
        if (targetStageIndex < 0)
        {
            strIndex = 4;//rank Battle
        }
        else if (targetStageIndex < bestStageIndex)
        {
            strIndex = 1;//Conquer Completed
        }
        else if (targetStageIndex == bestStageIndex)
        {
            strIndex = (planetData.IsNeedToWaitUpdate) ? 3 : 0;//Conquering
        }
        else
        {
            strIndex = 2;//Locked
        }

        planetTitleText.text = planetData.PlanetName;
        // The top status line is visible only for the planet the player is currently on.
        planetStateTopText.gameObject.SetActive(targetStageIndex == TankManager.Instance.CurrentPlanetIndex);
        planetStateBottomText.text = GetBotStateStrs(strIndex);
    }

    /// <summary>
    /// Unsubscribes both swiper handlers. On a destroyed duplicate, removing a handler that was
    /// never added does nothing, as usual for C# events.
    /// </summary>
    void OnDestroy()
    {
        swiperWrapper.OnClickCurrentIndex -= OnClickEnter;
        swiperWrapper.OnChangeIndex -= OnChanged;
    }

    /// <summary>
    /// Runs when the centered entry is clicked. The checks run in this order: a locked planet shows
    /// a message, the current planet just closes the panel, and a planet waiting for an update
    /// shows a message. Only after all three is a switch made.
    /// </summary>
    void OnClickEnter()
    {
        int targetStageIndex = planetDatas[swiperWrapper.CurrentIndex].Index;

        if (targetStageIndex > TankManager.Instance.BestAreaIndex)
        {
            MessageManager.Instance.Open(ConstValue.clearPrevPlanetMsg, 3f);
            return;
        }

        if (targetStageIndex == TankManager.Instance.CurrentPlanetIndex)
        {
            SetActiveCanvas(false);
            return;
        }
        if (planetDatas[swiperWrapper.CurrentIndex].IsNeedToWaitUpdate)
        {
            MessageManager.Instance.Open(ConstValue.waitForUpdateMsg, 3f);
            return;
        }

        // A negative Index marks the rank battle entry. It keeps the current planet index and
        // leaves Init.CurrentLoadScene unchanged, so the scene set earlier is loaded.
        int nextIndex = (targetStageIndex >= 0) ? targetStageIndex : TankManager.Instance.CurrentPlanetIndex;
        TankManager.Instance.CurrentPlanetIndex = nextIndex;
        // Saving before the scene load keeps the chosen planet through the transition.
        PlayerDataSaveManager.Instance.Save(isNeedCheckNewPlayer: true);
        if (targetStageIndex >= 0)
        {
            Init.CurrentLoadScene = planetDatas[swiperWrapper.CurrentIndex].SceneName;
        }
        LoadingSceneManager.LoadScene(Init.CurrentLoadScene, 0f);
    }
    public void OnClickBackBtn()
    {
        SetActiveCanvas(false);
    }
    /// <summary>
    /// Showing refreshes the locks, recenters the swiper on the current planet and updates the
    /// event ticket view. Hiding fades that view out by setting its alpha to 0.
    /// </summary>
    public void SetActiveCanvas(bool IsActive)
    {
        rootCanvas.enabled = IsActive;
        if (IsActive)
        {
            UpdateLockUI();
            swiperWrapper.Go(TankManager.Instance.CurrentPlanetIndex);
            EventTicketViewUpdateUI();
        }
        else
        {
            EventTicketViewUIOff();
        }
    }
    /// <summary>
    /// When no view is assigned, searches the scene and caches the result; if the scene has none,
    /// the update is skipped.
    /// </summary>
    void EventTicketViewUpdateUI()
    {
        if (eventTicketView == null)
        {
            eventTicketView = FindObjectOfType<EventTicketView>();
            if (eventTicketView == null)
            {
                return;
            }
        }
        eventTicketView.UpdateView();
    }
    /// <summary>
    /// Uses the same lookup as EventTicketViewUpdateUI, and hides the view through its alpha
    /// instead of deactivating it.
    /// </summary>
    void EventTicketViewUIOff()
    {
        if (eventTicketView == null)
        {
            eventTicketView = FindObjectOfType<EventTicketView>();
            if (eventTicketView == null)
            {
                return;
            }
        }
        eventTicketView.ViewAlpha = 0f;
    }
    /// <summary>
    /// True while rootCanvas is enabled, which is the only switch SetActiveCanvas changes.
    /// </summary>
    public bool IsPlanetPanelOn { get { return rootCanvas.enabled; } }
    private void OnChanged()
    {
        UpdateTextUI();
    }
}
