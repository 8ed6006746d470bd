// Stand-in for the Unity engine: Canvas, CanvasGroup, the renderers (SpriteRenderer, TrailRenderer, SpriteMask) and SortingLayer.
// Nothing is drawn: each keeps what is set, so a run can read it.
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        /// <summary>Kept between 0 and 1.</summary>
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp(value, 0f, 1f); } }

        /// <summary>False makes every Selectable under it not interactable (see Selectable.IsInteractable).</summary>
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    /// <summary>Renderer is a Component, so its enabled is its own flag, not Behaviour's.</summary>
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public string sortingLayerName { get { return SortingLayer.IDToName(m_SortingLayerID); } set { m_SortingLayerID = SortingLayer.NameToID(value); } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private Color m_EndColor = Color.white;
        private int clearCount;

        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public Color endColor { get { return m_EndColor; } set { m_EndColor = value; } }

        /// <summary>How many times the trail was cleared (there are no points to clear here).</summary>
        public int ClearCount { get { return clearCount; } }

        public void Clear()
        {
            clearCount++;
        }
    }

    public class SpriteMask : Renderer
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    /// <summary>
    /// Sorting layers by name: "Default" is 0 and any other name gets a stable id made from it, so a
    /// name set on one renderer and an id read from another agree between runs.
    /// </summary>
    public static class SortingLayer
    {
        private const string DefaultName = "Default";
        private static readonly Dictionary<int, string> names = new Dictionary<int, string> { { 0, DefaultName } };

        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name) || name == DefaultName)
            {
                return 0;
            }
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            int id = (int)(hash & 0x7fffffff);
            if (id == 0)
            {
                id = 1;
            }
            lock (names)
            {
                names[id] = name;
            }
            return id;
        }

        /// <summary>The name a NameToID call gave this id; empty for an id no name was given for.</summary>
        public static string IDToName(int id)
        {
            lock (names)
            {
                return names.TryGetValue(id, out string name) ? name : string.Empty;
            }
        }
    }
}
