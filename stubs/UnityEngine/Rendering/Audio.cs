// Stand-in for the engine's AudioClip and AudioSource (UnityEngine): a clip is a name and a length;
// a source prints what it plays ("sound: ...") and counts playback time so isPlaying ends with the clip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float clipLength;

        AudioClip() { }

        /// <summary>
        /// Unity has no public AudioClip constructor, since clips come from assets or
        /// AudioClip.Create; this stub adds one that takes a name and a length in seconds.
        /// </summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            clipLength = length;
        }

        /// <summary>
        /// This property is writable only in this stub; Unity's AudioClip.length is read-only.
        /// </summary>
        public float length { get { return clipLength; } set { clipLength = value; } }
    }

    public class AudioSource : Behaviour
    {
        AudioClip sourceClip;
        float sourceVolume = 1f;
        float sourcePitch = 1f;
        bool sourceLoop;
        bool sourceMute;
        bool sourcePlayOnAwake = true;

        // Playback state is not part of the object's data: a copy starts silent.
        [NonSerialized] bool playing;
        [NonSerialized] bool paused;
        [NonSerialized] float playTime;
        [NonSerialized] List<float> oneShotsLeft;

        public AudioClip clip { get { return sourceClip; } set { sourceClip = value; } }
        public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
        public float pitch { get { return sourcePitch; } set { sourcePitch = value; } }
        public bool loop { get { return sourceLoop; } set { sourceLoop = value; } }
        public bool mute { get { return sourceMute; } set { sourceMute = value; } }

        public float time
        {
            get { return playTime; }
            set { playTime = sourceClip == null ? 0f : Mathf.Clamp(value, 0f, sourceClip.length); }
        }

        List<float> OneShots { get { return oneShotsLeft ?? (oneShotsLeft = new List<float>()); } }

        // True while the clip (or a one-shot) is sounding; false once it has run out, or after Stop/Pause.
        public bool isPlaying { get { return !paused && (playing || OneShots.Count > 0); } }

        static string ClipName(AudioClip c) { return c == null ? "(none)" : c.name; }

        string Note { get { return (sourceMute ? " (muted)" : "") + " [" + name + "]"; } }

        public void Play()
        {
            if (sourceClip == null) return;
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = true;
            paused = false;
            playTime = 0f;
            Engine.Log("sound: " + sourceClip.name + (sourceLoop ? " (loop)" : "") + Note);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            OneShots.Add(clip.length);
            // Here volumeScale only changes the log text; Unity plays the one-shot at the source
            // volume multiplied by volumeScale.
            Engine.Log("sound: " + clip.name + (volumeScale != 1f ? " (volume " + volumeScale + ")" : "") + Note);
        }

        public void Stop()
        {
            bool wasSounding = playing || OneShots.Count > 0;
            playing = false;
            paused = false;
            playTime = 0f;
            OneShots.Clear();
            if (wasSounding) Engine.Log("sound stopped: " + ClipName(sourceClip) + Note);
        }

        public void Pause()
        {
            if (paused || !(playing || OneShots.Count > 0)) return;
            paused = true;
            Engine.Log("sound paused: " + ClipName(sourceClip) + Note);
        }

        protected internal override void EngineAwake()
        {
            if (sourcePlayOnAwake && sourceClip != null) Play();
        }

        // Sound runs in real time (the engine's audio does not follow Time.timeScale).
        protected internal override void EngineUpdate()
        {
            if (paused) return;
            float step = Time.unscaledDeltaTime * Math.Abs(sourcePitch);
            if (playing)
            {
                float length = sourceClip == null ? 0f : sourceClip.length;
                playTime += step;
                if (playTime >= length)
                {
                    if (sourceLoop && length > 0f) playTime %= length;
                    else if (!sourceLoop) { playing = false; playTime = 0f; }
                }
            }
            List<float> shots = OneShots;
            for (int i = shots.Count - 1; i >= 0; i--)
            {
                shots[i] -= Time.unscaledDeltaTime;
                if (shots[i] <= 0f) shots.RemoveAt(i);
            }
        }
    }
}
