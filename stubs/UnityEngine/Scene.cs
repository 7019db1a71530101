// Stand-in for the Unity engine, not the engine: the one scene with its objects and components,
// and the frame step that the start calls. No renderer, physics or animation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies the original's GameObject with its children and components; the copy's root sits at
        /// position with no parent, and the copy's counterpart of original is returned.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var source = original as GameObject ?? ((Component) original).gameObject;
            var copy = source.Copy();
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            if (original is GameObject)
                return copy;
            return copy.components[source.components.IndexOf((Component) original)];
        }

        /// <summary>
        /// The object leaves the scene at the end of the frame step.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyed.Add((GameObject) obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.components.Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T) Add(new T());
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        private Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
            return component;
        }

        internal GameObject Copy()
        {
            var copy = new GameObject(name) {activeSelf = activeSelf};
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (var component in components.Skip(1))
                copy.Add(component.Clone());
            foreach (Transform child in transform)
                child.gameObject.Copy().transform.SetParent(copy.transform);
            return copy;
        }

        internal void Remove()
        {
            foreach (Transform child in transform)
                child.gameObject.Remove();
            Engine.components.RemoveAll(components.Contains);
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Clone()
        {
            return (Component) MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Position only, as the scene needs it: a child's position is its parent's plus its offset;
    /// rotations are kept but turn no children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>
        /// Setting the parent keeps the world position.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                var world = position;
                SetParent(value);
                position = world;
            }
        }

        internal void SetParent(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public Transform Find(string name)
        {
            return children.FirstOrDefault(child => child.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// What the engine's player loop does for the start: steps frames and empties the scene.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        /// <summary>
        /// One frame: Start once for behaviours new to it, then FixedUpdate, then Update, each on
        /// active objects in the order the components were added; destroyed objects leave at the end.
        /// </summary>
        public static void Step()
        {
            var behaviours = components.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy).ToList();
            foreach (var behaviour in behaviours)
            {
                if (started.Add(behaviour))
                    Call(behaviour, "Start");
            }
            foreach (var method in new[] {"FixedUpdate", "Update"})
            {
                foreach (var behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy))
                    Call(behaviour, method);
            }
            Time.time += Time.deltaTime;
            foreach (var gameObject in destroyed)
                gameObject.Remove();
            destroyed.Clear();
        }

        /// <summary>
        /// Empties the scene and the controller axes.
        /// </summary>
        public static void Reset()
        {
            components.Clear();
            destroyed.Clear();
            started.Clear();
            Input.axes.Clear();
            Time.time = 0f;
        }

        private static void Call(MonoBehaviour behaviour, string name)
        {
            var method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}
