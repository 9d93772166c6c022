// Stand-in for the engine's legacy Animation, AnimationState and AnimationClip (UnityEngine): named
// states whose time runs with Time.deltaTime * speed, wrap modes, Play/CrossFade/Stop with layers and
// weight fades. Nothing is posed; playing prints "anim <object>: <state>".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        float clipLength;
        WrapMode clipWrapMode = WrapMode.Default;

        public AnimationClip() { }

        /// <summary>
        /// length can be set here; in Unity it is read-only and comes from the clip's curves.
        /// </summary>
        public float length { get { return clipLength; } set { clipLength = value; } }
        public WrapMode wrapMode { get { return clipWrapMode; } set { clipWrapMode = value; } }
    }

    [Serializable]
    public class AnimationState
    {
        internal string stateName;
        internal AnimationClip stateClip;
        internal Animation owner;
        float stateTime;
        float stateSpeed = 1f;
        float stateWeight;
        bool stateEnabled;
        int stateLayer;
        WrapMode stateWrapMode = WrapMode.Default;
        // Weight fade (CrossFade): moves toward fadeTarget at fadeRate per second; a fade-out to 0 stops the state.
        internal float fadeTarget = 1f;
        internal float fadeRate;
        // PingPong direction.
        internal bool backwards;

        public string name { get { return stateName; } set { stateName = value; } }
        public AnimationClip clip { get { return stateClip; } }
        public float length { get { return stateClip == null ? 0f : stateClip.length; } }
        public float speed { get { return stateSpeed; } set { stateSpeed = value; } }
        public float time { get { return stateTime; } set { stateTime = value; } }

        public float normalizedTime
        {
            get { float l = length; return l > 0f ? stateTime / l : 0f; }
            set { stateTime = value * length; }
        }

        public bool enabled { get { return stateEnabled; } set { stateEnabled = value; if (value && stateWeight <= 0f && fadeRate == 0f) stateWeight = 1f; } }
        public float weight { get { return stateWeight; } set { stateWeight = value; } }
        public int layer { get { return stateLayer; } set { stateLayer = value; } }

        // The state's own mode, else the clip's, else the component's.
        public WrapMode wrapMode
        {
            get
            {
                if (stateWrapMode != WrapMode.Default) return stateWrapMode;
                if (stateClip != null && stateClip.wrapMode != WrapMode.Default) return stateClip.wrapMode;
                return owner != null ? owner.wrapMode : WrapMode.Default;
            }
            set { stateWrapMode = value; }
        }

        internal void Halt()
        {
            stateEnabled = false;
            stateTime = 0f;
            stateWeight = 0f;
            fadeRate = 0f;
            fadeTarget = 1f;
            backwards = false;
        }

        internal void Advance(float dt)
        {
            if (!stateEnabled) return;
            if (fadeRate > 0f)
            {
                stateWeight = Mathf.MoveTowards(stateWeight, fadeTarget, fadeRate * dt);
                if (stateWeight == fadeTarget)
                {
                    fadeRate = 0f;
                    if (fadeTarget <= 0f) { Halt(); return; }
                }
            }
            float l = length;
            float step = dt * stateSpeed;
            WrapMode mode = wrapMode;
            if (mode == WrapMode.PingPong && l > 0f)
            {
                stateTime += backwards ? -step : step;
                while (stateTime > l || stateTime < 0f)
                {
                    if (stateTime > l) { stateTime = 2f * l - stateTime; backwards = !backwards; }
                    else { stateTime = -stateTime; backwards = !backwards; }
                }
                return;
            }
            stateTime += step;
            if (mode == WrapMode.Loop)
            {
                if (l > 0f) { stateTime %= l; if (stateTime < 0f) stateTime += l; }
                return;
            }
            if (mode == WrapMode.ClampForever)
            {
                stateTime = Mathf.Clamp(stateTime, 0f, l);
                return;
            }
            // Once / Default: the state stops at its end and goes back to the start.
            if (stateTime >= l || stateTime < 0f) Halt();
        }
    }

    public class Animation : Behaviour
    {
        AnimationClip defaultClip;
        /// <summary>
        /// autoPlay has no public property here, unlike Unity's playAutomatically, so scripts
        /// cannot change it.
        /// </summary>
        bool autoPlay = true;
        WrapMode animationWrapMode = WrapMode.Default;
        List<AnimationState> states = new List<AnimationState>();
        // Set once this component has started a state itself; a copy made by Instantiate has it false.
        [NonSerialized] bool playedHere;

        List<AnimationState> States { get { return states ?? (states = new List<AnimationState>()); } }

        public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; } }
        public WrapMode wrapMode { get { return animationWrapMode; } set { animationWrapMode = value; } }

        public AnimationState this[string name] { get { return Find(name); } }

        public bool isPlaying
        {
            get { foreach (AnimationState s in States) if (s.enabled) return true; return false; }
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in States) if (s.stateName == name) { s.owner = this; return s; }
            return null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: clip is null"); return; }
            AnimationState s = Find(newName);
            if (s == null) { s = new AnimationState(); s.stateName = newName; States.Add(s); }
            s.stateClip = clip;
            s.owner = this;
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name);
            return s != null && s.enabled;
        }

        AnimationState DefaultState()
        {
            if (defaultClip == null) return null;
            foreach (AnimationState s in States) if (ReferenceEquals(s.stateClip, defaultClip)) return s;
            AddClip(defaultClip, defaultClip.name);
            return Find(defaultClip.name);
        }

        AnimationState Lookup(string name)
        {
            AnimationState s = Find(name);
            if (s == null)
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!\n"
                    + "Please attach an animation clip with the name '" + name + "' or call this function only for existing animations.");
            return s;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }

        public bool Play(PlayMode mode)
        {
            AnimationState s = DefaultState();
            return s != null && Start(s, mode, 0f);
        }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = Lookup(animation);
            return s != null && Start(s, mode, 0f);
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }

        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }

        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState s = Lookup(animation);
            if (s != null) Start(s, mode, fadeLength);
        }

        // Starts (or keeps) the state at full weight, fading over fadeLength; the others in the same
        // layer (or all, for StopAll) stop at once or fade out. A running state keeps its time.
        bool Start(AnimationState s, PlayMode mode, float fadeLength)
        {
            bool already = s.enabled && s.fadeTarget >= 1f;
            bool othersRunning = false;
            foreach (AnimationState o in States)
            {
                if (o == s || !o.enabled) continue;
                if (mode != PlayMode.StopAll && o.layer != s.layer) continue;
                if (fadeLength > 0f)
                {
                    if (o.fadeTarget > 0f) othersRunning = true;
                    o.fadeTarget = 0f;
                    o.fadeRate = Math.Max(o.weight, 0.0001f) / fadeLength;
                }
                else { othersRunning = true; o.Halt(); }
            }
            if (already && !othersRunning)
            {
                // Asked again (e.g. every frame): no restart, no new line; Play without a fade completes it.
                if (fadeLength <= 0f) { s.weight = 1f; s.fadeRate = 0f; }
                return true;
            }
            bool wasEnabled = s.enabled;
            s.enabled = true;
            if (fadeLength > 0f)
            {
                if (!wasEnabled) s.weight = 0f;
                s.fadeTarget = 1f;
                s.fadeRate = 1f / fadeLength;
            }
            else
            {
                s.weight = 1f;
                s.fadeTarget = 1f;
                s.fadeRate = 0f;
            }
            playedHere = true;
            // Unity writes no log line when a state starts. Here the line is printed only when a
            // state starts or restarts, not when Play repeats on one already running at full
            // weight.
            Engine.Log("anim " + gameObject.name + ": " + s.name);
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States) s.Halt();
        }

        public void Stop(string name)
        {
            AnimationState s = Find(name);
            if (s != null) s.Halt();
        }

        // A copy of the object does not inherit what the original was playing; then the default clip
        // plays if asked to and nothing has been started yet.
        protected internal override void EngineAwake()
        {
            foreach (AnimationState s in States) { s.owner = this; if (!playedHere) s.Halt(); }
            if (autoPlay && defaultClip != null && !isPlaying) Play();
        }

        protected internal override void EngineUpdate()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in States.ToArray()) { s.owner = this; s.Advance(dt); }
        }
    }
}
