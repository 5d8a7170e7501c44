// Stand-in for Unity's Object: the base of engine objects, with a name, Unity's "fake null" after
// Destroy, Instantiate (prefabs are built again from their file, live objects deep-cloned), Destroy
// (at the end of the frame), DestroyImmediate and FindObject(s)OfType over active scene objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool _destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value; }

        static bool IsNull(Object o) { return (object)o == null || o._destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject go = original as GameObject;
            Component c = original as Component;
            if (c != null) go = c.gameObject;
            if (go == null) return (T)original.MemberwiseClone();
            string name = go.name + "(Clone)";
            GameObject copy = go._source != null ? Prefab.Build(go._source, false, name) : Cloner.Clone(go, name);
            if (c == null) return copy as T;
            return copy.GetComponents<Component>().FirstOrDefault(x => x.GetType() == c.GetType()) as T;
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine._pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null) go.DestroyNow();
            else if (obj is Component) ((Component)obj).DestroyNow();
            else obj._destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine._objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T) found.Add(go as T);
                foreach (Component c in go._components) if (c is T && !c._destroyed) found.Add(c as T);
            }
            return found.ToArray();
        }
    }
}
