// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo, AnimatorTransitionInfo, AnimationClip): plain,
// no controller. It keeps parameters, layer weights and the current state of each layer; Play, CrossFade* and a trigger
// (which enters the state of its name) set the state, whose normalizedTime grows with Time.time, one state lasting 1 s.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public struct AnimatorStateInfo
    {
        readonly int nameHash;

        internal AnimatorStateInfo(int nameHash, float normalizedTime, float length)
        {
            this.nameHash = nameHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; }
        public float length { get; }
        public int shortNameHash => nameHash;

        /// <summary>
        /// Only the bare state name matches here, while Unity's IsName also accepts the
        /// layer-qualified path, such as "Base Layer.Idle".
        /// </summary>
        public bool IsName(string name)
        {
            return nameHash != 0 && Animator.StringToHash(name) == nameHash;
        }
    }

    public struct AnimatorTransitionInfo
    {
        readonly int nameHash;

        internal AnimatorTransitionInfo(int nameHash, float normalizedTime)
        {
            this.nameHash = nameHash;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        // The name of a transition is "From -> To".
        public bool IsName(string name)
        {
            return nameHash != 0 && Animator.StringToHash(name) == nameHash;
        }
    }

    public class Animator : Behaviour
    {
        const float StateLength = 1f;

        class LayerState
        {
            public int hash;
            public string name;
            public float startNormalizedTime;
            public float startTime;
            public int transitionHash;
            public float transitionEnd;
            public float transitionDuration;
        }

        static readonly Dictionary<string, int> hashes = new Dictionary<string, int>();

        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();

        // CRC-32 of the name, as Unity's hashes are.
        public static int StringToHash(string name)
        {
            lock (hashes)
            {
                int hash;
                if (hashes.TryGetValue(name, out hash))
                    return hash;
                uint crc = 0xFFFFFFFF;
                foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++)
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
                hash = unchecked((int)~crc);
                hashes[name] = hash;
                return hash;
            }
        }

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        /// <summary>
        /// Any id is accepted here: an unset one reads as 0 and a set one is stored, while Unity
        /// warns about a parameter its controller does not define.
        /// </summary>
        public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { floats[id] = value; }

        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return ints.TryGetValue(id, out v) ? v : 0; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { ints[id] = value; }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { bools[id] = value; }

        // There is no controller to consume the trigger: it enters the state of its name on the base layer.
        public void SetTrigger(string name) { Enter(0, StringToHash(name), name, 0f); }
        public void SetTrigger(int id) { Enter(0, id, NameOf(id), 0f); }

        // The base layer weighs 1, the others 0, until set.
        public float GetLayerWeight(int layerIndex)
        {
            float w;
            return layerWeights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1f : 0f;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            layerWeights[layerIndex] = weight;
        }

        // normalizedTime -Infinity: from the start, or going on if the layer is already in that state.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), stateName, layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateNameHash, NameOf(stateNameHash), layer, normalizedTime);
        }

        void Play(int hash, string name, int layer, float normalizedTime)
        {
            int index = layer < 0 ? 0 : layer;
            LayerState current;
            if (float.IsNegativeInfinity(normalizedTime) && layers.TryGetValue(index, out current) && current.hash == hash)
                return;
            Enter(index, hash, name, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            int index = layer < 0 ? 0 : layer;
            CrossFadeTo(index, stateName, normalizedTransitionDuration * StateLength, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            int index = layer < 0 ? 0 : layer;
            CrossFadeTo(index, stateName, fixedTransitionDuration, fixedTimeOffset / StateLength);
        }

        // The state is entered at once; the transition "From -> To" is reported for its duration.
        void CrossFadeTo(int layer, string stateName, float duration, float normalizedTime)
        {
            LayerState previous;
            layers.TryGetValue(layer, out previous);
            var state = Enter(layer, StringToHash(stateName), stateName, normalizedTime);
            if (previous != null && previous.name != null && duration > 0f)
            {
                state.transitionHash = StringToHash(previous.name + " -> " + stateName);
                state.transitionDuration = duration;
                state.transitionEnd = Time.time + duration;
            }
        }

        /// <summary>
        /// The state and its clock start at once at Time.time, so state info shows it right away,
        /// while Unity shows a Play or CrossFade only after the animator's next update. Any hash is
        /// entered here, even one with no state behind it, while Unity logs that the state could
        /// not be found.
        /// </summary>
        LayerState Enter(int layer, int hash, string name, float normalizedTime)
        {
            var state = new LayerState { hash = hash, name = name, startNormalizedTime = normalizedTime, startTime = Time.time };
            layers[layer] = state;
            return state;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState state;
            if (!layers.TryGetValue(layerIndex, out state))
                return new AnimatorStateInfo(0, 0f, 0f);
            // length is always StateLength, 1 s, here, while Unity reports the length of the
            // state's clip.
            return new AnimatorStateInfo(state.hash, state.startNormalizedTime + (Time.time - state.startTime) / StateLength, StateLength);
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            LayerState state;
            if (!layers.TryGetValue(layerIndex, out state) || state.transitionHash == 0 || Time.time >= state.transitionEnd)
                return new AnimatorTransitionInfo(0, 0f);
            return new AnimatorTransitionInfo(state.transitionHash, 1f - (state.transitionEnd - Time.time) / state.transitionDuration);
        }

        static string NameOf(int hash)
        {
            lock (hashes)
            {
                foreach (var entry in hashes)
                    if (entry.Value == hash)
                        return entry.Key;
            }
            return null;
        }
    }
}
