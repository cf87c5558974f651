// Stand-in for the Unity engine's object model (Object, Component, Behaviour, GameObject, Transform): plain, only what the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = string.Empty;
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        // Unity destroys at the end of the current frame.
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.destroyLater(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
            {
                obj.destroyNow();
            }
        }

        /// <summary>
        /// Does nothing in this stub, where Unity marks the object to survive the loading of a new
        /// scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
        }

        internal virtual void destroyNow()
        {
            m_destroyed = true;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_destroyed;
            bool bNull = (object)b == null || b.m_destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && m_destroyed);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return m_gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            m_gameObject.SendMessage(methodName, value);
        }

        internal override void destroyNow()
        {
            if (m_destroyed)
            {
                return;
            }
            Behaviour behaviour = this as Behaviour;
            if (behaviour != null && behaviour.isActiveAndEnabled)
            {
                Engine.send(this, "OnDisable");
            }
            if (behaviour == null || behaviour.m_awoken)
            {
                Engine.send(this, "OnDestroy");
            }
            base.destroyNow();
            m_gameObject.m_components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_started;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (gameObject.activeInHierarchy)
                {
                    Engine.send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && m_awoken && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return Engine.startCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Engine.findMethod(GetType(), methodName, 0);
            return StartCoroutine((System.Collections.IEnumerator)method.Invoke(this, null));
        }

        public void StopAllCoroutines()
        {
            Engine.stopCoroutines(this);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        private readonly Transform m_transform;
        private bool m_active = true;
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        public bool activeInHierarchy
        {
            get { return m_active && !m_destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            m_active = value;
            if (wasActive != activeInHierarchy)
            {
                activeChanged(value);
            }
        }

        // Awake on first activation, then OnEnable/OnDisable, down the hierarchy.
        private void activeChanged(bool active)
        {
            foreach (Behaviour behaviour in m_components.OfType<Behaviour>().ToList())
            {
                if (active)
                {
                    Engine.awake(behaviour);
                }
                else if (behaviour.enabled && behaviour.m_awoken)
                {
                    Engine.send(behaviour, "OnDisable");
                }
            }
            foreach (Transform child in m_transform.m_children.ToList())
            {
                if (child.gameObject.m_active)
                {
                    child.gameObject.activeChanged(active);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // Only m_Type0 of each RequireComponent is honoured here. Unity's attribute can name
            // up to three types and adds all of them.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            if (activeInHierarchy && component is Behaviour)
            {
                Engine.awake((Behaviour)component);
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        }

        // Calls the named method on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            // A method found on no component is silently skipped here, where Unity's default
            // SendMessage logs an error when nothing receives it.
            foreach (Component component in m_components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = Engine.findMethod(component.GetType(), methodName, 1) ?? Engine.findMethod(component.GetType(), methodName, 0);
                if (method != null)
                {
                    Engine.invoke(component, method, method.GetParameters().Length == 1 ? new object[] { value } : null);
                }
            }
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => !o.m_destroyed && o.name == name && o.activeInHierarchy);
        }

        internal override void destroyNow()
        {
            if (m_destroyed)
            {
                return;
            }
            foreach (Transform child in m_transform.m_children.ToList())
            {
                child.gameObject.destroyNow();
            }
            foreach (Component component in m_components.ToList())
            {
                if (component != m_transform)
                {
                    component.destroyNow();
                }
            }
            m_transform.parent = null;
            base.destroyNow();
            m_transform.m_destroyed = true;
            Engine.objects.Remove(this);
        }
    }

    // Positions are plain offsets from the parent: the stand-in has no rotation or scale in its hierarchy maths.
    public class Transform : Component
    {
        private Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent != null)
                {
                    m_parent.m_children.Remove(this);
                }
                // Only the child lists change here. localPosition is kept, so the world position
                // follows the new parent, and no OnEnable or OnDisable is sent when the move
                // changes activeInHierarchy. Unity keeps the world position instead and sends
                // those messages.
                m_parent = value;
                if (value != null)
                {
                    value.m_children.Add(this);
                }
            }
        }

        public void SetParent(Transform newParent)
        {
            parent = newParent;
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        // "a/b/c" walks down by child names.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.m_children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }
    }
}
