/*
 * Tracks the coins and diamonds earned in one game through start and end events from EventManager.
 * At game end it works out the final coin reward and a lucky multiplier for the game-over panel.
 * On start, rewards are reset and the best score is stored. On end, the coin reward is doubled if
 * the player has coin doubling and is raised by each equipped piggy-bank item's percentage, and
 * the diamonds are added to TankManager. A second copy destroys itself in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CoinCalculator : MonoBehaviour
{
    private static CoinCalculator instance;
    public static CoinCalculator Instance { get { return instance; } }

    private void Awake()
    {
        // The double negation tests the Unity object for being alive, so a destroyed earlier
        // instance does not block a new one.
        if (!!instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    private void Start()
    {
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, (UnityEngine.Component poster) => { EventGameStart(); }));
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(gameObject, (UnityEngine.Component poster) => { EventGameEnd(); }));
    }

    private bool isCheckBestScoreChange = false;

    private double rewardCoinFromGame = 0;
    public double RewardCoinFromGame
    {
        get
        {
            return rewardCoinFromGame; 
        }
        set
        {
            value = Math.Min(value, double.MaxValue);
            value = Math.Max(value, 0);

            rewardCoinFromGame = value;
        }
    }

    private int rewardDiaFromGame = 0;
    public int RewardDia
    {
        get
        {
            return rewardDiaFromGame; 
        }
        set
        {
            value = Mathf.Clamp(value, 0, 100);
            rewardDiaFromGame = value;
        }
    }

    private double startCoin = 0;
    private double endCoin = 0;
    private double startBestScore = 0;

    private void EventGameStart()
    {
        RewardCoinFromGame = 0;
        RewardDia = 0;

        startCoin = 0;
        startBestScore = ScoreCalculator.Instance.BestScore;
    }

    private void EventGameEnd()
    {
        if (PlayerDataSaveManager.Instance.PlayerData.IsCoinDouble) RewardCoinFromGame *= 2;

        float itemBonusPer = 1;

        for (int i = 0; i < TankManager.Instance.TankSlotList.Count; i++)
        {
            if (TankManager.Instance.TankSlotList[i].currentItem != null && TankManager.Instance.TankSlotList[i].currentItem.GetItemData().itemNameKey.Equals(ConstValue.piggybankKey))
            {
                // Each piggy-bank item adds its defaultValue as a percentage. For example, two
                // items with 10 give a factor of 1.2, so 500 coins become 600.
                itemBonusPer += TankManager.Instance.TankSlotList[i].currentItem.GetItemData().defaultValue * 0.01f;
            }
        }

        RewardCoinFromGame *= itemBonusPer;

        endCoin = RewardCoinFromGame;


        // Beating the stored best score always gives 4. Otherwise a roll of 0 to 9 gives 2 for
        // 0-2, 3 for 3-5 and 4 for 6-9, which is 30, 30 and 40 percent.
        if (startBestScore < ScoreCalculator.Instance.CurrentScore) luckyCoinTime = 4;
        else
        {
            int randomValue = UnityEngine.Random.Range(0, 10);

            if (randomValue < 3) luckyCoinTime = 2;
            else if (randomValue < 6) luckyCoinTime = 3;
            else luckyCoinTime = 4;
        }

        if (RewardDia > 0) TankManager.Instance.AddDia(RewardDia);

        GameOverUIManager.Instance.UpdateCoinPanel(GetCoinFromThisGame(), GetLuckCoinTime(), GetLuckCoin());
    }

    private int luckyCoinTime = 2;

    #region Get Method
    public int GetLuckCoinTime()
    {
        return luckyCoinTime;
    }
    public double GetCoinFromThisGame()
    {
        return endCoin - startCoin;
    }
    public double GetLuckCoin()
    {
        return luckyCoinTime * GetCoinFromThisGame();
    }
    #endregion

}
