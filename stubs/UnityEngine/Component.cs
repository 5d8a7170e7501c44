// Stand-in for Unity's Component: something attached to a GameObject, with the lookups of its
// GameObject (GetComponent family), its name and the messages it forwards.

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken, _enabledSent, _started;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }

        internal override string GetName() { return _gameObject == null ? base.GetName() : _gameObject.name; }
        internal override void SetName(string value) { if (_gameObject == null) base.SetName(value); else _gameObject.name = value; }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { _gameObject.SendMessage(methodName, value); }
        public void SendMessageUpwards(string methodName, object value = null) { _gameObject.SendMessageUpwards(methodName, value); }

        internal virtual bool IsEnabled() { return true; }

        // Runs Awake/OnEnable or OnDisable as this component's object became active or inactive.
        internal void Refresh()
        {
            if (_destroyed || _gameObject == null) return;
            if (_gameObject.activeInHierarchy)
            {
                if (!_awoken)
                {
                    _awoken = true;
                    Engine.Call(this, "Awake");
                }
                if (IsEnabled() && !_enabledSent && !_destroyed)
                {
                    _enabledSent = true;
                    Engine.Call(this, "OnEnable");
                }
            }
            else
            {
                Engine.StopCoroutines(this);
                Disable();
            }
        }

        internal void Disable()
        {
            if (!_enabledSent) return;
            _enabledSent = false;
            Engine.Call(this, "OnDisable");
        }

        internal void DestroyNow()
        {
            if (_destroyed) return;
            // Destroying a Transform here destroys its whole GameObject. Unity refuses to destroy
            // a Transform and only logs an error.
            if (this is Transform)
            {
                _gameObject.DestroyNow();
                return;
            }
            Disable();
            if (_awoken) Engine.Call(this, "OnDestroy");
            Engine.StopCoroutines(this);
            _gameObject._components.Remove(this);
            _destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (value) Refresh(); else Disable();
            }
        }

        internal override bool IsEnabled() { return _enabled; }
    }
}
