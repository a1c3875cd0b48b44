// Stand-in for the engine's drawing, text, sound, particle and animation components. Nothing is
// drawn or heard: each records its state, and animation states advance with time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            if (source is null) return;
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            floats = new Dictionary<string, float>(source.floats);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Vector2 mainTextureOffset
        {
            get { return offsets.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.zero; }
            set { offsets["_MainTex"] = value; }
        }

        public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0f;
        public void SetFloat(string property, float value) => floats[property] = value;
        public void SetTextureOffset(string property, Vector2 offset) => offsets[property] = offset;
        public void SetTextureScale(string property, Vector2 scale) => scales[property] = scale;
    }

    public class Renderer : Component
    {
        [NonSerialized] bool ownMaterial;

        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>This renderer's own copy of sharedMaterial, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) sharedMaterial = new Material(sharedMaterial);
                ownMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public int fontSize;
    }

    public class Light : Behaviour { }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop is called, unlike the engine, where it turns false once
        /// a non-looping clip has played to its end.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        /// <summary>A "One shot audio" object playing the clip, destroyed after the clip's length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    [Serializable]
    public class AnimationState
    {
        internal bool playing;
        public string name;
        public float time;
        public float speed = 1f;
        public float length;
    }

    /// <summary>A playing state advances by deltaTime times speed and stops, rewound, past either end.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip;

        public AnimationState this[string name] => states.Find(s => s.name == name);
        public bool isPlaying => states.Exists(s => s.playing);

        public void AddClip(AnimationClip clip, string name) =>
            states.Add(new AnimationState { name = name, length = clip.length });

        public bool Play()
        {
            if (clip is null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name);
        }

        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null) return false;
            foreach (AnimationState other in states)
                if (other != state) Halt(other);
            state.playing = true;
            return true;
        }

        public void Stop() => states.ForEach(Halt);
        public void Rewind() => states.ForEach(s => s.time = 0f);

        static void Halt(AnimationState state)
        {
            state.playing = false;
            state.time = 0f;
        }

        internal void Advance(float deltaTime)
        {
            foreach (AnimationState s in states)
            {
                if (!s.playing) continue;
                s.time += deltaTime * s.speed;
                if (s.time > s.length || s.time < 0f) Halt(s);
            }
        }

        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        string state = string.Empty;
        float stateTime;

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetInteger(string name, int value) => ints[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        /// <summary>
        /// The layer is ignored and normalizedTime is kept exactly as given, so the state's time
        /// never advances, unlike the engine, where it grows while the state plays.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            stateTime = normalizedTime;
        }

        /// <summary>
        /// Switches to the new state at once, ignoring transitionDuration and layer, unlike the
        /// engine, which blends into the new state over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) =>
            Play(stateName, layer, normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { stateName = state, normalizedTime = stateTime };
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime;
        public bool IsName(string name) => name == stateName;
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public float emissionRate;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public struct Particle
    {
        public Vector3 position;
        public Color color;
        public float energy;
    }

    public class ParticleEmitter : Component
    {
        Particle[] live = new Particle[0];

        public bool emit = true;

        public int particleCount => live.Length;

        /// <summary>A copy of the live particles; setting it replaces them.</summary>
        public Particle[] particles
        {
            get { return (Particle[])live.Clone(); }
            set { live = (Particle[])value.Clone(); }
        }

        /// <summary>
        /// Appends count particles with every field zero, and they never age or disappear; the
        /// engine's legacy emitter gives new particles position, energy and color from its settings
        /// and removes them as their energy runs out. The emit flag starts nothing here.
        /// </summary>
        public void Emit(int count)
        {
            Particle[] more = new Particle[live.Length + count];
            live.CopyTo(more, 0);
            live = more;
        }

        public void ClearParticles() => live = new Particle[0];
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The scripts only name this namespace; the input event system itself is not used.</summary>
    public class EventSystem : MonoBehaviour { }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>A renderer effect: enabled is the effect being on.</summary>
    public class VignetteAndChromaticAberration : UnityEngine.MonoBehaviour { }
}
