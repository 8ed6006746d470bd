// Test helper: starts the game from nothing the way `dotnet run --project player` does (the same
// scenes), on a fresh device folder and a fresh game server, and restarts it on the same device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameBackend;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Harness
    {
        private static readonly List<KeyValuePair<FieldInfo, object>> statics = Snapshot();

        /// <summary>A new device (in the given language) and a new server, then the boot up to the loaded lobby.</summary>
        public static Planet FreshStart(SystemLanguage language = SystemLanguage.Korean)
        {
            Reset();
            string device = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            HostSettings.Reset();
            HostSettings.systemLanguage = language;
            HostSettings.persistentDataPath = Path.Combine(device, "persistent");
            GameServer.DataPath = Path.Combine(device, "server");
            GameServer.ResetState();
            PlayerPrefs.ReloadFromDisk();
            return Boot();
        }

        /// <summary>The app is closed and opened again on the same device and server.</summary>
        public static Planet Restart()
        {
            PlayerPrefs.Save();
            Reset();
            PlayerPrefs.ReloadFromDisk();
            return Boot();
        }

        private static Planet Boot()
        {
            Scenes.Install();
            UnityEngine.SceneManagement.SceneManager.LoadSceneNow(Scenes.First);
            Assert.True(Engine.RunUntil(Scenes.LobbyLoaded, 120f), "the lobby did not load: " + Scenes.Describe());
            // What waits for the loaded save goes on in the next frame.
            Engine.RunFrame(1f / 60f);
            return Scenes.CurrentPlanet;
        }

        /// <summary>Clears the engine and the game's static state, as a new process would start.</summary>
        private static void Reset()
        {
            Engine.Reset();
            Debug.ClearEntries();
            foreach (KeyValuePair<FieldInfo, object> field in statics)
            {
                if (field.Value is Array array)
                {
                    field.Key.SetValue(null, array.Clone());
                }
                else if (field.Value is IList list)
                {
                    list.Clear();
                }
                else if (field.Value is IDictionary dictionary)
                {
                    dictionary.Clear();
                }
                else
                {
                    field.Key.SetValue(null, field.Value);
                }
            }
        }

        /// <summary>The game's static fields as a new process has them.</summary>
        private static List<KeyValuePair<FieldInfo, object>> Snapshot()
        {
            List<KeyValuePair<FieldInfo, object>> list = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Type type in typeof(ConstValue).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        object value = f.GetValue(null);
                        list.Add(new KeyValuePair<FieldInfo, object>(f, value is Array array ? array.Clone() : value));
                    }
                }
            }
            return list;
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            Engine.Run(seconds);
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            return Engine.RunUntil(condition, maxSeconds);
        }

        /// <summary>Taps a button as the EventSystem would, then lets a frame pass.</summary>
        public static void Click(Button button)
        {
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            Engine.RunFrame(1f / 60f);
        }

        /// <summary>The exceptions the game logged since the last start.</summary>
        public static List<string> Exceptions()
        {
            return Debug.Entries.FindAll(e => e.type == LogType.Exception).ConvertAll(e => e.message);
        }
    }
}
