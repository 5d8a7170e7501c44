// Stand-ins for Unity's Collider and BoxCollider: no physics, only the enabled flag.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
    }
}
