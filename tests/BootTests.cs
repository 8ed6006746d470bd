// The boot job: from the first scene to the saved planet scene with the save loaded.
using AlsaVo;
using GameBackend;
using Player;
using Player.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        /// <summary>
        /// A fresh boot must land on NewPlay0 with a positive local user id that the game server
        /// knows, and with the first tank owned once. After coins are set, saved and given one
        /// second of run time, a restart on the same device must reuse that user id and read the
        /// 1234 coins back.
        /// </summary>
        [Fact]
        public void FirstRunRegistersTheSaveAndASecondRunReadsItBack()
        {
            Harness.FreshStart();
            Assert.Equal("NewPlay0", SceneManager.GetActiveScene().name);
            PlayerSaveData first = PlayerDataSaveManager.Instance.PlayerData;
            Assert.True(Init.LocalUserId > 0);
            Assert.NotNull(GameServer.FindLocalUser(Init.LocalUserId));
            Assert.Equal(1, first.tankDatas[0].currentObtainCount);

            int id = Init.LocalUserId;
            TankManager.Instance.Coin = 1234;
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);

            Harness.Restart();
            Assert.Equal(id, Init.LocalUserId);
            Assert.Equal(1234, TankManager.Instance.Coin);
        }

        /// <summary>
        /// Tapping the start object hides the loading panel. Shown again, after half a second its
        /// bar's x scale must lie between 0.4 and 0.9, which means the bar is filling again from
        /// its start.
        /// </summary>
        [Fact]
        public void TheLoadingPanelShownAgainStartsItsBarOver()
        {
            Harness.FreshStart();
            DataLoadingPanel panel = Object.FindObjectOfType<DataLoadingPanel>();
            Harness.Click(Inspector.Get<GameObject>(panel, "tapToStartObj").GetComponent<Button>());
            Harness.Run(0.5f);
            Assert.False(panel.gameObject.activeSelf);
            panel.gameObject.SetActive(true);
            Harness.Run(0.5f);
            Assert.InRange(Inspector.Get<Image>(panel, "rateImg").transform.localScale.x, 0.4f, 0.9f);
        }

        [Fact]
        public void AnEventManagerAskedForBeforeItWakesStaysTheManager()
        {
            Harness.FreshStart();
            SceneManager.LoadSceneNow(Scenes.JoystickExample);
            EventManager events = null;
            Engine.Build(() =>
            {
                // The finger guide wakes first and asks for the manager in its OnEnable.
                new GameObject("FingerGuide").AddComponent<FingerGuide>();
                events = new GameObject("EventManager").AddComponent<EventManager>();
            });
            Harness.Run(0.1f);
            // Assert.True on a Unity object uses its bool conversion, so this fails if the
            // component was destroyed. The manager asked for during the finger guide's OnEnable
            // must survive and also be the one EventManager.Instance returns.
            Assert.True(events);
            Assert.Same(events, EventManager.Instance);
        }
    }
}
