// The battle jobs (17-22): the start from the lobby's battle button, the tank's control, weapons and
// bullets, enemies and pickups, waves and bosses, and the tank's death, through the planet scene.
using System.Collections.Generic;
using System.Linq;
using Player;
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        /// <summary>The lobby past the tutorial with the given weapons on the tank's slots (by slot index).</summary>
        internal static Planet Lobby(params DataWeaponItem[] weapons)
        {
            Planet planet = Harness.FreshStart();
            TutorialManager.Instance.TutorialIndex = 10;
            Inspector.Get<Canvas>(TutorialManager.Instance, "tutoCanvas").gameObject.SetActive(false);
            Equip(weapons);
            Harness.Run(0.5f);
            return planet;
        }

        internal static void Equip(params DataWeaponItem[] weapons)
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                if (weapons[i] != null)
                {
                    TankManager.Instance.TankSlotList[i].EquipItem(weapons[i]);
                }
            }
        }

        /// <summary>Taps the battle button and waits for the run; the start animation then ends as its clip would.</summary>
        internal static int Start(Planet planet)
        {
            int exceptions = Harness.Exceptions().Count;
            Harness.Click(planet.Buttons.battleBtn.GetComponent<Button>());
            Assert.True(Harness.RunUntil(() => TankManager.Instance.isOnGame, 5f), "the run did not start");
            Engine.AnimationEvent(Inspector.Get<StartInGameAnimation>(planet.Hud, "startAnim").gameObject, "SetActiveFalse");
            return exceptions;
        }

        internal static void NoNewExceptions(int before)
        {
            List<string> found = Harness.Exceptions().Skip(before).ToList();
            Assert.True(found.Count == 0, string.Join("\n", found));
        }

        /// <summary>Counts the posts of an event id from now on.</summary>
        internal static int[] Count(int eventId)
        {
            int[] count = { 0 };
            EventManager.Instance.AddListener(eventId, new EventData(EventManager.Instance.gameObject, poster => count[0]++));
            return count;
        }

        /// <summary>An enemy from its pool, placed and started as the spawner does.</summary>
        internal static IngameEnemy Enemy(int kind, Vector3 pos)
        {
            IngameEnemy enemy = NewObjectPoolManager.Instance.GetEnemyByIndex(kind);
            enemy.transform.position = pos;
            enemy.Init(MonsterSpawnManager.Instance.CurrentStageIndex);
            MonsterSpawnManager.Instance.ingameEnemies.Add(enemy);
            return enemy;
        }

        [Fact]
        public void BattleButtonStartsTheRunWithTheSpawnerAndTheHud()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int[] starts = Count(ConstValue.EventInGameStart);
            int before = Start(planet);
            Assert.Equal(1, starts[0]);
            Assert.Equal(14f, planet.MainCamera.orthographicSize);
            Assert.NotNull(IngameTank.Instance.GetComponent<Rigidbody2D>());
            Assert.False(Inspector.Get<StartInGameAnimation>(planet.Hud, "startAnim").gameObject.activeSelf);
            Harness.Run(2f);
            Assert.True(planet.InGameCanvas.GetComponent<Canvas>().enabled);
            Assert.False(planet.MainCanvas.GetComponent<Canvas>().enabled);
            Assert.NotEmpty(planet.Spawner.ingameEnemies);
            Assert.Equal("WAVE : 1", Inspector.Get<Text>(Inspector.Get<WaveView>(planet.Hud, "waveView"), "animWaveViewText").text);
            Assert.Equal("0 / 100", Inspector.Get<Text>(planet.Hud, "clearCountText").text);
            Assert.Equal(1f, Inspector.Get<Image>(planet.Hud, "hpGageImg").fillAmount);
            NoNewExceptions(before);
        }

        [Fact]
        public void TouchesMoveTheTankAtItsSpeedInsideTheAreaWithTiresAndSkidMarks()
        {
            Planet planet = Lobby(null, GameData.SubGuns[0]);
            int before = Start(planet);
            Transform tank = TankManager.Instance.transform;
            float speed = TankManager.Instance.moveSpeed * TankManager.Instance.TankData.tankSpeed;
            Vector3 start = tank.position;
            Input.SetTouch(0, new Vector2(540f, 400f), TouchPhase.Began);
            Harness.Run(1f / 60f);
            Vector3 stickBase = planet.Joystick.transform.position;
            Input.SetTouch(0, new Vector2(540f, 700f), TouchPhase.Moved);
            Harness.Run(1f);
            Assert.InRange(tank.position.y - start.y, speed * 0.9f, speed * 1.1f);
            // Floating (the default): the stick's base follows a finger past its rim.
            Assert.NotEqual(stickBase, planet.Joystick.transform.position);
            Assert.Contains("Move", Inspector.Get<Animator>(Inspector.Get<PelranoScripts.Tank.TireAnimationController>(TankManager.Instance, "tireAnimationController"), "anim").PlayedStates);
            Assert.Contains(TankManager.Instance.GetComponentsInChildren<SkidMark>(true), m => m.gameObject.activeSelf);
            Harness.Run(10f);
            UnmoveableAreaGroup area = Inspector.Get<UnmoveableAreaGroup>(TankManager.Instance, "unmoveableAreaGruop");
            Assert.True(area.CheckIsInsideOfArea(tank.position, 1f), "the tank left the area: " + tank.position);
            Input.SetTouch(0, new Vector2(540f, 700f), TouchPhase.Ended);
            Harness.Run(0.5f);
            Assert.Equal(Vector2.zero, JoystickController.vector);
            Vector3 stopped = tank.position;
            Harness.Run(0.5f);
            Assert.Equal(stopped, tank.position);
            // Fixed: the base stays where the finger came down.
            JoyStickControl.IsFix = true;
            Input.SetTouch(0, new Vector2(540f, 400f), TouchPhase.Began);
            Harness.Run(1f / 60f);
            stickBase = planet.Joystick.transform.position;
            Input.SetTouch(0, new Vector2(900f, 400f), TouchPhase.Moved);
            Harness.Run(0.5f);
            Assert.Equal(stickBase, planet.Joystick.transform.position);
            Assert.Equal(Vector2.right, JoystickController.vector);
            NoNewExceptions(before);
        }
    }
}
