using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PelranoScripts.UI;

/// <summary>
/// Scene singleton for the in-game HUD: tank HP gauge, wave, kill count toward the boss, score,
/// boss HP gauge, last-boss status, edge warnings and the pause panel, whose quit and restart
/// end the run early (the forced end) and go back to the lobby.
/// </summary>
public class NewInGameUIManager : MonoBehaviour
{
    private static NewInGameUIManager instance;
    public static NewInGameUIManager Instance
    {
        get { return instance; }
    }

    [SerializeField] private Image hpGageImg;
    [SerializeField] private WaveView waveView;
    [SerializeField] private Text clearCountText;
    [SerializeField] private Text scoreText;

    /// <summary>
    /// Boss HP gauge, shown in place of the kill count while a boss is out.
    /// </summary>
    [SerializeField] private GageView enemyView;
    public GageView EnemyView
    {
        get { return enemyView; }
    }
    public Color bossColor = Color.red;

    public LastBossStatusView lastBossStatus;
    public WarningBackGroup warningBackGroup;

    [SerializeField] private Animator bossTextAnim;
    [SerializeField] private StartInGameAnimation startAnim;
    [SerializeField] private Animator damagedEffectAnim;
    [SerializeField] private GameObject pausePanelObj;

    private const string clearCountFormat = "{0} / {1}";
    private const string bossAppearAnimKey = "BossAppear";
    private const string waveStartAnimKey = "WaveStart";

    /// <summary>
    /// The lobby canvas fades in 0.2 s after the in-game one starts fading out and takes 0.5 s;
    /// the callback waits past that, because a canvas still fading ignores the fade-out that a new
    /// start asks for.
    /// </summary>
    private const float backToLobbyDelay = 1f;

    private double maxHp;

    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
    }

    /// <summary>
    /// Wave index from MonsterSpawnManager, 0 for the first wave; shown counted from 1.
    /// </summary>
    public int CurrentWave
    {
        set { waveView.PlayWaveAnimation(value + 1); }
    }

    /// <summary>
    /// Kills in this wave, shown against the kills that bring out the boss.
    /// </summary>
    public int CurrentClearCount
    {
        set { clearCountText.text = string.Format(clearCountFormat, value, MonsterSpawnManager.Instance.GoalDestroyNumberForBossShowUp); }
    }

    /// <summary>
    /// The tank's HP as a share of the max given to InitUI; the gauge stays within 0..1.
    /// </summary>
    public double CurrentHp
    {
        set { hpGageImg.fillAmount = maxHp > 0 ? Mathf.Clamp01((float)(value / maxHp)) : 0f; }
    }

    public bool IsPausePanelOn
    {
        get { return pausePanelObj.activeSelf; }
    }

    /// <summary>
    /// At the start of a run: full HP gauge and no last-boss status left from the previous run.
    /// </summary>
    public void InitUI(double maxHp)
    {
        this.maxHp = maxHp;
        CurrentHp = maxHp;
        lastBossStatus.gameObject.SetActive(false);
    }

    public void SetScore(double score)
    {
        scoreText.text = StringNumber.ToStringInt(score);
    }

    /// <summary>
    /// True when a boss comes out: its HP gauge replaces the kill count. False at the start of a
    /// wave: the kill count comes back.
    /// </summary>
    public void PlayBossTextAnim(bool isBoss)
    {
        enemyView.gameObject.SetActive(isBoss);
        clearCountText.gameObject.SetActive(!isBoss);
        bossTextAnim.SetTrigger(isBoss ? bossAppearAnimKey : waveStartAnimKey);
    }

    /// <summary>
    /// The intro played when a run starts; it hides itself when its clip ends.
    /// </summary>
    public void SetActiveStartAnim(bool isActive)
    {
        startAnim.gameObject.SetActive(isActive);
    }

    public void TankDamagedEffect()
    {
        damagedEffectAnim.SetTrigger(ConstValue.TriggerTankDamaged);
    }

    /// <summary>
    /// Opens the pause panel and stops the game.
    /// </summary>
    public void OnClickPauseBtn()
    {
        SetActivePausePanel(true);
    }

    /// <summary>
    /// Closes the pause panel and resumes the game.
    /// </summary>
    public void OnClickBackBtn()
    {
        SetActivePausePanel(false);
    }

    /// <summary>
    /// Pause panel: leave the run and go back to the lobby.
    /// </summary>
    public void OnClickQuitBtn()
    {
        EndRunFromPause(null);
    }

    /// <summary>
    /// Pause panel: leave the run, go back to the lobby and start a new run from there, as the
    /// game-over screen's play button does.
    /// </summary>
    public void OnClickRestartBtn()
    {
        EndRunFromPause(delegate
        {
            OtherButtonManager.Instance.OnClickBattleBtn();
        });
    }

    private void SetActivePausePanel(bool isOn)
    {
        pausePanelObj.SetActive(isOn);
        Time.timeScale = isOn ? 0f : 1f;
    }

    /// <summary>
    /// Posts the forced end once per ending: only from the open panel, which closes here, and only
    /// while the run is on, so a run that already ended (EventInGameEnd) is not ended again.
    /// </summary>
    private void EndRunFromPause(UnityAction onLobby)
    {
        if (!IsPausePanelOn || !TankManager.Instance.isOnGame)
        {
            return;
        }

        SetActivePausePanel(false);
        EventManager.Instance.EventPost(ConstValue.EventInGameForcedEnd, this);

        // As when the tank dies: back to its start position, hidden until the lobby shows.
        TankManager.Instance.DeadTank();

        // Back to the lobby the way the game-over screen's home button goes.
        FadeInOutManager.Instance.FadeFromTo(ConstValue.FadeInGameCanvasIndex, ConstValue.FadeMainCanvasIndex, delegate
        {
            CameraController.Instance.ZoomIn();
            TankManager.Instance.SetTankActive(true);

            if (onLobby != null)
            {
                onLobby();
            }
        }, backToLobbyDelay);
    }
}
