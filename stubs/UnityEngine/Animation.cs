// Stand-in for the Unity engine: Animator. No clips and no animation events: it keeps the parameters set and records the states played and triggers set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly List<string> playedStates = new List<string>();
        private readonly List<string> triggers = new List<string>();
        private string currentState;
        private float animatorSpeed = 1f;

        public float speed { get { return animatorSpeed; } set { animatorSpeed = value; } }

        /// <summary>Every state name given to Play while the object was active, in order.</summary>
        public IReadOnlyList<string> PlayedStates { get { return playedStates; } }

        /// <summary>Every trigger name given to SetTrigger while the object was active, in order.</summary>
        public IReadOnlyList<string> Triggers { get { return triggers; } }

        /// <summary>The last state played since the object was last enabled; null before any.</summary>
        public string CurrentState { get { return currentState; } }

        /// <summary>The parameters as set (bool, float, int; a trigger is a bool that stays set).</summary>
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
            currentState = stateName;
            playedStates.Add(stateName);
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
                parameters[name] = true;
                triggers.Add(name);
            }
        }

        // As in Unity, an animator on an inactive object takes no calls.
        private bool Running { get { return gameObject != null && gameObject.activeInHierarchy; } }

        private void Set(string name, object value)
        {
            if (Running)
            {
                parameters[name] = value;
            }
        }

        // As in Unity by default, disabling an animator resets its state and parameters; the records stay.
        private void OnDisable()
        {
            parameters.Clear();
            currentState = null;
        }
    }
}
