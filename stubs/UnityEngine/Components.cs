// Stand-in for the Unity engine's rendering, audio and particle components (Camera, Renderer, Material,
// Texture, Mesh, AudioSource, ParticleSystem, …): Unity cannot be had here. Nothing renders or sounds;
// each holds the state the game sets and reads back (colours, floats, textures, offsets, play state).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Mesh : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { if (source != null) foreach (var kv in source.values) values[kv.Key] = kv.Value; name = source?.name; }
        T Get<T>(string key) { return values.TryGetValue(key, out object v) ? (T)v : default(T); }
        public Color color { get { return values.ContainsKey("_Color") ? Get<Color>("_Color") : Color.white; } set { values["_Color"] = value; } }
        public void SetColor(string prop, Color c) { values[prop] = c; }
        public void SetFloat(string prop, float f) { values[prop] = f; }
        public float GetFloat(string prop) { return Get<float>(prop); }
        public void SetTexture(string prop, Texture t) { values[prop] = t; }
        public void SetTextureOffset(string prop, Vector2 offset) { values[prop + "_ST"] = offset; }
        public Vector2 GetTextureOffset(string prop) { return Get<Vector2>(prop + "_ST"); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        // Unity gives each renderer its own copy of a shared material the first time .material is read.
        bool ownCopy;
        public Material material
        {
            get { if (!ownCopy && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownCopy = true; } return sharedMaterial; }
            set { sharedMaterial = value; ownCopy = true; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh; }
    public class LOD : Component { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float depth;
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool isPlaying;
        public bool playOnAwake;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        void OnEnable() { if (playOnAwake) Play(); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public float emissionRate = 10;
        public float startSpeed = 5;
        public Color startColor = Color.white;
        public void Play() { isPlaying = true; foreach (ParticleSystem p in Nested()) p.isPlaying = true; }
        public void Stop() { isPlaying = false; foreach (ParticleSystem p in Nested()) p.isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void Clear() { }
        // Play and Stop reach the systems below this one, as Unity's do.
        IEnumerable<ParticleSystem> Nested()
        {
            foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
    }
    public class ParticleEmitter : Component { public bool emit; }
    public class ParticleRenderer : Renderer { }
}
