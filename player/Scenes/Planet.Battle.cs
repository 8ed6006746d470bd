// The planet scene's battle: the in-game HUD, the joystick, the planet's spawner, the pools of
// bullets, enemies, bosses, attacks, effects and pickups, and the damage numbers.
using Player.Host;
using UnityEngine;

namespace Player
{
    public sealed partial class Planet
    {
        public MonsterSpawnManager Spawner;

        partial void BuildBattle()
        {
            Kit.Share(Kit.Add<NewInGameUIManager>("NewInGameUIManager", InGameCanvas));
            Kit.Share(Kit.Add<JoystickController>("JoystickController", InGameCanvas));
            Kit.Share(Kit.Add<DamageUiManager>("DamageUiManager", InGameCanvas));
            Spawner = Kit.Share((MonsterSpawnManager)Kit.Add<MonsterSpawnManager>(SpawnerObject()));
            Kit.Share(Kit.Add<SupplierManager>("SupplierManager", Managers));
            Kit.Share(Kit.Add<ResourceManager>("ResourceManager", Managers));
        }

        /// <summary>Each planet scene has its own spawner kind, in the order of the planets.</summary>
        private GameObject SpawnerObject()
        {
            System.Type[] kinds = { typeof(MonsterSpawnManager), typeof(DeadRoadSpawnManager), typeof(DeadCitySpawnManager),
                typeof(HellspitalSpawnManager), typeof(OsirisSpawnManager), typeof(SecondSpawnManager) };
            GameObject go = SceneKit.Obj("MonsterSpawnManager", Managers);
            go.AddComponent(kinds[Mathf.Clamp(Index, 0, kinds.Length - 1)]);
            return go;
        }
    }
}
