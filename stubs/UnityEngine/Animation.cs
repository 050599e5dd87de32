// Stand-in for Unity's Animation, AnimationClip, AnimationState and AnimationCurve: named clips
// with a length whose states play on through EngineHost.Step and stop at their end (nothing is
// animated); a curve evaluates linearly between its keys.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Animation keeps a list of named AnimationState entries and can play one at a time. In this
    /// stub a state only counts its time forward and never moves anything.
    /// </summary>
    public class Animation : Behaviour, IEnumerable {
        List<AnimationState> states = new List<AnimationState>();
        AnimationClip defaultClip;

        public AnimationClip clip {
            get { return defaultClip; }
            set { defaultClip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
        }

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName) {
            AnimationState state = this[newName];
            if (state == null) states.Add(new AnimationState { name = newName, clip = clip });
            else state.clip = clip;
        }

        public bool Play() { return defaultClip != null && Play(defaultClip.name); }

        // Restarts the named state from its beginning and stops the others.
        public bool Play(string name) {
            AnimationState state = this[name];
            if (state == null) return false;
            foreach (AnimationState s in states) s.enabled = false;
            state.time = 0;
            state.enabled = true;
            return true;
        }

        public bool isPlaying { get { return states.Exists(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public void Stop() {
            foreach (AnimationState s in states) { s.enabled = false; s.time = 0; }
        }

        /// <summary>
        /// Sample does nothing in this stub. Unity's Sample applies the enabled states, at their
        /// current times, to the object's animated properties.
        /// </summary>
        public void Sample() { }
        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }

        internal void Advance(float deltaTime) {
            foreach (AnimationState s in states)
                if (s.enabled) {
                    s.time += deltaTime * s.normalizedSpeed;
                    if (s.time >= s.length) { s.enabled = false; s.time = 0; }
                }
        }
    }

    public class AnimationClip : Object {
        public float length { get; set; }
    }

    [Serializable]
    public class AnimationState {
        internal AnimationClip clip;
        public string name { get; internal set; }
        public float time { get; set; }
        public float normalizedSpeed { get; set; } = 1;
        public bool enabled { get; set; }
        public float length { get { return clip == null ? 0 : clip.length; } }
        public float normalizedTime {
            get { return length > 0 ? time / length : 0; }
            set { time = value * length; }
        }
    }

    public struct Keyframe {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve {
        public Keyframe[] keys { get; set; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time) {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time < keys[i].time) {
                    Keyframe a = keys[i - 1], b = keys[i];
                    // Unity blends between keys using each key's tangents, and this Keyframe has
                    // no tangents. Here the result is the straight line between the two keys
                    // around the given time: keys (0,0) and (2,10) give 5 at time 1.
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }
}
