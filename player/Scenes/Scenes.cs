// The host's scenes: on each sceneLoaded it builds, in code, the objects and references that the
// scene's scripts look up, as Unity would load them from the scene file.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Player.Host;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Starting scene name, which is also the first key in the builders table below.
        /// </summary>
        public const string First = "AlsaVoLogo";

        /// <summary>
        /// Maps an exact scene name to the code that builds that scene's objects; names not listed
        /// here fall through to the "NewPlay" prefix check in Install or only log a warning.
        /// </summary>
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
        {
            { "AlsaVoLogo", BuildLogo },
            { "AsyncLoading", BuildAsyncLoading },
            { "Ban", () => BuildNotice("Ban", null) },
            { "Update", () => BuildNotice("Update", (kit, go) => kit.Add<Button>("UpdateButton", go.transform).onClick.AddListener(kit.Add<GameUpdate>(go).OnClickUpdate)) },
            { "UnmatchedToken", () => BuildNotice("UnmatchedToken", null) },
            { "Reload", () => BuildNotice("Reload", (kit, go) => kit.Add<ReloadText>(go)) },
            { "Play", BuildPlay },
            { "AlsaVoDemo", BuildDemo },
            { "Ranking", BuildRanking },
            { JoystickExample, BuildJoystickExample },
        };
        private static bool installed;

        /// <summary>Builds each scene the code loads when sceneLoaded names it.</summary>
        public static void Install()
        {
            // Guards against a second Install, which would start the game server again and
            // subscribe the handler twice, building every loaded scene twice.
            if (installed)
            {
                return;
            }
            installed = true;
            GameBackend.GameServer.Start();
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                // Exact names are tried before the prefix, so a listed name always uses its own
                // builder.
                if (builders.TryGetValue(scene.name, out Action build))
                {
                    build();
                }
                else if (scene.name.StartsWith("NewPlay", StringComparison.Ordinal))
                {
                    BuildPlanet(scene.name);
                }
                else
                {
                    Debug.LogWarning("No scene named " + scene.name);
                }
            };
        }

        /// <summary>The saved planet scene is up and its save is loaded.</summary>
        public static bool LobbyLoaded()
        {
            // The null check short-circuits before IsLoadAll is read, so this is false rather than
            // throwing when no save manager exists.
            return SceneManager.GetActiveScene().name.StartsWith("NewPlay", StringComparison.Ordinal)
                && PlayerDataSaveManager.Instance != null && PlayerDataSaveManager.Instance.IsLoadAll;
        }

        /// <summary>What the lobby shows: the scene, the coins and dias, and the items owned.</summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Scene: ").Append(SceneManager.GetActiveScene().name);
            PlayerDataSaveManager save = PlayerDataSaveManager.Instance;
            // If any of these is missing, only the scene line is returned, for example "Scene: Ban
            // (no save loaded)".
            if (save == null || save.PlayerData == null || TankManager.Instance == null)
            {
                return sb.Append(" (no save loaded)").ToString();
            }
            sb.Append("\nCoins: ").Append(TankManager.Instance.Coin).Append("\nDias: ").Append(TankManager.Instance.Dia);
            sb.Append("\nOwned items:");
            // Each call pairs a category's item table with the saved list of the same kind; a
            // saved entry's index picks the table row.
            Owned(sb, save.tankAsItems, save.PlayerData.tankDatas);
            Owned(sb, save.mainGunItems, save.PlayerData.mainGunDatas);
            Owned(sb, save.subGunItems, save.PlayerData.subGunDatas);
            Owned(sb, save.droneItems, save.PlayerData.droneDatas);
            return sb.ToString();
        }

        private static void Owned<T>(StringBuilder sb, List<T> table, List<SaveItemData> saved) where T : DataWeaponItem
        {
            foreach (SaveItemData item in saved)
            {
                // Skips entries never obtained (count 0 or less) and indexes past the table's end,
                // so index 5 against a 5-row table is left out instead of throwing.
                if (item.currentObtainCount > 0 && item.index < table.Count)
                {
                    // An entry with count 2 and level 3 ends in " x2 (level 3)".
                    sb.Append("\n  ").Append(table[item.index].itemType).Append(' ').Append(table[item.index].itemName)
                        .Append(" x").Append(item.currentObtainCount).Append(" (level ").Append(item.currentLevel).Append(')');
                }
            }
        }
    }
}
