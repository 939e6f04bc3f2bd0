// Part of the engine stand-in: simple 2D physics (positions, box triggers, linecasts), no forces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// MovePosition sets the position at once in this stub, where Unity moves the body during
        /// the next physics update.
        /// </summary>
        public void MovePosition(Vector2 target) => position = target;
    }

    public abstract class Collider2D : Behaviour
    {
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Vector2 offset { get; set; }

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var centre = transform.position + Vector3.Scale(offset, scale);
                return new Bounds(centre, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class LayerMask
    {
        private static readonly Dictionary<string, int> _layers = new Dictionary<string, int> { ["Default"] = 0 };

        public static int NameToLayer(string layerName)
        {
            if (!_layers.TryGetValue(layerName, out var layer))
            {
                // An unknown layer name gets a new number here, unlike Unity, which returns -1 for
                // a layer name that is not defined.
                layer = _layers[layerName] = 7 + _layers.Count;
            }
            return layer;
        }
    }

    public static class Physics2D
    {
        private static readonly HashSet<(int, int)> _ignored = new HashSet<(int, int)>();
        private static HashSet<(int, int)> _touching = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore)
            {
                _ignored.Add(key);
            }
            else
            {
                _ignored.Remove(key);
            }
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            var best = new RaycastHit2D();
            foreach (var collider in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                var t = SegmentEntry(start, end, collider.bounds);
                var distance = t * (float)Math.Sqrt((end.x - start.x) * (end.x - start.x) + (end.y - start.y) * (end.y - start.y));
                if (t >= 0 && (!best || distance < best.distance))
                {
                    best = new RaycastHit2D { collider = collider, distance = distance };
                }
            }
            return best;
        }

        /// <summary>Where along the segment (0 to 1) it first touches the box, edges included; -1 for a miss.</summary>
        private static float SegmentEntry(Vector2 start, Vector2 end, Bounds box)
        {
            float enter = 0f, exit = 1f;
            float[] from = { start.x, start.y }, delta = { end.x - start.x, end.y - start.y };
            float[] min = { box.min.x, box.min.y }, max = { box.max.x, box.max.y };
            for (var axis = 0; axis < 2; axis++)
            {
                if (delta[axis] == 0f)
                {
                    if (from[axis] < min[axis] || from[axis] > max[axis])
                    {
                        return -1f;
                    }
                    continue;
                }
                var t1 = (min[axis] - from[axis]) / delta[axis];
                var t2 = (max[axis] - from[axis]) / delta[axis];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit ? enter : -1f;
        }

        private static List<Collider2D> Colliders() =>
            Engine.SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        internal static void Reset()
        {
            _ignored.Clear();
            _touching.Clear();
        }

        /// <summary>After a fixed step: OnTriggerEnter2D for each pair of boxes that overlap now and did not before.</summary>
        internal static void Step()
        {
            var colliders = Colliders();
            var touching = new HashSet<(int, int)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (var i = 0; i < colliders.Count; i++)
            {
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Bounds boxA = a.bounds, boxB = b.bounds;
                    var overlap = boxA.min.x < boxB.max.x && boxB.min.x < boxA.max.x && boxA.min.y < boxB.max.y && boxB.min.y < boxA.max.y;
                    var layers = (Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer));
                    // Any two enabled, overlapping boxes count here, with no trigger flag or
                    // Rigidbody2D needed and no OnTriggerExit2D ever sent, unlike Unity, where
                    // trigger messages need a collider set as a trigger and a Rigidbody2D on one
                    // side.
                    if (!overlap || _ignored.Contains(layers))
                    {
                        continue;
                    }
                    var key = (Math.Min(a.GetInstanceID(), b.GetInstanceID()), Math.Max(a.GetInstanceID(), b.GetInstanceID()));
                    touching.Add(key);
                    if (!_touching.Contains(key))
                    {
                        entered.Add((a, b));
                    }
                }
            }
            _touching = touching;
            foreach (var (a, b) in entered)
            {
                Send(a.gameObject, b);
                Send(b.gameObject, a);
            }
        }

        private static void Send(GameObject target, Collider2D other)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Call(behaviour, "OnTriggerEnter2D", other);
            }
        }
    }
}
