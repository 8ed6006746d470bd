// The start: does the host's part of Unity. It registers the game server stand-in, loads the first
// scene, runs frames until the saved planet scene's lobby has loaded its data, prints what it shows
// and exits 0. An argument names another first scene (AlsaVoDemo, AssetBundle, JoystickExample).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Install();
            if (args.Length > 0)
            {
                return Scenes.RunExample(args[0]);
            }
            SceneManager.LoadSceneNow(Scenes.First);
            bool loaded = Engine.RunUntil(Scenes.LobbyLoaded, 120f);
            Console.WriteLine(Scenes.Describe());
            return loaded ? 0 : 1;
        }
    }
}
