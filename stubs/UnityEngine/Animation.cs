// Stand-in for the Unity engine: Animator and the controller asset a scene gives it. It keeps the
// parameters set and records the states played and triggers set; where the scene gave it a
// controller, it plays each state's clip (its length, whether it loops, its layer and its events)
// and calls each event at its time on the object's behaviours, as Unity's animation events do.
// No blending and no curves.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2,
    }

    /// <summary>The states of an animator, as the host's scenes give them: a clip per state, and the parameters that lead to states.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal sealed class Clip
        {
            public float length;
            public bool loop;
            public int layer;
            public (float time, string method)[] events;
        }

        internal readonly Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        internal readonly List<(string parameter, object value, string state)> transitions = new List<(string, object, string)>();
        internal string defaultState;

        /// <summary>Gives a state its clip; the first state given is the default one, entered when the animator is enabled.</summary>
        public RuntimeAnimatorController State(string state, float length, bool loop, params (float time, string method)[] events)
        {
            return State(state, 0, length, loop, events);
        }

        /// <summary>A state on another layer: playing it leaves the other layers' states running.</summary>
        public RuntimeAnimatorController State(string state, int layer, float length, bool loop, params (float time, string method)[] events)
        {
            clips[state] = new Clip { length = length, loop = loop, layer = layer, events = events };
            if (defaultState == null && layer == 0)
            {
                defaultState = state;
            }
            return this;
        }

        /// <summary>Setting the parameter to the value (a trigger: true) enters the state.</summary>
        public RuntimeAnimatorController Transition(string parameter, object value, string state)
        {
            transitions.Add((parameter, value, state));
            return this;
        }
    }

    public class Animator : Behaviour
    {
        internal static readonly List<Animator> all = new List<Animator>();

        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly List<string> playedStates = new List<string>();
        private readonly List<string> triggers = new List<string>();
        private readonly Dictionary<int, Playing> layers = new Dictionary<int, Playing>();
        private string currentState;
        private float animatorSpeed = 1f;
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private AnimatorUpdateMode m_UpdateMode;

        private sealed class Playing
        {
            public string state;
            public RuntimeAnimatorController.Clip clip;
            public float time;
            public bool fresh = true;
        }

        public float speed { get { return animatorSpeed; } set { animatorSpeed = value; } }

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

        public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }

        /// <summary>Every state name given to Play while the object was active, in order.</summary>
        public IReadOnlyList<string> PlayedStates { get { return playedStates; } }

        /// <summary>Every trigger name given to SetTrigger while the object was active, in order.</summary>
        public IReadOnlyList<string> Triggers { get { return triggers; } }

        /// <summary>The last state played or entered since the object was last enabled; null before any.</summary>
        public string CurrentState { get { return currentState; } }

        /// <summary>The parameters as set (bool, float, int; a trigger is a bool that stays set until a transition takes it).</summary>
        public IReadOnlyDictionary<string, object> Parameters { get { return parameters; } }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!Running)
            {
                return;
            }
            playedStates.Add(stateName);
            Enter(stateName);
        }

        public void SetBool(string name, bool value)
        {
            Set(name, value);
        }

        public void SetFloat(string name, float value)
        {
            Set(name, value);
        }

        public void SetInteger(string name, int value)
        {
            Set(name, value);
        }

        public void SetTrigger(string name)
        {
            if (Running)
            {
                triggers.Add(name);
                Set(name, true, true);
            }
        }

        // As in Unity, an animator on an inactive object takes no calls.
        private bool Running { get { return gameObject != null && gameObject.activeInHierarchy; } }

        private void Set(string name, object value, bool trigger = false)
        {
            if (!Running)
            {
                return;
            }
            parameters[name] = value;
            if (m_Controller == null)
            {
                return;
            }
            foreach ((string parameter, object wanted, string state) in m_Controller.transitions)
            {
                // A trigger is taken by its transition; a value enters its state unless that state is still running.
                if (parameter == name && Equals(wanted, value) && (trigger || !IsPlaying(state)))
                {
                    if (trigger)
                    {
                        parameters.Remove(name);
                    }
                    Enter(state);
                    return;
                }
            }
        }

        // A state already running keeps running when its parameter is set again, until its clip has ended.
        private bool IsPlaying(string state)
        {
            foreach (Playing p in layers.Values)
            {
                if (p.state == state && (p.clip.loop || p.time < p.clip.length))
                {
                    return true;
                }
            }
            return false;
        }

        private void Enter(string state)
        {
            currentState = state;
            if (m_Controller != null && m_Controller.clips.TryGetValue(state, out RuntimeAnimatorController.Clip clip))
            {
                layers[clip.layer] = new Playing { state = state, clip = clip };
            }
        }

        private void OnEnable()
        {
            if (m_Controller != null && m_Controller.defaultState != null)
            {
                Enter(m_Controller.defaultState);
            }
        }

        // As in Unity by default, disabling an animator resets its state and parameters; the records stay.
        private void OnDisable()
        {
            parameters.Clear();
            layers.Clear();
            currentState = null;
        }

        /// <summary>The frame loop's animation step: every playing clip moves on and calls the events it passes.</summary>
        internal static void StepAll()
        {
            foreach (Animator animator in all.ToArray())
            {
                if (!animator.isDestroyed && animator.isActiveAndEnabled && animator.enableSent)
                {
                    animator.Step(animator.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
        }

        private void Step(float delta)
        {
            foreach (Playing playing in new List<Playing>(layers.Values))
            {
                RuntimeAnimatorController.Clip clip = playing.clip;
                float from = playing.fresh ? -1f : playing.time;
                playing.fresh = false;
                playing.time += delta * animatorSpeed;
                while (true)
                {
                    float to = clip.loop ? Mathf.Min(playing.time, clip.length) : playing.time;
                    foreach ((float time, string method) in clip.events)
                    {
                        if (time > from && time <= to)
                        {
                            Engine.AnimationEvent(gameObject, method);
                            // An event that changed the state, or turned the object off, ends the animator's step for this frame.
                            if (isDestroyed || !isActiveAndEnabled || !layers.TryGetValue(clip.layer, out Playing now) || now != playing)
                            {
                                return;
                            }
                        }
                    }
                    if (!clip.loop || playing.time < clip.length || clip.length <= 0f)
                    {
                        break;
                    }
                    playing.time -= clip.length;
                    from = -1f;
                }
            }
        }
    }
}
