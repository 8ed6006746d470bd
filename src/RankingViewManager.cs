/*
 * Scene-wide navigator over an ordered array of ranking panels, where index 1 is used as a
 * ProfileView. GoTo hides the current panel and shows the target. The back button steps back one
 * panel, or leaves the ranking scene from the first panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RankingViewManager : MonoBehaviour
{
    private static RankingViewManager instance;
    public static RankingViewManager Instance
    {
        get { return instance; }
    }

    [SerializeField]
    private RankViewPanel[] panels;
    public int CurrentIndex
    {
        get { return currentIndex; }
        // Clamping keeps the index in range: with three panels, GoTo(5) shows panel 2 and GoTo(-1)
        // shows panel 0.
        private set { currentIndex = Mathf.Clamp(value, 0, panels.Length - 1); }
    }

    [SerializeField]
    private NickNamePanel nickNamePanel;

    int currentIndex;

    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    public void GoTo(int index)
    {
        // The old panel is hidden before the index changes, since both calls go through
        // CurrentIndex.
        panels[CurrentIndex].SetActivePanel(false);
        CurrentIndex = index;
        panels[CurrentIndex].SetActivePanel(true);
    }

    public void GoBackToArea()
    {
        LoadingSceneManager.LoadScene(AlsaVo.Init.CurrentLoadScene, 0.0f);
    }

    public void OnClickBackBtn()
    {
        if (CurrentIndex == 0)
        {
            GoBackToArea();
        }
        else
        {
            // Going back also posts the rank back event and stops the profile tank's attack,
            // whichever panel was left.
            GoTo(CurrentIndex - 1);

            EventManager.Instance.EventPost(ConstValue.EventRankBackBtn);
            StopAttck();
        }
    }

    public void InitProfile(PlayerSaveData data)
    {
        // The ranking entry is not saved, so the player's own loaded save has none: it is made as
        // a new save makes it.
        if (data.rankingData == null)
        {
            data.rankingData = new DataRanking(data.local_user_id, data.nickName, -1, -1, -1, data.obtainTrophiesData);
        }
        (panels[1] as ProfileView).SetPlayerData(data, data.rankingData);
        (panels[1] as ProfileView).Init();
    }

    public void StopAttck()
    {
        (panels[1] as ProfileView).StopCurrentTankAttack();
    }

    public void SetTitleName(string nickName)
    {
        nickNamePanel.SetName(nickName);
    }
}
