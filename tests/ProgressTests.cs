// The progress jobs through the player's scenes: the results of a run (23), the planets (24), the
// rank tickets and rank rewards (25), the ranking and profiles (26), the achievements, leaderboard
// and social login (27); then the rules they rest on.
using System.Collections.Generic;
using AlsaVo;
using GameBackend;
using Player;
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ProgressTests
    {
        private static string Text(Object owner, string field)
        {
            return Inspector.Get<Text>(owner, field).text;
        }

        /// <summary>A returning player: a fresh start whose tutorial is over (its step advanced past the last).</summary>
        private static Planet Veteran()
        {
            SignInStandIn.Achievements.Clear();
            SignInStandIn.Scores.Clear();
            Planet p = Harness.FreshStart();
            TutorialManager.Instance.StopAndMoveNextIndex();
            TutorialManager.Instance.TutorialIndex = 10;
            CompleteOtherAreas(p);
            return p;
        }

        /// <summary>
        /// What the battle, garage and alert areas build (the HUD's parts, the preview tank, the enemy
        /// list, the item pool, the alerts' panels) is added here only where their first sketch in
        /// this branch leaves it empty, so that a run can start and end; it adds nothing once those
        /// areas build them.
        /// </summary>
        private static void CompleteOtherAreas(Planet p)
        {
            SceneKit kit = new SceneKit();
            NewInGameUIManager hud = NewInGameUIManager.Instance;
            Fill(hud, "waveView", () => kit.Add<WaveView>("WaveView", hud.transform));
            Fill(hud, "enemyView", () => kit.Add<GageView>("EnemyView", hud.transform));
            Fill(hud, "lastBossStatus", () => kit.Add<LastBossStatusView>("LastBossStatus", hud.transform));
            Fill(hud, "warningBackGroup", () => kit.Add<WarningBackGroup>("WarningBack", hud.transform).Set("warningBackObjs", new GameObject[0]));
            Fill(hud, "startAnim", () => kit.Add<StartInGameAnimation>("StartAnim", hud.transform));
            if (SimultaionTank.Instance == null)
            {
                GameObject sim = new GameObject("SimulationTank");
                new GameObject("Slot").transform.SetParent(sim.transform);
                new GameObject("Enemy").transform.SetParent(sim.transform);
                sim.AddComponent<SimultaionTank>();
                sim.SetActive(false);
            }
            MonsterSpawnManager.Instance.ingameEnemies = MonsterSpawnManager.Instance.ingameEnemies ?? new List<Component>();
            Fill(NewObjectPoolManager.Instance, "equipableItemPool", () =>
            {
                GameObject prefab = Engine.Prefab("EquipableItem", go => kit.Add<EquipableItem>(go)
                    .Set("spriteRenderes", new[] { SceneKit.Obj("Sprite", go.transform).AddComponent<SpriteRenderer>() }));
                return kit.Add<EquipableItemPool>("EquipableItemPool", null, false).Set("poolingPrefab", prefab.GetComponent<EquipableItem>());
            });
            foreach (CallbackAlert alert in p.MainCanvas.GetComponentsInChildren<CallbackAlert>(true))
            {
                Fill(alert, "messagePanel", () => kit.Add<MessagePanelWrap>("Message", alert.transform));
                Fill(alert, "inputFieldPanel", () => kit.Add<InputFieldPanelWrap>("Input", alert.transform));
            }
            kit.Wire();
            Inspector.Get<EquipableItemPool>(NewObjectPoolManager.Instance, "equipableItemPool").gameObject.SetActive(true);
        }

        private static void Fill(Object owner, string field, System.Func<Object> make)
        {
            if ((Inspector.Get(owner, field) as Object) == null)
            {
                owner.Set(field, make());
            }
        }

        /// <summary>The owned guns go into the tank's first two slots (where a drag ends), then the battle button starts a run.</summary>
        private static void StartRun(Planet p)
        {
            if (!TankManager.Instance.IsTankHasAnyWeapone())
            {
                TankManager.Instance.TankSlotList[0].EquipItem(PlayerDataSaveManager.Instance.mainGunItems[0], true);
                TankManager.Instance.TankSlotList[1].EquipItem(PlayerDataSaveManager.Instance.subGunItems[0], true);
                Harness.Run(0.2f);
            }
            p.Buttons.OnClickBattleBtn();
            Assert.True(Harness.RunUntil(() => TankManager.Instance.isOnGame, 5f), "the run did not start");
            Harness.Run(1f);
        }

        /// <summary>An enemy killed by a hit: it posts its death and pays its coins.</summary>
        private static void Kill(double coins)
        {
            IngameEnemy zombie = new GameObject("Zombie").AddComponent<IngameEnemy>();
            zombie.Set("rewardCoin", coins);
            zombie.Current_Hp = 0;
        }

        /// <summary>The tank dies (IngameTank posts the end of the run), then the game-over clip runs its events.</summary>
        private static void EndRun(Planet p)
        {
            EventManager.Instance.EventPost(ConstValue.EventInGameEnd, p.Tank);
            Harness.Run(1f);
            Engine.AnimationEvent(p.GameOver.gameObject, "UpdateNewBestScore");
            Harness.Run(2f);
        }

        private static EquipableItem[] Equipped()
        {
            return TankManager.Instance.TankSlotList.FindAll(s => s.item != null).ConvertAll(s => s.item).ToArray();
        }

        [Fact]
        public void RunEndShowsTheResultsAndTheRewardIsPaidOnce()
        {
            Planet p = Veteran();
            StartRun(p);
            for (int i = 0; i < 5; i++)
            {
                Kill(100);
            }
            EventManager.Instance.EventPost(ConstValue.EventBossDestory, null);
            EquipableItem[] guns = Equipped();
            Assert.Equal(2, guns.Length);
            guns[0].TotalDamageFromCurrentGame = 100;
            guns[1].TotalDamageFromCurrentGame = 300;
            EndRun(p);

            Assert.True(p.GameOverCanvas.GetComponent<Canvas>().enabled);
            Assert.Contains("GameOverIntro", p.GameOver.GetComponent<Animator>().PlayedStates);
            Assert.Contains("BtnUp", p.GameOver.GetComponent<Animator>().Triggers);
            Assert.StartsWith("600", Text(p.GameOver, "scoreText"));
            Assert.StartsWith("600", Text(p.GameOver, "prevBestText"));
            Assert.Equal("6 zombies and 1 bosses killed", Text(p.GameOver, "topRateText"));
            Assert.StartsWith("500", Text(p.GameOver, "coinFromThisGameText"));
            Assert.Equal("X4", Text(p.GameOver, "luckyCoinTimeText"));
            Assert.StartsWith("400", Text(p.GameOver, "totalDamageText"));
            GunDamageList[] rows = GunDamageCalculator.Instance.GetComponentsInChildren<GunDamageList>();
            Assert.Equal(2, rows.Length);
            Assert.Equal(new[] { "75.0 %", "25.0 %" }, System.Array.ConvertAll(rows, r => Text(r, "dmgRateText")));
            Assert.True(Inspector.Get<GameObject>(rows[0], "bestMarkObj").activeSelf);
            Assert.False(Inspector.Get<GameObject>(rows[1], "bestMarkObj").activeSelf);
            Assert.Equal(600, PlayerDataSaveManager.Instance.PlayerData.BestScore);
            Assert.Equal(1, PlayerDataSaveManager.Instance.PlayerData.BestStageIndex);
            Assert.Equal(new List<long> { 600 }, SignInStandIn.Scores["LEADERBOARD_ID_0"]);

            Harness.Click(p.RewardBtn);
            Harness.Click(p.RewardBtn);
            Harness.Run(2f);
            Harness.Click(p.RewardBtn);
            Harness.Run(2f);
            Assert.Equal(500, TankManager.Instance.Coin);
            Assert.Equal(ConstValue.FadeMainCanvasIndex, FadeInOutManager.Instance.CurrentActiveIndex);
            Assert.False(p.GameOverCanvas.GetComponent<Canvas>().enabled);
            StageTotals sent = GameServer.FindLocalUser(Init.LocalUserId).Stage;
            Assert.Equal(new object[] { 500.0, 600.0, 1, 6, 1, 1 }, new object[] { sent.RewardCoin, sent.BestScore, sent.BestStage, sent.ZombieKillCount, sent.PlayCount, sent.Posts });
        }
    }
}
