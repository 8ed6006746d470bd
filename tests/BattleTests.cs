// The battle jobs (17-22): the start from the lobby's battle button, the tank's control, weapons and
// bullets, enemies and pickups, waves and bosses, and the tank's death, through the planet scene.
using System.Collections.Generic;
using System.Linq;
using Player;
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each fact starts from a fresh lobby through Lobby or Planet, drives the game with simulated
    /// touches, key presses, clicks and Harness.Run time steps, and checks the result by reading
    /// private fields through Inspector.
    /// </summary>
    public class BattleTests
    {
        /// <summary>
        /// These properties are expression-bodied, so every use reads the singleton anew, and a
        /// test sees the current instance even after a scene load.
        /// </summary>
        private static TankManager Tank => TankManager.Instance;
        private static IngameTank Body => IngameTank.Instance;
        private static NewObjectPoolManager Pools => NewObjectPoolManager.Instance;
        /// <summary>
        /// Tests take their expected values from the stage table row returned here: base_hp,
        /// base_power, base_rewardCoin and boss_Hp.
        /// </summary>
        private static Stage Stage(int index) => GameData.StageData.GetStageData(index);

        /// <summary>The lobby past the tutorial with the given weapons on the tank's slots (by slot index).</summary>
        internal static Planet Lobby(params DataWeaponItem[] weapons)
        {
            Planet planet = Harness.FreshStart();
            // Preparation must follow FreshStart, because it works on the lobby that FreshStart
            // leaves loaded.
            Prepare(weapons);
            return planet;
        }

        /// <summary>Another planet's scene, loaded and made ready as Lobby does.</summary>
        internal static Planet Planet(int index, params DataWeaponItem[] weapons)
        {
            // The scene name is built from the planet index, so index 3 loads "NewPlay3".
            SceneManager.LoadScene("NewPlay" + index);
            // The wait ends only once the active scene has that name and the lobby reports itself
            // loaded; a timeout after 30 seconds fails the test here.
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "NewPlay" + index && Scenes.LobbyLoaded(), 30f));
            Prepare(weapons);
            return Scenes.CurrentPlanet;
        }

        private static void Prepare(DataWeaponItem[] weapons)
        {
            // Sets the tutorial index to 10 and hides its canvas, which leaves the lobby past the
            // tutorial as Lobby's summary promises.
            TutorialManager.Instance.TutorialIndex = 10;
            Inspector.Get<Canvas>(TutorialManager.Instance, "tutoCanvas").gameObject.SetActive(false);
            // The new player's name alert opens with the lobby; it closes once its opening is over.
            Harness.Run(1f);
            // After the one-second wait for the name alert's opening, any alert still up is
            // closed, so later clicks reach the lobby.
            AlertManager.Instance.MakeSureOtehrAlertOff();
            // Weapons go on only after the alerts are gone, and the half-second run afterwards
            // lets the slots settle before a test reads them.
            Equip(weapons);
            Harness.Run(0.5f);
        }

        internal static void Equip(params DataWeaponItem[] weapons)
        {
            // Array position is slot index, and a null entry leaves that slot as it is, so
            // Equip(null, gun) leaves slot 0 alone and puts the gun on slot 1.
            for (int i = 0; i < weapons.Length; i++)
            {
                if (weapons[i] != null)
                {
                    Tank.TankSlotList[i].EquipItem(weapons[i]);
                }
            }
        }

        /// <summary>Taps the battle button and waits for the run and the end of the start animation's clips.</summary>
        internal static int Start(Planet planet)
        {
            // The exception count is taken before the click, so a test can pass the returned value
            // to NoNewExceptions and check only the errors raised after the battle began.
            int exceptions = Harness.Exceptions().Count;
            Harness.Click(planet.Buttons.battleBtn.GetComponent<Button>());
            // The run has started once isOnGame turns true; the intro animation is then awaited
            // separately, so a test begins only after both are done.
            Assert.True(Harness.RunUntil(() => Tank.isOnGame, 5f));
            GameObject intro = Inspector.Get<StartInGameAnimation>(planet.Hud, "startAnim").gameObject;
            Assert.True(Harness.RunUntil(() => !intro.activeSelf, 3f));
            return exceptions;
        }

        internal static void NoNewExceptions(int before)
        {
            // Skip(before) drops the exceptions logged earlier; the failure message joins the new
            // ones, one per line, so they show in the test output.
            List<string> found = Harness.Exceptions().Skip(before).ToList();
            Assert.True(found.Count == 0, string.Join("\n", found));
        }

        /// <summary>Counts the posts of an event id from now on.</summary>
        internal static int[] Count(int eventId)
        {
            // A one-element array lets the lambda bump the count while the caller keeps reading it
            // live; no listener is removed here, so counting goes on for the rest of the test.
            int[] count = { 0 };
            // Every post of the id adds one, whatever the poster.
            EventManager.Instance.AddListener(eventId, new EventData(EventManager.Instance.gameObject, poster => count[0]++));
            return count;
        }

        /// <summary>An enemy from its pool, placed and started as the spawner does.</summary>
        internal static IngameEnemy Enemy(int kind, Vector3 pos)
        {
            // Takes the next pooled enemy of that kind; after a kill the same object comes back,
            // as the pool test checks with Assert.Same.
            IngameEnemy enemy = Pools.GetEnemyByIndex(kind);
            enemy.transform.position = pos;
            // Init takes the spawner's current stage index, so the enemy's stats follow the stage:
            // after wave 2 a new kind-0 enemy has Stage(1).base_hp.
            enemy.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
            // Listing the enemy in ingameEnemies lets the spawner count and clear it just like its
            // own spawns.
            MonsterSpawnManager.Instance.ingameEnemies.Add(enemy);
            return enemy;
        }

        [Fact]
        public void BattleButtonStartsTheRunWithTheSpawnerAndTheHud()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            // The listener is set before the click, so the single start posted by the battle
            // button is counted.
            int[] starts = Count(ConstValue.EventInGameStart);
            int before = Start(planet);
            Assert.Equal(1, starts[0]);
            // The battle camera is at size 14; the quit test checks that the lobby puts it back to
            // 10.
            Assert.Equal(14f, planet.MainCamera.orthographicSize);
            Assert.NotNull(Body.GetComponent<Rigidbody2D>());
            Assert.False(Inspector.Get<StartInGameAnimation>(planet.Hud, "startAnim").gameObject.activeSelf);
            // The clear counter starts at 0 out of a goal of 100 kills; the wave test relies on
            // that goal when it sets the count to 99 or 100.
            Assert.Equal("0 / 100", Inspector.Get<Text>(planet.Hud, "clearCountText").text);
            // Two seconds give the spawner time to put out its first enemies and the wave banner
            // time to show.
            Harness.Run(2f);
            Assert.True(planet.InGameCanvas.GetComponent<Canvas>().enabled);
            Assert.False(planet.MainCanvas.GetComponent<Canvas>().enabled);
            Assert.NotEmpty(planet.Spawner.ingameEnemies);
            Assert.Equal("WAVE : 1", Inspector.Get<Text>(Inspector.Get<WaveView>(planet.Hud, "waveView"), "animWaveViewText").text);
            Assert.Equal(1f, Inspector.Get<Image>(planet.Hud, "hpGageImg").fillAmount);
            NoNewExceptions(before);
        }

        [Fact]
        public void TouchesMoveTheTankAtItsSpeedInsideTheAreaWithTiresAndSkidMarks()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int before = Start(planet);
            Transform tank = Tank.transform;
            // Expected travel per second is moveSpeed times the tank data's tankSpeed; one second
            // of full stick should cover that distance within 10 percent.
            float speed = Tank.moveSpeed * Tank.TankData.tankSpeed;
            Vector3 start = tank.position;
            // The finger comes down and is held for one frame, so the joystick can take its base
            // there before the move.
            Input.SetTouch(0, new Vector2(540f, 400f), TouchPhase.Began);
            Harness.Run(1f / 60f);
            Vector3 stickBase = planet.Joystick.transform.position;
            // Moving the finger 300 pixels straight up gives an upward stick, so only the tank's y
            // should change by the expected distance.
            Input.SetTouch(0, new Vector2(540f, 700f), TouchPhase.Moved);
            Harness.Run(1f);
            Assert.InRange(tank.position.y - start.y, speed * 0.9f, speed * 1.1f);
            // Floating (the default): the stick's base follows a finger past its rim.
            Assert.NotEqual(stickBase, planet.Joystick.transform.position);
            Assert.Contains("Move", Inspector.Get<Animator>(Inspector.Get<PelranoScripts.Tank.TireAnimationController>(Tank, "tireAnimationController"), "anim").PlayedStates);
            Assert.Contains(Tank.GetComponentsInChildren<SkidMark>(true), m => m.gameObject.activeSelf);
            // Ten more seconds of pushing up carry the tank well past any edge; the check then
            // allows a margin of 1 around the unmoveable area.
            Harness.Run(10f);
            UnmoveableAreaGroup area = Inspector.Get<UnmoveableAreaGroup>(Tank, "unmoveableAreaGruop");
            Assert.True(area.CheckIsInsideOfArea(tank.position, 1f), "the tank left the area: " + tank.position);
            Input.SetTouch(0, new Vector2(540f, 700f), TouchPhase.Ended);
            Harness.Run(0.5f);
            // Lifting the finger must zero the stick at once, and the two positions taken half a
            // second apart prove the tank does not drift afterwards.
            Assert.Equal(Vector2.zero, JoystickController.vector);
            Vector3 stopped = tank.position;
            Harness.Run(0.5f);
            Assert.Equal(stopped, tank.position);
            // Fixed: the base stays where the finger came down.
            JoyStickControl.IsFix = true;
            Input.SetTouch(0, new Vector2(540f, 400f), TouchPhase.Began);
            Harness.Run(1f / 60f);
            stickBase = planet.Joystick.transform.position;
            // A 360-pixel pull to the right reads as exactly (1, 0), so the stick's vector has
            // length one at or past its rim.
            Input.SetTouch(0, new Vector2(900f, 400f), TouchPhase.Moved);
            Harness.Run(0.5f);
            Assert.Equal(stickBase, planet.Joystick.transform.position);
            Assert.Equal(Vector2.right, JoystickController.vector);
            NoNewExceptions(before);
        }

        [Fact]
        public void ATouchTheSystemCancelsOrOneLiftedDuringThePauseFreesTheStick()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            Start(planet);
            Input.SetTouch(0, new Vector2(540f, 400f), TouchPhase.Began);
            Harness.Run(1f / 60f);
            Input.SetTouch(0, new Vector2(540f, 700f), TouchPhase.Moved);
            Harness.Run(0.2f);
            // A Canceled phase must free the stick just as Ended does, or the tank would keep
            // moving with no finger down.
            Input.SetTouch(0, new Vector2(540f, 700f), TouchPhase.Canceled);
            Harness.Run(0.2f);
            Assert.Equal(Vector2.zero, JoystickController.vector);
            // After the touches are cleared, a finger with a new id (1) must be able to take the
            // stick.
            Input.ClearTouches();
            Input.SetTouch(1, new Vector2(540f, 400f), TouchPhase.Began);
            Harness.Run(1f / 60f);
            Input.SetTouch(1, new Vector2(900f, 400f), TouchPhase.Moved);
            Harness.Run(0.2f);
            Assert.Equal(Vector2.right, JoystickController.vector);

            // The finger comes off while the pause panel is up; after the resume a new touch takes the stick.
            Harness.Click(planet.PauseButton);
            Input.ClearTouches();
            Harness.Click(planet.ResumeButton);
            Harness.Run(0.2f);
            Input.SetTouch(2, new Vector2(540f, 400f), TouchPhase.Began);
            Harness.Run(1f / 60f);
            Input.SetTouch(2, new Vector2(540f, 700f), TouchPhase.Moved);
            Harness.Run(0.2f);
            // A third finger pushing up gives exactly Vector2.up, which shows the lifted finger
            // does not hold the stick after the resume.
            Assert.Equal(Vector2.up, JoystickController.vector);
        }

        /// <summary>Stops the spawner and the weapons and clears the enemies already out (as a run's end does), so only what a test places is in play.</summary>
        internal static void Quiet(Planet planet)
        {
            // Stopping the wave first keeps new spawns from replacing the enemies that are about
            // to be removed.
            planet.Spawner.StopWave();
            // FindObjectsOfType without its includeInactive flag returns only active objects, so
            // pooled enemies that are switched off are left alone.
            foreach (IngameEnemy enemy in Object.FindObjectsOfType<IngameEnemy>())
            {
                enemy.GameEnd();
            }
            // Stopping each weapon keeps them from shooting at what a test places; tests that need
            // a weapon firing start it again themselves.
            foreach (EquipableItem item in Tank.GetComponentsInChildren<EquipableItem>())
            {
                item.StopAttack();
            }
        }

        [Fact]
        public void EquippedWeaponsAndDronesFireAndAHitDealsDamageWithItsNumber()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0], GameData.Drones[0]);
            int before = Start(planet);
            // Only the wave is stopped here; the weapons keep firing, because the target must die
            // to their own shots.
            planet.Spawner.StopWave();
            EquipableItem gun = Tank.TankSlotList[1].item;
            double coins = CoinCalculator.Instance.RewardCoinFromGame;
            // The target is put four units above the gun, in the path of the gun's shots.
            IngameEnemy target = Enemy(0, gun.transform.position + Vector3.up * 4f);
            Assert.True(Harness.RunUntil(() => !target.gameObject.activeSelf, 5f));
            // One kill raises the run's coin reward by exactly the stage 0 base_rewardCoin.
            Assert.Equal(coins + Stage(0).base_rewardCoin, CoinCalculator.Instance.RewardCoinFromGame);
            Assert.Equal(1, planet.Spawner.CurrentDestroyNumber);
            Assert.True(gun.TotalDamageFromCurrentGame > 0);
            // A damage number with the text 3 must be among the damage texts.
            Assert.Contains(DamageUiManager.Instance.GetComponentsInChildren<Text>(), t => t.text == "3");
            // The drone leaves its slot to follow its anchor around the tank; without damage numbers, hits show none.
            Assert.Null(Tank.TankSlotList[2].transform.parent);
            // With damage numbers switched off, the count of DamageUI children taken before the
            // second kill must still be the same after it.
            DamageUiManager.Instance.IsNeedToShowDamageNumber = false;
            int numbers = DamageUiManager.Instance.GetComponentsInChildren<DamageUI>().Length;
            target = Enemy(0, gun.transform.position + Vector3.up * 4f);
            Assert.True(Harness.RunUntil(() => !target.gameObject.activeSelf, 5f));
            Assert.Equal(numbers, DamageUiManager.Instance.GetComponentsInChildren<DamageUI>().Length);
            NoNewExceptions(before);
        }

        [Fact]
        public void AnEnemyHurtsTheTankAndOneKilledPaysOnceIsCountedOnceAndGoesBackToItsPool()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int before = Start(planet);
            Quiet(planet);
            Stage stage = Stage(0);
            // An enemy placed right on the tank bites in its first moments.
            IngameEnemy biter = Enemy(0, Tank.transform.position);
            Harness.Run(0.2f);
            // The bite takes exactly the stage's base_power: with a maximum HP of 100 and a power
            // of 10, Current_Hp would be 90.
            Assert.Equal(Tank.TankMaxHp - stage.base_power, Body.Current_Hp);
            // The HP gauge fills by Current_Hp over the maximum, to three places; in that example
            // 90 / 100 gives 0.9.
            Assert.Equal((float)((Tank.TankMaxHp - stage.base_power) / Tank.TankMaxHp), Inspector.Get<Image>(planet.Hud, "hpGageImg").fillAmount, 3);
            // The biter is gone after biting, yet the next two checks show it counted no kill and
            // paid no coins.
            Assert.False(biter.gameObject.activeSelf);
            Assert.Equal(0, planet.Spawner.CurrentDestroyNumber);
            Assert.Equal(0, CoinCalculator.Instance.RewardCoinFromGame);

            int[] deaths = Count(ConstValue.EventEnemyDestory);
            IngameEnemy enemy = Enemy(0, new Vector3(3f, 5f, 0f));
            // The second Damaged call lands on an enemy the first one has already killed; the
            // following checks prove that one death posts one event, pays once and counts once.
            enemy.Damaged(stage.base_hp);
            enemy.Damaged(stage.base_hp);
            Harness.Run(0.2f);
            Assert.Equal(1, deaths[0]);
            Assert.Equal(stage.base_rewardCoin, CoinCalculator.Instance.RewardCoinFromGame);
            Assert.Equal(1, planet.Spawner.CurrentDestroyNumber);
            Assert.False(enemy.gameObject.activeSelf);
            Assert.DoesNotContain(enemy, planet.Spawner.ingameEnemies);
            // Assert.Same shows the dead enemy is back in its pool and is the first one handed out
            // again.
            Assert.Same(enemy, Pools.GetEnemyByIndex(0));
            NoNewExceptions(before);
        }

        [Fact]
        public void ABoxDropsAPickupAndAPowerUpRunsItsBuffForItsTimeAtItsScale()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int before = Start(planet);
            Quiet(planet);
            IngameEnemy box = Enemy(9, new Vector3(3f, 5f, 0f));
            // Kind 9's HP is five times the stage's base_hp.
            Assert.Equal(5 * Stage(0).base_hp, box.Current_Hp);
            // A hit right after spawning leaves the box's HP unchanged; after 1.2 seconds it can
            // be hurt, and the 1e6 hit then destroys it.
            box.Damaged(1);
            Assert.Equal(5 * Stage(0).base_hp, box.Current_Hp);
            Harness.Run(1.2f);
            box.Damaged(1e6);
            // Exactly one pickup lies at the box's position.
            IngameItem dropped = Assert.Single(Object.FindObjectsOfType<IngameItem>(), item => item.transform.position == box.transform.position);

            DataIngameItem power = GameData.IngameItems[0];
            IngameItem taken = Pools.GetIngameItemByIndex(0);
            // Starting the pickup at the tank's position makes the tank take it at once.
            taken.Init(Tank.transform.position);
            Harness.Run(0.1f);
            // The power rate is 1 plus value over 100: a value of 20 gives 1.2.
            Assert.Equal(1f + power.value * 0.01f, Tank.PowerUpRate, 3);
            BuffList icon = Assert.Single(BuffView.Instance.GetComponentsInChildren<BuffList>());
            Assert.Same(power, icon.CurrentData);
            // Half a second before lifeTime runs out the buff still holds; one more second later
            // it is over, the rate is back to 1 and its icon is gone.
            Harness.Run(power.lifeTime - 0.5f);
            Assert.True(Tank.PowerUpRate > 1f);
            Harness.Run(1f);
            Assert.Equal(1f, Tank.PowerUpRate);
            Assert.Empty(BuffView.Instance.GetComponentsInChildren<BuffList>());
            // The taken pickup and the one left to expire are back in their pools.
            Assert.False(taken.gameObject.activeSelf);
            Assert.False(dropped.gameObject.activeSelf);
            // The bomb kills every enemy, the heal gives back a share of the tank's HP, the dia adds to the reward.
            IngameEnemy doomed = Enemy(0, new Vector3(-3f, 6f, 0f));
            // The tank loses 100 HP first, so the heal has something to give back.
            Body.Damaged(100);
            // Kinds 1 to 3 are taken in order, with a tenth of a second after each so its effect
            // can land.
            for (int kind = 1; kind < 4; kind++)
            {
                Pools.GetIngameItemByIndex(kind).Init(Tank.transform.position);
                Harness.Run(0.1f);
            }
            Assert.False(doomed.gameObject.activeSelf);
            // The expected HP is the maximum plus value percent of it, minus the 100 lost: a
            // maximum of 500 and a value of 10 give 500 + 50 - 100 = 450.
            Assert.Equal(Tank.TankMaxHp * (1 + GameData.IngameItems[2].value * 0.01) - 100, Body.Current_Hp, 3);
            // RewardDia equals the dia pickup's value, since this is the only dia the run has
            // taken.
            Assert.Equal(GameData.IngameItems[3].value, CoinCalculator.Instance.RewardDia);
            NoNewExceptions(before);
        }

        [Fact]
        public void WavesFollowTheStageTableTheBossComesAndTheLastBossEndsTheRun()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int before = Start(planet);
            Quiet(planet);
            MonsterSpawnManager spawner = planet.Spawner;
            // With 99 kills recorded, the one enemy killed next reaches the goal of 100 and calls
            // the boss.
            spawner.CurrentDestroyNumber = 99;
            Enemy(0, new Vector3(3f, 5f, 0f)).Damaged(1e6);
            Assert.True(Harness.RunUntil(() => spawner.CurrentBoss != null, 2f));
            IngameBoss boss = spawner.CurrentBoss;
            // A line wave is asked for with these arguments; the check below expects three walking
            // enemies from it.
            spawner.MakeLineWave(0, 3, 1);
            Assert.True(Inspector.Get<GameObject[]>(planet.Hud.warningBackGroup, "warningBackObjs")[0].activeSelf);
            Harness.Run(3f);
            // Only active walkers below y 13.5 are counted.
            Assert.Equal(3, spawner.ingameEnemies.OfType<IngameWalkEnemy>().Count(w => w.gameObject.activeSelf && w.transform.position.y < 13.5f));
            Assert.Equal(Stage(0).boss_Hp, boss.Current_Hp);
            Assert.True(planet.Hud.EnemyView.gameObject.activeSelf);
            Assert.Contains(Pools.GetComponentsInChildren<WarningArrow>(), a => a.gameObject.activeSelf);

            // Half the boss's HP is taken, and 0.6 seconds pass so the boss gauge can catch up
            // before its 0.5 fill is read.
            boss.Damaged(boss.Current_Hp / 2);
            Harness.Run(0.6f);
            Assert.Equal(0.5f, Inspector.Get<Image>(planet.Hud.EnemyView, "gageImg").fillAmount, 3);
            // Killing the boss moves the spawner to stage 1, resets the kill counter and shows
            // WAVE : 2, and new enemies take stage 1's base_hp.
            boss.Damaged(1e6);
            Harness.Run(0.2f);
            Assert.Equal(1, spawner.CurrentStageIndex);
            Assert.Equal(0, spawner.CurrentDestroyNumber);
            Assert.Equal("WAVE : 2", Inspector.Get<Text>(Inspector.Get<WaveView>(planet.Hud, "waveView"), "animWaveViewText").text);
            Assert.Equal(Stage(1).base_hp, Enemy(0, new Vector3(3f, 5f, 0f)).Current_Hp);

            int[] ends = Count(ConstValue.EventInGameEnd);
            // Jumping to planet 0's last stage with the goal reached calls the last boss instead
            // of a regular one.
            spawner.CurrentStageIndex = GameData.Planets[0].LastStage;
            spawner.CurrentDestroyNumber = 100;
            Assert.True(Harness.RunUntil(() => spawner.CurrentBoss != null, 2f));
            Assert.IsType<LastBoss0>(spawner.CurrentBoss);
            Assert.True(spawner.lastBossAnimationParentObj.activeSelf);
            // The last boss's intro stops game time with a timeScale of 0, and time runs at 1
            // again once the intro has hidden itself.
            Assert.Equal(0f, Time.timeScale);
            // The intro's clip runs in unscaled time and hides it, which lets the game go on.
            Assert.True(Harness.RunUntil(() => !spawner.lastBossAnimationParentObj.activeSelf, 3f));
            Assert.Equal(1f, Time.timeScale);
            spawner.CurrentBoss.Damaged(1e6);
            Harness.Run(0.5f);
            // Killing the last boss posts one normal end, stops the run and raises BestAreaIndex
            // to 1.
            Assert.Equal(1, ends[0]);
            Assert.False(Tank.isOnGame);
            Assert.Equal(1, Tank.BestAreaIndex);
        }

        [Fact]
        public void ThePausePanelResumesRestartsAndQuitsWithOneForcedEndEach()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int[] starts = Count(ConstValue.EventInGameStart);
            int before = Start(planet);
            Harness.Run(1f);
            // Escape opens the pause panel and stops time; a second Escape closes it again.
            Input.PressKey(KeyCode.Escape);
            Harness.Run(1f / 60f);
            Assert.True(planet.Hud.IsPausePanelOn);
            Assert.Equal(0f, Time.timeScale);
            Input.PressKey(KeyCode.Escape);
            Harness.Run(1f / 60f);
            Assert.False(planet.Hud.IsPausePanelOn);
            // Pause and resume are clicked with no run between them, so the resume must take
            // effect at once.
            Harness.Click(planet.PauseButton);
            Harness.Click(planet.ResumeButton);
            Assert.False(planet.Hud.IsPausePanelOn);
            Assert.Equal(1f, Time.timeScale);

            int[] ends = Count(ConstValue.EventInGameEnd);
            int[] forced = Count(ConstValue.EventInGameForcedEnd);
            Harness.Click(planet.PauseButton);
            Harness.Click(planet.RestartButton);
            // A restart posts one forced end and then a new start; starts reaches 2 because it has
            // counted since before the first battle.
            Assert.True(Harness.RunUntil(() => starts[0] == 2, 5f));
            Assert.Equal(1, forced[0]);
            // The restarted run begins with the tank at full HP.
            Assert.Equal(Tank.TankMaxHp, Body.Current_Hp);
            Harness.Run(1f);
            Harness.Click(planet.PauseButton);
            // Quit is clicked twice, and the checks below allow only one more forced end, no
            // normal end, and the lobby's canvas and camera back.
            Harness.Click(planet.QuitButton);
            Harness.Click(planet.QuitButton);
            Harness.Run(2f);
            Assert.Equal(2, forced[0]);
            Assert.Equal(0, ends[0]);
            Assert.False(Tank.isOnGame);
            Assert.True(planet.MainCanvas.GetComponent<Canvas>().enabled);
            Assert.False(planet.InGameCanvas.GetComponent<Canvas>().enabled);
            Assert.Equal(10f, planet.MainCamera.orthographicSize);
            // The tank body's collider is enabled again in the lobby.
            Assert.True(Inspector.Get<Collider2D>(Tank, "tankBodyCol").enabled);
            NoNewExceptions(before);
        }

        [Fact]
        public void SplitPartsAreExtraLivesAndTheTanksDeathEndsTheRunOnce()
        {
            Planet planet = Lobby();
            // Tank 4 is put on before equipping, and 0.2 seconds pass to let the swap take effect.
            Tank.TankData = GameData.Tanks[4];
            Harness.Run(0.2f);
            // This tank's sub gun goes on slot 2, the slot the lobby tap at the end of the test
            // unequips.
            Equip(null, null, GameData.SubGuns[0]);
            int before = Start(planet);
            int[] ends = Count(ConstValue.EventInGameEnd);
            int[] forced = Count(ConstValue.EventInGameForcedEnd);
            Harness.Run(2f);
            Assert.NotEmpty(planet.Spawner.ingameEnemies);
            // Each fatal hit of the first two is absorbed: HP returns to the maximum, splitCount
            // rises by one and the run goes on.
            for (int life = 0; life < 2; life++)
            {
                Body.Damaged(Body.Current_Hp);
                Harness.Run(0.1f);
                Assert.Equal(Tank.TankMaxHp, Body.Current_Hp);
                Assert.Equal(life + 1, SplitableTankParts.splitCount);
                Assert.True(Tank.isOnGame);
            }
            Assert.Equal(0, ends[0]);
            // The third fatal hit ends the run with one normal end and no forced end, and the
            // static splitCount is back to 0.
            Body.Damaged(Body.Current_Hp);
            Harness.Run(2f);
            Assert.Equal(1, ends[0]);
            Assert.Equal(0, forced[0]);
            Assert.False(Tank.isOnGame);
            Assert.Equal(0, SplitableTankParts.splitCount);
            Assert.Contains("Dead", Inspector.Get<Animator>(Tank, "anim").PlayedStates);
            Assert.Equal(2, GunDamageCalculator.Instance.GetComponentsInChildren<GunDamageList>().Length);
            // The death clip has ended by putting the tank back.
            Assert.Empty(planet.Spawner.ingameEnemies);
            // Only enemy attack objects may still be active once the death clip is over.
            Assert.DoesNotContain(Object.FindObjectsOfType<IngameEnemy>(), e => !(e is IngameEnemyAttack));
            Assert.False(Tank.IsPlayingGame);
            Assert.Equal(Inspector.Get<Transform>(Tank, "initPosTrs").position, Tank.transform.position);
            // Back in the lobby, a tap on the equipped sub gun unequips it again.
            Harness.Click(planet.RewardBtn);
            Harness.Run(2f);
            LobbyTests.Tap(Tank.TankSlotList[2].transform.position);
            Assert.Null(Tank.TankSlotList[2].item);
        }

        [Fact]
        public void TheBoostOfferStartsTheRunAfterTheAdWithTwiceTheEnemiesAndSingletonsKeepTheirFirst()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            // With a best stage index of 6, the battle button brings up an offer instead of
            // starting the run at once.
            PlayerDataSaveManager.Instance.PlayerData.BestStageIndex = 6;
            Harness.Click(planet.Buttons.battleBtn.GetComponent<Button>());
            // The offer is found as the single CallbackAlert whose root canvas is enabled.
            CallbackAlert offer = Object.FindObjectsOfType<CallbackAlert>().Single(a => Inspector.Get<Canvas>(a, "rootCanvas").enabled);
            Assert.False(Tank.isOnGame);
            Harness.Click(Inspector.Get<Button>(offer, "callBackBtn"));
            Assert.True(Harness.RunUntil(() => Tank.isOnGame, 5f));
            // After the offer's callback, the boosted run spawns enemies with a delay of 0.15.
            Assert.Equal(0.15f, planet.Spawner.EnemyMakeDelay, 3);

            // The singletons keep their first instance when a second one wakes.
            MonsterSpawnManager spawner = MonsterSpawnManager.Instance;
            ResourceManager resources = ResourceManager.Instance;
            IngameTank tank = Body;
            // One new object carrying all three singleton components wakes a second instance of
            // each.
            GameObject second = new GameObject("Second");
            second.AddComponent<MonsterSpawnManager>();
            second.AddComponent<ResourceManager>();
            second.AddComponent<IngameTank>();
            Harness.Run(0.1f);
            // Unity's overloaded null check shows the first instances were not destroyed, and the
            // Same checks show Instance still points at them.
            Assert.True(spawner != null && resources != null && tank != null);
            Assert.Same(spawner, MonsterSpawnManager.Instance);
            Assert.Same(resources, ResourceManager.Instance);
            Assert.Same(tank, Body);
        }

        [Fact]
        public void EveryBulletKindFliesHitsAndDealsDamageWithItsEffect()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int before = Start(planet);
            Quiet(planet);
            EquipableItem gun = Tank.TankSlotList[1].item;
            List<string> missed = new List<string>();
            // Each pass tries one bullet kind by its pool index and collects failures by name, so
            // one run reports every kind that missed.
            for (int kind = 0; kind < Prefabs.Bullets.Length; kind++)
            {
                Body.SetFullHp();
                IngameEnemy enemy = Enemy(0, new Vector3(0f, 6f, 0f));
                BaseBullet bullet = Pools.GetBulletByIndex(kind);
                bullet.linkedItem = gun;
                bullet.ShootTo(Vector2.up, new Vector2(0f, 4.5f));
                // A hit counts once the enemy's HP drops below 20 or the enemy is gone, within
                // three seconds.
                if (!Harness.RunUntil(() => enemy.Current_Hp < 20 || !enemy.gameObject.activeSelf, 3f))
                {
                    missed.Add(bullet.name);
                }
                else if ((bullet is GasBullet && !enemy.IsPoisoned) || (bullet is DevilBullet && enemy.move_speed >= enemy.firstMoveSpeed)
                    || (bullet is SpreadBullet && Pools.GetComponentsInChildren<SpreadBullet>().Length < 2))
                {
                    missed.Add(bullet.name + "'s effect");
                }
                // The enemy is killed and the bullet-return event is posted, so the next kind
                // starts with no enemy and no bullet left from this one.
                enemy.Damaged(1e6);
                EventManager.Instance.EventPost(ConstValue.EventPushBullet);
                Harness.Run(0.2f);
            }
            Assert.True(missed.Count == 0, string.Join(", ", missed));
            NoNewExceptions(before);
        }

        [Fact]
        public void AMortarFiresNoShellAtItsSpawnAndALightningOutlivesItsItemsOtherOne()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int before = Start(planet);
            Quiet(planet);
            EquipableItem gun = Tank.TankSlotList[1].item;
            // Shells are counted as bullets with bulletIndex 1 before the mortar (pool index 14)
            // is fired, and the count must stay the same right after.
            int shells = Pools.GetComponentsInChildren<BaseBullet>().Count(b => b.GetBulletData().bulletIndex == 1);
            BaseBullet mortar = Pools.GetBulletByIndex(14);
            mortar.linkedItem = gun;
            mortar.ShootTo(Vector2.up, new Vector2(0f, 4.5f));
            Assert.Equal(shells, Pools.GetComponentsInChildren<BaseBullet>().Count(b => b.GetBulletData().bulletIndex == 1));

            // Two lightnings of one item: the first holds the enemy; once it ends, the second strikes it.
            IngameEnemy enemy = Enemy(0, new Vector3(0f, 6f, 0f));
            // Init runs again after the flag is set, so the second start sees the enemy as a semi
            // boss.
            enemy.isSemiBoss = true;
            enemy.Init(0);
            BaseBullet first = Pools.GetBulletByIndex(9);
            first.linkedItem = gun;
            first.ShootTo(Vector2.up, new Vector2(0f, 4.5f));
            Harness.Run(0.3f);
            BaseBullet second = Pools.GetBulletByIndex(9);
            second.linkedItem = gun;
            second.ShootTo(Vector2.up, new Vector2(0f, 4.5f));
            // The first lightning ends within a second; within 0.2 seconds after that, the second
            // is still active and the enemy has lost HP to it.
            Assert.True(Harness.RunUntil(() => !first.gameObject.activeSelf, 1f));
            double hp = enemy.Current_Hp;
            Harness.Run(0.2f);
            Assert.True(second.gameObject.activeSelf);
            Assert.True(enemy.Current_Hp < hp);
            NoNewExceptions(before);
        }

        [Fact]
        public void EveryEnemyKindAndAttackReachesAndHurtsTheTank()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int before = Start(planet);
            Quiet(planet);
            List<string> missed = new List<string>();
            int kinds = Prefabs.Enemies.Length;
            // Indices past the enemy kinds select attacks, so kind - kinds runs from 0 over
            // Prefabs.Attacks.
            for (int kind = 0; kind < kinds + Prefabs.Attacks.Length; kind++)
            {
                Body.SetFullHp();
                IngameEnemy unit = kind < kinds ? Pools.GetEnemyByIndex(kind) : Pools.GetEnemyAttackByIndex(kind - kinds);
                // Movers start 0.3 units to the right of the tank and 2 units above it and are
                // sent down; units that do not move start right on the tank.
                unit.transform.position = Tank.transform.position + (unit.move_speed > 0f ? new Vector3(0.3f, 2f, 0f) : Vector3.zero);
                unit.SetMoveDirection(Vector3.down);
                unit.Init(0);
                (unit as ZombieBullet)?.SetShootDir(Vector3.down);
                if (!Harness.RunUntil(() => Body.Current_Hp < Tank.TankMaxHp, 15f))
                {
                    missed.Add(unit.name);
                }
                // Each unit is removed after its try, and 0.2 seconds pass, so the next kind
                // starts with an unhurt tank and no leftover attacker.
                unit.DestroySelf(false);
                Harness.Run(0.2f);
            }
            Assert.True(missed.Count == 0, string.Join(", ", missed));
            NoNewExceptions(before);
        }

        [Fact]
        public void PoisonSlowAndStunFollowTheirRatesAndTimes()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            Start(planet);
            Quiet(planet);
            IngameEnemy enemy = Enemy(6, new Vector3(3f, 8f, 0f));
            IngameBullet hit = Pools.GetBulletByIndex(1).GetComponent<IngameBullet>();
            hit.GetComponent<BaseBullet>().linkedItem = Tank.TankSlotList[1].item;
            // The bullet is shot leftward, away from the enemy, so only the direct ColliderTrigger
            // call below hits it.
            hit.GetComponent<BaseBullet>().ShootTo(Vector2.left, new Vector2(-5f, -8f));
            double hp = enemy.Current_Hp;
            enemy.Poisoned(1f, 1);
            hit.ColliderTrigger(enemy);
            // A poisoned enemy takes twice the bullet's power: a power of 5 would take 10 HP.
            Assert.Equal(hp - hit.Power * 2, enemy.Current_Hp, 3);
            Harness.Run(1.1f);
            // Poison set for 1 second is over after 1.1 seconds.
            Assert.False(enemy.IsPoisoned);

            Tank.Slow(0.5f, 0.8f);
            // A second slow while the first one is active leaves the first rate of 0.5; when the
            // first ends after 0.8 seconds, the rate is back to 1.
            Tank.Slow(0.3f, 5f);
            Assert.Equal(0.5f, Inspector.Get<float>(Tank, "slowRate"));
            Harness.Run(0.9f);
            Assert.Equal(1f, Inspector.Get<float>(Tank, "slowRate"));

            EquipableItem gun = Tank.TankSlotList[1].item;
            gun.StartAttack();
            // Paralysis stops the firing gun, and it can attack again after 5.1 seconds.
            Tank.ParalysisRandomWeapon(1);
            Assert.True(gun.IsStopAttackForWhile);
            Harness.Run(5.1f);
            Assert.False(gun.IsStopAttackForWhile);

            // An enemy killed while slowed comes back from its pool and can be slowed again.
            enemy.Slow(0.5f, 5f);
            enemy.Damaged(1e6);
            Harness.Run(0.2f);
            IngameEnemy reused = Enemy(6, new Vector3(3f, 8f, 0f));
            // The killed enemy comes back from the pool as the same object, and a new slow must
            // lower its move speed below its first speed again.
            Assert.Same(enemy, reused);
            reused.Slow(0.5f, 1f);
            Harness.Run(0.1f);
            Assert.True(reused.move_speed < reused.firstMoveSpeed);
        }

        [Fact]
        public void TheFirstLastBossChargesAlongItsAimAndAGuideSetAgainKeepsItsNewDelay()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int before = Start(planet);
            Quiet(planet);
            MonsterSpawnManager spawner = planet.Spawner;
            spawner.CurrentStageIndex = GameData.Planets[0].LastStage;
            spawner.CurrentDestroyNumber = 100;
            Assert.True(Harness.RunUntil(() => spawner.CurrentBoss != null, 2f));
            Assert.True(Harness.RunUntil(() => !spawner.lastBossAnimationParentObj.activeSelf, 3f));
            IngameBoss boss = spawner.CurrentBoss;
            boss.transform.position = Tank.transform.position + new Vector3(6f, 4f, 0f);
            // Mad at once: it winds up, aims and charges every half second.
            boss.Set("timeToBecomeMad", 0f);
            int charging = 0;
            // 240 frames at 1/60 second cover four seconds of play.
            for (int frame = 0; frame < 240; frame++)
            {
                // The tank is healed every frame, so the boss's hits cannot end the run during the
                // count.
                Body.SetFullHp();
                Vector3 from = boss.transform.position;
                Harness.Run(1f / 60f);
                Vector3 step = boss.transform.position - from;
                // A frame counts as a charge when the boss moves more than three times its move
                // speed per frame: a move_speed of 2 gives 0.1 units.
                if (step.magnitude > boss.move_speed * 3f / 60f)
                {
                    charging++;
                    // Each charging step must point along the boss's transform.up, with a dot
                    // product above 0.999.
                    Assert.True(Vector3.Dot(step.normalized, boss.transform.up) > 0.999f, "the charge left its aim: " + step + " facing " + boss.transform.up);
                }
            }
            Assert.True(charging > 0);

            // A guide set again while it waits to go back to its pool keeps the new delay.
            AttackAreaGuide guide = Pools.attackArea;
            // The guide is started with a delay of 0.2, then started again with 2 after half a
            // second; a second later it must still be active under the new delay.
            guide.Init(Vector3.zero, Vector3.up * 3f, 0.2f);
            Harness.Run(0.5f);
            guide.Init(Vector3.zero, Vector3.up * 3f, 2f);
            Harness.Run(1f);
            Assert.True(guide.gameObject.activeSelf);
            NoNewExceptions(before);
        }

        [Fact]
        public void AnEquippedItemUpdatedTwiceInOneFrameStaysOnItsSlot()
        {
            Lobby(null, GameData.SubGuns[0]);
            // Two updates in the same frame must leave the gun on slot 1, and the saved
            // weaponIndex for slot 1 of the current tank must match it.
            Tank.UpdateEquipedItem(GameData.SubGuns[0], true);
            Tank.UpdateEquipedItem(GameData.SubGuns[0], true);
            Harness.Run(0.2f);
            Assert.Same(GameData.SubGuns[0], Tank.TankSlotList[1].item.GetItemData());
            Assert.Equal(GameData.SubGuns[0].itemIndex, PlayerDataSaveManager.Instance.PlayerData.slotDatas[Tank.currentUsedTankIndex].weaponIndex[1]);
        }

        [Fact]
        public void EachPlanetsSpawnerRunsItsOwnStagesEnemiesAndLastBoss()
        {
            Harness.FreshStart();
            // Both tables are indexed by planet number, so entry 0 goes unused; planets past the
            // kinds table get no check of their enemy names.
            int[] firstStages = { 0, 10, 30, 50, 70, 0 };
            string[][] kinds = { null, new[] { "Zombie", "MadZombie", "BombZombie" }, new[] { "Zombie", "MadZombie", "BombZombie", "SpitZombie" } };
            // The loop runs up to and including the supply planet, which has its own checks and
            // ends with continue.
            for (int index = 1; index <= Player.Planet.SupplyPlanet; index++)
            {
                Planet planet = Planet(index, null, GameData.SubGuns[0]);
                int before = Start(planet);
                MonsterSpawnManager spawner = planet.Spawner;
                Assert.Equal(firstStages[index], spawner.CurrentStageIndex);
                Harness.Run(3f);
                Assert.NotEmpty(spawner.ingameEnemies);
                if (index < kinds.Length)
                {
                    // Walking enemies are left out; every other spawned enemy's name, without
                    // "(Clone)", must be in the planet's list.
                    Assert.All(spawner.ingameEnemies.Where(e => !(e is IngameWalkEnemy)), e => Assert.Contains(e.name.Replace("(Clone)", ""), kinds[index]));
                }
                if (index == Player.Planet.SupplyPlanet)
                {
                    // The supply planet has exactly three supply boxes, and the spawner's nearest
                    // target to its first enemy is one of them.
                    SupplyBox[] boxes = Object.FindObjectsOfType<SupplyBox>();
                    Assert.Equal(3, boxes.Length);
                    Assert.Contains(spawner.GetNearTargetTrs(spawner.ingameEnemies[0].transform).GetComponent<SupplyBox>(), boxes);
                    // The tank is moved onto the first box, and no new exception may follow.
                    Tank.transform.position = boxes[0].transform.position;
                    Harness.Run(0.1f);
                    NoNewExceptions(before);
                    int[] ends = Count(ConstValue.EventInGameEnd);
                    // Each box at 0 HP plays its death clip, which removes it; the last one ends the run.
                    foreach (SupplyBox box in boxes)
                    {
                        // Every box is brought to 0 HP in one frame, and within a second the run
                        // ends once.
                        box.Damaged(box.Current_Hp);
                    }
                    Harness.Run(1f);
                    Assert.Equal(1, ends[0]);
                    Assert.False(Tank.isOnGame);
                    continue;
                }
                // Other planets jump to their last stage with the kill count at the boss goal, so
                // their last boss, named LastBoss plus the planet number, comes.
                spawner.CurrentStageIndex = GameData.Planets[index].LastStage;
                spawner.CurrentDestroyNumber = spawner.GoalDestroyNumberForBossShowUp;
                Assert.True(Harness.RunUntil(() => spawner.CurrentBoss != null, 2f), "no last boss on planet " + index);
                Assert.Equal("LastBoss" + index, spawner.CurrentBoss.name.Replace("(Clone)", ""));
                Assert.True(Harness.RunUntil(() => !spawner.lastBossAnimationParentObj.activeSelf, 3f));
                Transform boss = spawner.CurrentBoss.transform;
                float distance = Vector3.Distance(boss.position, Tank.transform.position);
                Harness.Run(3f);
                // Within three seconds the last boss must close at least 0.3 units on the tank,
                // except on planet 4.
                Assert.True(index == 4 || Vector3.Distance(boss.position, Tank.transform.position) < distance - 0.3f, "the last boss did not come at the tank on planet " + index);
                NoNewExceptions(before);
            }
        }
    }
}
