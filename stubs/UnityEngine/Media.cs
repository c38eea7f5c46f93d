// Stand-in for Unity's sound, sprites, particles and animation (UnityEngine): nothing is drawn or
// heard; sounds and music are printed, and an animation clip is a length and an optional event.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;

        public void Play() => Console.WriteLine("music: " + clip?.name);
        public void Pause() => Console.WriteLine("music paused");
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) => Console.WriteLine("sound: " + clip.name);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public int sortingOrder;
    }

    public class ParticleSystem : Component
    {
        float rateOverTime, rateOverDistance;
        Color startColor;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { set => system.startColor = value.color; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { set => system.rateOverTime = value.constant; }
            public MinMaxCurve rateOverDistance { set => system.rateOverDistance = value.constant; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }

    public class Animator : Behaviour
    {
        class Clip
        {
            public float length;
            public string eventName;
        }

        readonly Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        Clip playing;
        float elapsed;

        // Host set-up: the clip that a trigger plays (null for the default state, played when the
        // object is enabled), and the method called on the object's behaviours when it ends.
        public void AddClip(string trigger, float length, string eventName)
        {
            clips[trigger ?? ""] = new Clip { length = length, eventName = eventName };
        }

        public void SetTrigger(string name)
        {
            if (isActiveAndEnabled && clips.TryGetValue(name, out Clip clip))
                Play(clip);
        }

        // Playback of a recording: nothing is recorded here, so there is nothing to play back.
        public void StartPlayback() { }

        // Enabling plays the default state; disabling stops what was playing.
        internal void Reset(bool enabled)
        {
            Play(enabled && clips.TryGetValue("", out Clip clip) ? clip : null);
        }

        void Play(Clip clip)
        {
            playing = clip;
            elapsed = 0;
        }

        internal void Tick()
        {
            if (playing == null || !isActiveAndEnabled)
                return;
            elapsed += Time.deltaTime;
            if (elapsed < playing.length)
                return;
            string eventName = playing.eventName;
            playing = null;
            if (eventName != null)
                Engine.SendToObject(gameObject, eventName);
        }
    }
}
