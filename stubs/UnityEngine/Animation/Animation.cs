/*
 * Stand-in for Unity's legacy Animation component, AnimationClip and AnimationState: a clip
 * keeps its length (set in the prefab as `clipLength`), Play marks the clip's state as playing,
 * and enumerating the component gives that one state. Nothing is animated.
 */
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public float speed = 1f;
        public bool enabled;
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public float clipLength = 1f;
        private readonly Dictionary<AnimationClip, AnimationState> _states = new Dictionary<AnimationClip, AnimationState>();

        public bool isPlaying { get; private set; }

        private AnimationState State()
        {
            if (clip == null) clip = new AnimationClip { length = clipLength };
            if (!_states.TryGetValue(clip, out var state)) _states[clip] = state = new AnimationState { clip = clip };
            return state;
        }

        public bool Play()
        {
            State().enabled = isPlaying = true;
            return true;
        }

        public void Stop() { State().enabled = isPlaying = false; }

        public IEnumerator GetEnumerator()
        {
            yield return State();
        }
    }
}
