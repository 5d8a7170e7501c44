using UnityEngine;

/// <summary>
/// Marks a spawned object with the pool it goes back to.
/// </summary>
public class DespawnDistance : MonoBehaviour
{
    public ObjectPool Pool;
}
