/*
 * Stand-in for Unity's legacy Animation component, AnimationClip and AnimationState: a clip
 * keeps its length (set in the prefab as `clipLength`), and enumerating the component gives
 * the clip's one state. Nothing is animated.
 */
using System.Collections;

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
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public float clipLength = 1f;
        private AnimationState _state;

        public bool Play() => true;

        public IEnumerator GetEnumerator()
        {
            if (clip == null) clip = new AnimationClip { length = clipLength };
            yield return _state ??= new AnimationState { clip = clip };
        }
    }
}
