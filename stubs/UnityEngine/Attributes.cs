// Stand-ins for Unity's inspector attributes: SerializeField (a non-public field the serializer
// keeps, which prefabs may set), Tooltip (no effect here) and RequireComponent (AddComponent adds the
// required component first).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type _type;
        public RequireComponent(Type requiredComponent) { _type = requiredComponent; }
    }
}
