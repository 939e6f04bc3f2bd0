// Part of the engine stand-in: camera, sprites, animators, sound (as log lines) and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public class Camera : Behaviour
    {
        private float? _aspect;

        public float orthographicSize { get; set; } = 5f;

        public float aspect
        {
            get => _aspect ?? (float)Screen.width / Screen.height;
            set => _aspect = value;
        }

        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class Sprite : Object
    {
    }

    public class Shader : Object
    {
        /// <summary>
        /// This stub always returns a new shader with the given name, where Unity returns null for
        /// a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; set; } = Shader.Find("Sprites/Default");
    }

    public class SpriteRenderer : Behaviour
    {
        private Material _material;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>World units at scale 1.</summary>
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        public Material material => _material ??= new Material();

        public Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
            }
        }

        internal override Component CloneFor(GameObject target)
        {
            var copy = (SpriteRenderer)base.CloneFor(target);
            copy._material = null;
            return copy;
        }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, (float length, string eventMethod)> _states = new Dictionary<string, (float, string)>();
        private float _elapsed;
        private bool _eventSent;

        public string CurrentState { get; private set; }

        /// <summary>Gives a state a length; once it has played that long the event's method is sent to the object.</summary>
        public void AddState(string state, float length, string eventMethod) => _states[state] = (length, eventMethod);

        public void Play(string stateName)
        {
            if (stateName != CurrentState)
            {
                CurrentState = stateName;
                _elapsed = 0f;
                _eventSent = false;
            }
        }

        internal void Advance(float seconds)
        {
            if (!enabled || CurrentState == null)
            {
                return;
            }
            _elapsed += seconds;
            if (!_eventSent && _states.TryGetValue(CurrentState, out var state) && _elapsed >= state.length)
            {
                _eventSent = true;
                gameObject.SendMessage(state.eventMethod);
            }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        private bool _paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            _paused = false;
            Engine.Write($"♪ {clip?.name}");
        }

        public void Stop() => isPlaying = _paused = false;

        public void Pause()
        {
            _paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = isPlaying || _paused;
            _paused = false;
        }

        /// <summary>
        /// volumeScale is ignored in this stub, where Unity scales the clip's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Engine.Write($"♪ {clip?.name}");
    }

    public static class Resources
    {
        /// <summary>Finds Resources/PATH.png beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            // Only Sprite loads here, and only from a PNG file; any other type gives null, unlike
            // Unity, which loads other asset types too.
            return typeof(T) == typeof(Sprite) && File.Exists(file) ? (T)(Object)new Sprite { name = path } : null;
        }
    }
}
