// Stand-in for the Unity engine's components and assets that the scripts use (Camera,
// CharacterController, Rigidbody, Collider, Animator, AudioSource, AudioClip, Sprite,
// SpriteRenderer) and for the UI packages UnityEngine.UI (Image) and TextMeshPro
// (TMPro.TextMeshProUGUI). Nothing is drawn and no sound is made: each keeps what it was given.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    /// <summary>A sphere of this radius around the object's position.</summary>
    public class Collider : Behaviour
    {
        public float radius = 0.5f;
    }

    /// <summary>Moves the object; the ground lies at y = 0.</summary>
    public class CharacterController : Behaviour
    {
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            var p = transform.position + motion;
            isGrounded = p.y <= 0f;
            if (isGrounded) p.y = 0f;
            transform.position = p;
        }
    }

    /// <summary>
    /// Keeps its parameters. The host gives in clips, keyed by trigger name or by "parameter=value"
    /// for a state, the events that the clip sends (method and time); a trigger's clip plays once,
    /// a state's clip again and again while the parameter keeps that value.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public Dictionary<string, (string method, float time)[]> clips = new Dictionary<string, (string, float)[]>();
        readonly Dictionary<string, int> changes = new Dictionary<string, int>();

        public void SetTrigger(string name) => Play(name, null);
        public void SetFloat(string name, float value) => Set(name, value);
        public void SetInteger(string name, int value) => Set(name, value);
        public void SetBool(string name, bool value) => Set(name, value);

        void Set(string name, object value)
        {
            if (parameters.TryGetValue(name, out var old) && old.Equals(value)) return;
            parameters[name] = value;
            // A state's clip goes on until the parameter next changes.
            int change = changes[name] = changes.GetValueOrDefault(name) + 1;
            Play(name + "=" + Convert.ToString(value, CultureInfo.InvariantCulture), () => changes[name] == change);
        }

        void Play(string clip, Func<bool> loops)
        {
            if (!clips.TryGetValue(clip, out var events)) return;
            float length = 0f;
            foreach (var (method, time) in events)
            {
                Engine.After(time, this, () => gameObject.SendMessage(method));
                length = Math.Max(length, time);
            }
            if (loops != null && length > 0f) Engine.After(length, this, () => { if (loops()) Play(clip, loops); });
        }
    }

    /// <summary>Records what it was asked to play, and at what volume.</summary>
    public class AudioSource : Behaviour
    {
        public static readonly List<(AudioClip clip, float volume)> playedAtPoint = new List<(AudioClip, float)>();
        public readonly List<(AudioClip clip, float volume)> played = new List<(AudioClip, float)>();
        public float volume = 1f;

        public void PlayOneShot(AudioClip clip) => played.Add((clip, volume));
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => playedAtPoint.Add((clip, volume));
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
