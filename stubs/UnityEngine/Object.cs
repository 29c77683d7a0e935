// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, ScriptableObject): only what the game's scripts call. The engine's
// part of calling Awake, OnEnable, Start, Update, OnDisable and OnDestroy is in EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        /// <summary>
        /// A component goes by the name of its GameObject.
        /// </summary>
        public string name
        {
            get { return this is Component component ? component.gameObject.name : objectName; }
            // For a component, the stub stores the value in a field that the getter never reads,
            // so the name does not change, unlike Unity, which renames the GameObject.
            set { objectName = value; }
        }

        /// <summary>
        /// There is no == operator here, so a destroyed object still compares unequal to null and
        /// only this bool conversion sees that it was destroyed, unlike Unity, where == null is
        /// true for destroyed objects.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        /// <summary>
        /// Clones a GameObject with its children and components; references that pointed inside
        /// the original point at their copies in the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(parent, map);
            foreach (Object clone in map.Values)
            {
                if (clone is Component component && !(clone is Transform))
                {
                    Remap(component, map);
                }
            }
            EngineLoop.Refresh(copy);
            return (T)map[original];
        }

        static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object reference && map.TryGetValue(reference, out Object copy))
                    {
                        field.SetValue(component, copy);
                    }
                    else if (value is Object[] array)
                    {
                        Array copied = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            if (array[i] != null && map.TryGetValue(array[i], out Object item))
                            {
                                copied.SetValue(item, i);
                            }
                        }
                        field.SetValue(component, copied);
                    }
                    else if (value is IList list && value.GetType().IsGenericType)
                    {
                        var copied = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list)
                        {
                            copied.Add(item is Object element && map.TryGetValue(element, out Object mapped) ? mapped : item);
                        }
                        field.SetValue(component, copied);
                    }
                    else if (value is UnityEventBase unityEvent)
                    {
                        field.SetValue(component, unityEvent.Copy());
                    }
                }
            }
        }

        internal Object CloneObject()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>
        /// Destruction happens at once in this stub: OnDisable and OnDestroy run, and the object
        /// leaves the scene before the call returns, unlike Unity, which delays destruction until
        /// the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.DestroyTree();
                gameObject.transform.SetParent(null);
            }
            else if (obj is Component component)
            {
                EngineLoop.Destroy(component);
                component.gameObject.components.Remove(component);
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Attach(new Transform());
            EngineLoop.objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                EngineLoop.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            EngineLoop.Refresh(this);
            return component;
        }

        T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Inactive children are searched too in this stub, unlike Unity, whose
        /// GetComponentInChildren() skips components on inactive GameObjects by default.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform)
            {
                foreach (GameObject descendant in child.gameObject.Tree())
                {
                    yield return descendant;
                }
            }
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name + "(Clone)") { active = active, layer = layer };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;
            copy.transform.SetParent(parent);
            foreach (Component component in components.Skip(1))
            {
                var clone = (Component)component.CloneObject();
                clone.ResetEngineState();
                map[component] = copy.Attach(clone);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.CloneTree(copy.transform, map);
            }
            return copy;
        }

        internal void DestroyTree()
        {
            foreach (GameObject gameObject in Tree().ToList())
            {
                foreach (Component component in gameObject.components)
                {
                    EngineLoop.Destroy(component);
                }
                gameObject.destroyed = true;
                EngineLoop.objects.Remove(gameObject);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        internal virtual void ResetEngineState()
        {
        }
    }

    public class Behaviour : Component
    {
        bool enabledSelf = true;
        internal bool awoken;
        internal bool live;
        internal bool started;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf != value)
                {
                    enabledSelf = value;
                    EngineLoop.Refresh(this);
                }
            }
        }

        internal override void ResetEngineState()
        {
            awoken = false;
            live = false;
            started = false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = EngineLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            return StartCoroutine((IEnumerator)method.Invoke(this, value == null ? null : new[] { value }));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.Invoke(this, methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.Invoke(this, methodName, time, repeatRate);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal float resumeAt;
        internal Func<bool> until;
        internal int startedFrame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    /// <summary>
    /// Positions are kept as set; a parent does not move its children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            EngineLoop.Refresh(gameObject);
        }

        public void SetAsLastSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }
}
