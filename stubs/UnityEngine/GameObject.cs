// Stand-in for Unity's GameObject: a named, tagged object with a Transform and components, active
// or not; adding components and (de)activating run Awake/OnEnable/OnDisable as Unity does.
// Prefab assets (from Resources or bundles) are never active and get no lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal JObject _source;   // the prefab file an asset root was built from
        internal bool _asset;
        internal bool _active = true;

        /// <summary>
        /// Any string is accepted here, while Unity's tag setter throws for a tag not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            _asset = asset;
            transform = new Transform();
            transform._gameObject = this;
            _components.Add(transform);
            if (!asset) Engine._objects.Add(this);
        }

        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy { get { return !_asset && ActiveChain(); } }

        internal bool ActiveChain()
        {
            Transform p = transform.parent;
            return _active && (p == null || p.gameObject.ActiveChain());
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            Refresh();
        }

        // Sends Awake/OnEnable/OnDisable down the hierarchy after a change of activity.
        internal void Refresh()
        {
            foreach (Component c in _components.ToArray()) c.Refresh();
            foreach (Transform t in transform._children.ToArray()) t.gameObject.Refresh();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r._type) == null) AddComponent(r._type);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            Serializer.FillDefaults(c, 0);
            _components.Add(c);
            c.Refresh();
            return c;
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!ActiveChain()) return;
            found.AddRange(GetComponents<T>());
            foreach (Transform t in transform._children) t.gameObject.Collect(found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && t.gameObject.ActiveChain()) return c;
            }
            return default(T);
        }

        // Calls the method of that name on each component: a one-parameter method gets value,
        // a parameterless one is called without it. Inactive objects get no messages.
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            // A method name that no component has is skipped silently. Unity's SendMessage, with
            // its default RequireReceiver option, logs an error instead.
            foreach (Component c in _components.ToArray()) Engine.Call(c, methodName, value);
        }

        public void SendMessageUpwards(string methodName, object value = null)
        {
            for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value);
        }

        public static GameObject Find(string name)
        {
            // Only an exact name matches. A name containing '/' is not followed as a hierarchy
            // path, as Unity's Find does.
            return Engine._objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that no active object carries gives null here, even if that tag was never
            // defined. Unity throws for an undefined tag.
            return Engine._objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal void DestroyNow()
        {
            if (_destroyed) return;
            foreach (Transform t in transform._children.ToArray()) t.gameObject.DestroyNow();
            foreach (Component c in _components.ToArray())
            {
                if (!(c is Transform)) c.DestroyNow();
            }
            if (transform._parent != null) transform._parent._children.Remove(transform);
            transform._destroyed = true;
            _destroyed = true;
            Engine._objects.Remove(this);
        }
    }
}
