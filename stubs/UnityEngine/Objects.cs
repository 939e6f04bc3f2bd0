// Part of the engine stand-in: objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _id = ++_nextId;

        public string name { get; set; }

        public int GetInstanceID() => _id;

        internal void NewId() => _id = ++_nextId;

        /// <summary>
        /// Only whole GameObjects can be destroyed here, unlike Unity's Destroy, which also takes
        /// components and other objects.
        /// </summary>
        public static void Destroy(GameObject obj) => Engine.Destroy(obj);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Instantiate(original, null, position);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.Instantiate(original, parent, position);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab, destroyed;

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            Attach(componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.Created(this);
            foreach (var type in componentTypes.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        internal GameObject(GameObject original)
        {
            name = original.name;
            tag = original.tag;
            layer = original.layer;
            activeSelf = original.activeSelf;
        }

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform { get; private set; }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            if (component is Transform t)
            {
                transform = t;
            }
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transform)
            {
                var found = child.gameObject.activeInHierarchy ? child.gameObject.GetComponentInChildren<T>() : default;
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public void SetActive(bool value)
        {
            var wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Engine.ActiveChanged(this, activeInHierarchy);
            }
        }

        public void SendMessage(string methodName)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Call(behaviour, methodName);
            }
        }

        /// <summary>The object and all its descendants, parents first.</summary>
        internal IEnumerable<GameObject> Hierarchy() =>
            new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.Hierarchy()));

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives an empty array here, and null from
        /// FindGameObjectWithTag, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.SceneObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        /// <summary>A copy of this component for a clone of its object; engine components copy all their state.</summary>
        internal virtual Component CloneFor(GameObject target)
        {
            var copy = (Component)MemberwiseClone();
            copy.NewId();
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);

        public void CancelInvoke() => Engine.CancelInvoke(this);

        /// <summary>Scripts get a new instance (their constructor runs) and their inspector fields: public ones.</summary>
        internal override Component CloneFor(GameObject target)
        {
            var copy = (MonoBehaviour)Activator.CreateInstance(GetType());
            copy.enabled = enabled;
            foreach (var field in InspectorFields(GetType()))
            {
                field.SetValue(copy, field.GetValue(this));
            }
            return copy;
        }

        /// <summary>
        /// Only public instance fields are copied here, while Unity also copies private fields
        /// marked [SerializeField] and leaves out public ones marked [NonSerialized].
        /// </summary>
        internal static IEnumerable<FieldInfo> InspectorFields(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            // Rotation plays no part here: world position is the parent's position plus the local
            // position scaled by the parent's lossy scale, while Unity also turns the offset by
            // the parent's rotation.
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent == null)
                {
                    localPosition = value;
                    return;
                }
                var scale = _parent.lossyScale;
                var offset = value - _parent.position;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal override Component CloneFor(GameObject target)
        {
            var copy = (Transform)Activator.CreateInstance(GetType());
            copy.localPosition = localPosition;
            copy.localScale = localScale;
            copy.rotation = rotation;
            if (this is RectTransform rect)
            {
                ((RectTransform)copy).sizeDelta = rect.sizeDelta;
            }
            return copy;
        }
    }

    /// <summary>UI space is screen pixels: the anchored position is the local position, the rect is centred on it.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// Unity also uses the pivot and the anchors to build the rect, so its size equals
        /// sizeDelta only when the anchors meet, while here it always does.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            var centre = rect.position;
            var scale = rect.lossyScale;
            var halfWidth = Math.Abs(rect.sizeDelta.x * scale.x) / 2;
            var halfHeight = Math.Abs(rect.sizeDelta.y * scale.y) / 2;
            return Math.Abs(screenPoint.x - centre.x) <= halfWidth && Math.Abs(screenPoint.y - centre.y) <= halfHeight;
        }
    }
}
