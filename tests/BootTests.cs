// The boot job: from the first scene to the saved planet scene with the save loaded.
using AlsaVo;
using GameBackend;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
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
    }
}
