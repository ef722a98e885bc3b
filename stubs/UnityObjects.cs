// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour, ScriptableObject and the script attributes. Written from the game's calls; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;

        public virtual string name { get; set; }

        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        /// <summary>A destroyed object compares equal to null and converts to false, as in Unity.</summary>
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only a GameObject can be copied in this stub: any other original reaches Clone as null
        /// and fails, while Unity also copies a component with its game object, or any other
        /// Object.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object =>
            Serialization.Clone(original as GameObject, parent) as T;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) {
            if (obj) Engine.destroyQueue.Add(obj);
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool active = true;

        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined
        /// in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject", params Type[] components) {
            this.name = name;
            transform = (Transform) Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.gameObjects.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Objects under a host-added asset take no part in the loop or the contacts.</summary>
        internal bool IsAsset => transform.root.gameObject.isAsset;

        internal Component Attach(Component component) {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        public Component AddComponent(Type type) {
            var component = Attach((Component) Activator.CreateInstance(type));
            if (activeInHierarchy) Engine.Awaken(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive game objects are searched too in this stub; Unity's GetComponentInParent skips
        /// them unless asked to include inactive ones.
        /// </summary>
        public T GetComponentInParent<T>() {
            for (var t = transform; t != null; t = t.parent) {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SetActive(bool value) {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.Activate(this, !was);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    /// <summary>
    /// Position passes through the parents' positions and scales; rotation is kept but moves no child.
    /// </summary>
    public class Transform : Component, IEnumerable {
        private Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => m_parent; set => SetParent(value); }
        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set {
                if (parent == null) {
                    localPosition = value;
                    return;
                }
                Vector3 delta = value - parent.position, scale = parent.lossyScale;
                localPosition = new Vector3(delta.x / scale.x, delta.y / scale.y, scale.z == 0 ? localPosition.z : delta.z / scale.z);
            }
        }

        public Vector3 eulerAngles { get => localRotation.eulerAngles; set => localRotation.eulerAngles = value; }

        /// <summary>
        /// Adds axis times angle to the Euler angles, whereas Unity composes a rotation of angle
        /// degrees about the axis.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) => eulerAngles += axis * angle;

        /// <summary>Keeps the world position unless told otherwise, as in Unity.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            Vector3 world = position;
            SetParentLocal(newParent);
            if (worldPositionStays) position = world;
        }

        internal void SetParentLocal(Transform newParent) {
            m_parent?.children.Remove(this);
            m_parent = newParent;
            newParent?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component {
        [SerializeField] private bool m_enabled = true;
        internal bool awoken, started;

        public bool enabled {
            get => m_enabled;
            set {
                if (m_enabled == value) return;
                m_enabled = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => m_enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object {
        /// <summary>
        /// Makes the instance with new and sends no message, whereas Unity's CreateInstance also
        /// runs Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        /// <summary>
        /// The type is ignored: AddComponent here never adds the required components, which Unity
        /// adds.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute {
        public string fileName, menuName;
    }

    /// <summary>Such static methods run once, before the engine's first frame.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
