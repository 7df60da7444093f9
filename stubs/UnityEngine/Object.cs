// Stand-in for the Unity engine's object model: Object (equal to null once destroyed), GameObject,
// Component, Transform and MonoBehaviour with its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        public HideFlags hideFlags;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => !IsNull(obj);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object obj ? this == obj : other is null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType()})";
        private static bool IsNull(Object obj) => obj is null || obj.destroyed;

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.CopyTree(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Awaken();
            return copy;
        }

        /// <summary>Destroys the object at the end of the frame in which t seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) => Simulation.DestroyLater(obj, t);
    }

    public enum HideFlags { None, HideAndDontSave }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Simulation.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds what [RequireComponent] asks for first, then the component, then runs its Awake.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) is null) AddComponent(required.type);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Simulation.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        internal GameObject CopyTree(Transform parent)
        {
            var copy = new GameObject(parent is null ? name + "(Clone)" : name) { activeSelf = activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component component in components.Where(c => c is not Transform))
            {
                copy.Attach(component.CloneTo(copy));
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.CopyTree(copy.transform);
            }
            return copy;
        }

        internal void Awaken()
        {
            foreach (Component component in components.ToList()) Simulation.Send(component, "Awake");
            foreach (Transform child in transform.children.ToList()) child.gameObject.Awaken();
        }

        internal void Remove(Component component)
        {
            components.Remove(component);
            Simulation.Send(component, "OnDestroy");
            component.destroyed = true;
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyTree();
            foreach (Component component in components.ToList()) Remove(component);
            transform.SetParent(null);
            destroyed = true;
            Simulation.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(string type) => gameObject.components.FirstOrDefault(c => c.GetType().Name == type);

        /// <summary>This object first, then its active children depth first.</summary>
        public T GetComponentInChildren<T>() => FindInChildren<T>(transform);

        public T GetComponentInParent<T>()
        {
            for (Transform node = transform; node is not null; node = node.parent)
            {
                T found = node.gameObject.GetComponent<T>();
                if (found is not null) return found;
            }
            return default;
        }

        private static T FindInChildren<T>(Transform node)
        {
            T found = node.gameObject.GetComponent<T>();
            foreach (Transform child in node.children.Where(c => c.gameObject.activeSelf))
            {
                if (found is not null) break;
                found = FindInChildren<T>(child);
            }
            return found;
        }

        internal Component CloneTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is MonoBehaviour behaviour) behaviour.started = false;
            return copy;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        /// <summary>Keeps the world position and rotation, as Unity does by default.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            Quaternion turn = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self) localRotation *= turn;
            else rotation = turn * rotation;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => routine.done = true;
    }

    /// <summary>Runs until its first yield when started; the frames resume it after Update.</summary>
    public sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private object waitingFor;
        private double resumeAt;
        private int yieldedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            Simulation.coroutines.Add(this);
            Advance();
        }

        internal void Resume()
        {
            if (done || Simulation.frame == yieldedFrame) return;
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return;
            }
            bool ready = waitingFor switch
            {
                Coroutine inner => inner.done,
                WaitForSeconds => Simulation.now >= resumeAt - 1e-6,
                _ => true
            };
            if (ready) Advance();
        }

        private void Advance()
        {
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            waitingFor = routine.Current;
            yieldedFrame = Simulation.frame;
            if (waitingFor is WaitForSeconds wait) resumeAt = Simulation.now + wait.seconds;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
