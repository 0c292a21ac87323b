// Stand-in for the Unity engine (Animation, AnimationState, AnimationClip): headless; a clip animates nothing,
// it only plays over frames for its length at its speed (backwards from its time when the speed is negative).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // The host gives each clip of the scene its length in seconds.
        public float length { get; set; }
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed = 1f;
        public float time;
        public bool enabled;

        public float length { get { return clip.length; } }
    }

    public class Animation : Behaviour
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip;

        public AnimationState this[string name]
        {
            get { return states.Find(s => s.name == name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (this.clip == null) this.clip = clip;
            states.Add(new AnimationState { name = newName, clip = clip });
        }

        public bool isPlaying { get { return states.Exists(s => s.enabled); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public bool Play()
        {
            AnimationState s = states.Find(x => x.clip == clip);
            return s != null && Play(s.name);
        }

        // Stops the other clips; a clip already playing goes on from where it is.
        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null) return false;
            foreach (AnimationState s in states)
                if (s != state) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            return true;
        }

        // Stops and rewinds every clip.
        public void Stop()
        {
            foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; }
        }

        internal void Step(float deltaTime)
        {
            foreach (AnimationState s in states)
            {
                if (!s.enabled) continue;
                s.time += deltaTime * s.speed;
                if ((s.speed > 0f && s.time >= s.length - 1e-4f) || (s.speed < 0f && s.time <= 1e-4f))
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }

        internal override Component CloneComponent()
        {
            Animation a = (Animation)base.CloneComponent();
            a.states = states.ConvertAll(s => new AnimationState { name = s.name, clip = s.clip, speed = s.speed });
            return a;
        }
    }
}
