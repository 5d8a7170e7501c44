// Part of the engine stand-in (not a Unity type): Instantiate of a live object. Copies the hierarchy
// with each component's serialized fields (all fields for stand-in components), references into the
// copied hierarchy pointing at the copies; the copy is activated once complete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Plain objects nested more than seven levels deep are not copied: they stay the same instance
    /// the original holds. Unity's serializer copies down to ten levels instead.
    /// </summary>
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original, string name)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, map);
            copy.name = name;
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                Component from = pair.Key as Component;
                if (from == null || from is Transform) continue;
                foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(pair.Value, Remap(f.GetValue(from), map, 0));
                if (from is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)from).enabled;
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }

        static GameObject Copy(GameObject from, GameObject parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(from.name);
            go._active = parent != null && from.activeSelf;
            go.tag = from.tag;
            map[from] = go;
            map[from.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = from.transform.localPosition;
            go.transform.localRotation = from.transform.localRotation;
            go.transform.localScale = from.transform.localScale;
            foreach (Component c in from._components.Where(x => !(x is Transform)))
            {
                Component made = go._components.FirstOrDefault(x => x.GetType() == c.GetType() && !map.ContainsValue(x)) ?? go.AddComponent(c.GetType());
                map[c] = made;
            }
            foreach (Transform child in from.transform._children) Copy(child.gameObject, go, map);
            return go;
        }

        // Serialized fields; every field below Component for the stand-ins' own components.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            if (type.Assembly != typeof(Object).Assembly) return Serializer.Fields(type);
            List<FieldInfo> all = new List<FieldInfo>();
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                all.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsInitOnly));
            }
            return all;
        }

        static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            Object o = value as Object;
            if (o != null) return map.ContainsKey(o) ? map[o] : o;
            Array array = value as Array;
            if (array != null)
            {
                Array made = (Array)array.Clone();
                for (int i = 0; i < made.Length; i++) made.SetValue(Remap(made.GetValue(i), map, depth), i);
                return made;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList made = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) made.Add(Remap(item, map, depth));
                return made;
            }
            if (value != null && depth < 7 && Serializer.IsPlainClass(value.GetType()))
            {
                object made = Activator.CreateInstance(value.GetType());
                foreach (FieldInfo f in Serializer.Fields(value.GetType())) f.SetValue(made, Remap(f.GetValue(value), map, depth + 1));
                return made;
            }
            return value;
        }
    }
}
