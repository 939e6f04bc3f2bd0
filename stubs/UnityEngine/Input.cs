// Part of the engine stand-in: input set by the host, key-value storage and device info.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space,
        LeftArrow,
        RightArrow,
        X,
        Z
    }

    /// <summary>
    /// Only a position, unlike Unity's Touch, which also has a finger id and phase.
    /// </summary>
    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _released = new HashSet<KeyCode>();

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Vector3 acceleration { get; set; }

        public static bool GetKey(KeyCode key) => _held.Contains(key);

        /// <summary>True for the one frame after the key is released.</summary>
        public static bool GetKeyUp(KeyCode key) => _released.Contains(key);

        public static float GetAxisRaw(string axisName)
        {
            if (axisName != "Horizontal")
            {
                throw new ArgumentException($"Input axis {axisName} is not set up");
            }
            return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (!down && _held.Remove(key))
            {
                _released.Add(key);
            }
            else if (down)
            {
                _held.Add(key);
            }
        }

        /// <summary>Fingers on the screen, in screen pixels; none lifts them all.</summary>
        public static void SetTouches(params Vector2[] positions) => touches = positions.Select(p => new Touch { position = p }).ToArray();

        internal static void EndFrame() => _released.Clear();

        internal static void Reset()
        {
            _held.Clear();
            _released.Clear();
            touches = new Touch[0];
            acceleration = Vector3.zero;
        }
    }

    /// <summary>
    /// Values stay in memory and vanish when the process ends, unlike Unity, which saves them to
    /// disk.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static float GetFloat(string key, float defaultValue = 0f) => _values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

        public static void SetFloat(string key, float value) => _values[key] = value;

        public static string GetString(string key, string defaultValue = "") => _values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetString(string key, string value) => _values[key] = value;

        public static void DeleteAll() => _values.Clear();
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Hashed from the machine name here, while Unity derives it from device hardware.
        /// </summary>
        public static string deviceUniqueIdentifier { get; } =
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }
}
