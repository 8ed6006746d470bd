// The scenes the player can start with instead of the boot, as Unity's build settings would choose
// the first scene: the SDK demo (AlsaVoDemo), the bundle downloader (AssetBundle, which loads Play)
// and the Joystick Pack's example (JoystickExample: a fixed and a floating joystick, each driving a
// 2D and a 3D example player). Each runs a few seconds and prints what it shows.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        public const string JoystickExample = "JoystickExample";
        public const string AssetBundle = "AssetBundle";

        /// <summary>The example scene's joysticks (fixed, floating) and the players each drives, by the same index.</summary>
        public static Joystick[] Joysticks { get; private set; }
        public static Player2DExample[] Players2D { get; private set; }
        public static Player3DExample[] Players3D { get; private set; }

        /// <summary>One canvas with a fixed joystick (its background 200 wide at screen point 300,300) and a floating one.</summary>
        private static void BuildJoystickExample()
        {
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            Joysticks = new Joystick[] { Stick<FixedJoystick>(canvas.transform), Stick<FloatingJoystick>(canvas.transform) };
            Players2D = Joysticks.Select(j => new GameObject("Player2D(" + j.name + ")").AddComponent<Player2DExample>()).ToArray();
            Players3D = Joysticks.Select(j => new GameObject("Player3D(" + j.name + ")").AddComponent<Player3DExample>()).ToArray();
            for (int i = 0; i < Joysticks.Length; i++)
            {
                Players2D[i].joystick = Players3D[i].joystick = Joysticks[i];
            }
        }

        private static Joystick Stick<T>(Transform canvas) where T : Joystick
        {
            T joystick = new GameObject(typeof(T).Name).AddComponent<T>();
            joystick.transform.SetParent(canvas, false);
            joystick.background = new GameObject("Background").AddComponent<RectTransform>();
            joystick.background.SetParent(joystick.transform, false);
            joystick.background.sizeDelta = new Vector2(200f, 200f);
            joystick.background.position = new Vector3(300f, 300f, 0f);
            joystick.handle = new GameObject("Handle").AddComponent<RectTransform>();
            joystick.handle.SetParent(joystick.background, false);
            return joystick;
        }

        /// <summary>Starts with the named scene, runs it for a few seconds and prints what it shows; 0 when it came up.</summary>
        public static int RunExample(string name)
        {
            if (name == JoystickExample)
            {
                SceneManager.LoadSceneNow(name);
                Engine.Run(0.2f);
                // The host's part: a touch drags each joystick for a moment.
                foreach (Joystick joystick in Joysticks)
                {
                    joystick.OnPointerDown(new PointerEventData(null) { position = new Vector2(300f, 300f) });
                    joystick.OnDrag(new PointerEventData(null) { position = new Vector2(380f, 360f) });
                    Engine.Run(1f);
                    joystick.OnPointerUp(new PointerEventData(null) { position = new Vector2(380f, 360f) });
                }
                for (int i = 0; i < Joysticks.Length; i++)
                {
                    Console.WriteLine(Joysticks[i].name + ": 2D player at " + Players2D[i].transform.position + ", 3D player at " + Players3D[i].transform.position);
                }
                return Players2D.All(p => p.transform.position != Vector3.zero) ? 0 : 1;
            }
            // The demo and the downloader use the AlsaVo services that the boot scene sets up.
            SceneManager.LoadSceneNow(First);
            if (!Engine.RunUntil(LobbyLoaded, 120f))
            {
                Console.WriteLine(Describe());
                return 1;
            }
            if (name == AssetBundle)
            {
                BundleLoader();
                bool played = Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Play" && DataManager.Instance != null, 10f);
                Engine.Run(1f);
                Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
                foreach (BundleData bundle in AssetBundleManager.Instance.bundleDatas)
                {
                    Console.WriteLine("Bundle " + bundle.bundleName + ": " + string.Join(", ", bundle.data));
                }
                Console.WriteLine("Stages: " + (played ? DataManager.Instance.GetStageCount() : 0));
                return played ? 0 : 1;
            }
            SceneManager.LoadScene(name);
            Engine.Run(3f);
            Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
            StringBuilder texts = new StringBuilder();
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.scene.name == name))
            {
                texts.Append(text.name).Append(": ").Append(text.text).Append('\n');
            }
            Console.Write(texts);
            return SceneManager.GetActiveScene().name == name && builders.ContainsKey(name) ? 0 : 1;
        }
    }
}
