// Stand-in for the Unity engine: Input state the host sets, and an orthographic Camera's screen, viewport and world conversions.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The host sets the state; per-frame flags (key and button down/up) last one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly bool[] buttonsHeld = new bool[3];
        private static readonly bool[] buttonsDown = new bool[3];
        private static readonly bool[] buttonsUp = new bool[3];
        private static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return buttonsHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttonsDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return buttonsUp[button];
        }

        /// <summary>Host: the key goes down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>Host: the mouse button goes down (true) or up (false) at the position during the next frame.</summary>
        public static void SetMouseButton(int button, bool down, Vector3 position)
        {
            mousePosition = position;
            if (down != buttonsHeld[button])
            {
                (down ? buttonsDown : buttonsUp)[button] = true;
            }
            buttonsHeld[button] = down;
        }

        /// <summary>Host: the touches of the next frames (cleared with ClearTouches).</summary>
        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            touches.RemoveAll(t => t.fingerId == fingerId);
            touches.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        public static void ClearTouches()
        {
            touches.Clear();
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            for (int i = 0; i < 3; i++)
            {
                buttonsDown[i] = false;
                buttonsUp[i] = false;
            }
        }

        internal static void Reset()
        {
            EndFrame();
            touches.Clear();
            for (int i = 0; i < 3; i++)
            {
                buttonsHeld[i] = false;
            }
            mousePosition = Vector3.zero;
        }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private bool m_Orthographic = true;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        internal static readonly List<Camera> all = new List<Camera>();

        /// <summary>
        /// When no camera is tagged MainCamera, this falls back to the first enabled, active
        /// camera; Unity returns null in that case.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in all)
                {
                    if (c.enabled && c.gameObject.activeInHierarchy)
                    {
                        if (c.CompareTag("MainCamera"))
                        {
                            return c;
                        }
                        first = first ?? c;
                    }
                }
                return first;
            }
        }

        private Vector3 Center { get { return transform == null ? Vector3.zero : transform.position; } }

        /// <summary>
        /// The camera's rotation and the orthographic flag are ignored, so every conversion here
        /// uses an unrotated orthographic view. Unity uses the camera's rotation and, when
        /// orthographic is false, a perspective projection.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = Center;
            float h = m_OrthographicSize;
            return new Vector3(c.x + (v.x - 0.5f) * 2f * h * aspect, c.y + (v.y - 0.5f) * 2f * h, c.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = Center;
            float h = m_OrthographicSize;
            return new Vector3((w.x - c.x) / (2f * h * aspect) + 0.5f, (w.y - c.y) / (2f * h) + 0.5f, w.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(s));
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(w));
        }
    }
}
