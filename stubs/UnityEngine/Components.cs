// Stand-in for the Unity engine's rendering, animation and audio components and assets
// (Camera, Sprite, Texture2D, Material, SpriteRenderer, TrailRenderer, MeshFilter, Animator,
// AudioSource, AudioClip, CanvasGroup). Nothing is drawn or played: they keep the values the
// game sets on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns any Camera that is found, tagged or not, unlike the engine, which returns the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        public void Render() { }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(position), Vector3.forward); }
        /// <summary>
        /// Treats the camera as orthographic and unrotated, looking down +z; the engine also
        /// handles perspective cameras and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / Screen.height;
            return transform.position + new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 d = position - transform.position;
            return new Vector3(d.x / unit + Screen.width / 2f, d.y / unit + Screen.height / 2f, d.z);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is ignored and no pivot is kept, while the engine's Sprite stores a
        /// pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 1f;
        public bool emitting = true;
        public void Clear() { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals;
        public Vector2[] uv;
        public Color[] colors;
        public int[] triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
        /// <summary>
        /// mesh and sharedMesh are one and the same object here, while the engine's mesh getter
        /// gives the filter its own copy of the shared mesh on first access.
        /// </summary>
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    // Keeps its settings and whether it plays; no particles are simulated.
    public class ParticleSystem : Component
    {
        public class MainModule
        {
            public float duration = 5f;
            public float startSpeed, startLifetime = 5f;
        }
        public MainModule main { get; } = new MainModule();
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class RuntimeAnimatorController : Object { }

    // Keeps the parameters; no clips are played. A trigger whose clip ends in an animation event
    // (clipEndEvents: trigger -> method) sends that event to its object at the next frame.
    public class Animator : Behaviour
    {
        public Dictionary<string, string> clipEndEvents = new Dictionary<string, string>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            if (!clipEndEvents.TryGetValue(name, out string evt)) return;
            Runtime.NextFrame(() => { if (this && gameObject.activeInHierarchy) foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) Runtime.Call(mb, evt); });
        }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        /// <summary>
        /// Does nothing here: no state is entered and no clip runs, unlike the engine, which
        /// switches to the named state.
        /// </summary>
        public void Play(string stateName) { }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // Playback is only a flag: no sound device.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop, mute;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
