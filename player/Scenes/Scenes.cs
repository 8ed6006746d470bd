// The host's scenes: on each sceneLoaded it builds, in code, the objects and references that the
// scene's scripts look up, as Unity would load them from the scene file.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        public const string First = "AlsaVoLogo";

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static bool installed;

        /// <summary>Builds each scene the code loads when sceneLoaded names it.</summary>
        public static void Install()
        {
            if (installed)
            {
                return;
            }
            installed = true;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (builders.TryGetValue(scene.name, out Action build))
                {
                    build();
                }
                else
                {
                    Debug.LogWarning("No scene named " + scene.name);
                }
            };
        }

        public static bool LobbyLoaded()
        {
            return false;
        }

        public static string Describe()
        {
            return "Scene: " + SceneManager.GetActiveScene().name + ", frames: " + Time.frameCount;
        }
    }
}
