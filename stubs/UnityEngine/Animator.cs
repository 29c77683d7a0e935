// Stand-in for the Unity engine's Animator: no clips play. Whoever builds the scene gives it a
// default state and a table of which trigger or bool leads from which state to which; a state may
// call an action when it is entered, as an animation event would. Transitions take no time.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    public class Animator : Behaviour
    {
        public string defaultState = "Base Layer.Idle";
        int state;
        readonly List<(int from, int parameter, bool value, int to)> transitions = new List<(int, int, bool, int)>();
        readonly Dictionary<int, UnityAction> enterActions = new Dictionary<int, UnityAction>();
        readonly HashSet<int> triggers = new HashSet<int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        /// <summary>
        /// A null from stands for any state; value is the bool a bool parameter must have.
        /// </summary>
        public void AddTransition(string from, string parameter, string to, bool value = true)
        {
            transitions.Add((from == null ? 0 : StringToHash(from), StringToHash(parameter), value, StringToHash(to)));
        }

        public void OnEnter(string stateName, UnityAction action)
        {
            enterActions[StringToHash(stateName)] = action;
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            triggers.Add(id);
            Evaluate();
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
            Evaluate();
        }

        public void Play(string stateName)
        {
            Enter(StringToHash(stateName));
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { fullPathHash = state };
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        void OnEnable()
        {
            triggers.Clear();
            Play(defaultState);
        }

        void Enter(int newState)
        {
            state = newState;
            if (enterActions.TryGetValue(newState, out UnityAction action))
            {
                action();
            }
        }

        void Evaluate()
        {
            for (int steps = 0; steps < 8; steps++)
            {
                int index = transitions.FindIndex(t => (t.from == 0 || t.from == state) && t.to != state &&
                    (triggers.Contains(t.parameter) || (bools.TryGetValue(t.parameter, out bool value) && value == t.value)));
                if (index < 0)
                {
                    return;
                }
                triggers.Remove(transitions[index].parameter);
                Enter(transitions[index].to);
            }
        }
    }
}
