using UnityEngine;

/// <summary>
/// How a thing's model sits in the bestiary display: its position under the display base, its turn
/// about the vertical axis in degrees, and the orthographic size of the camera that renders it.
/// </summary>
public class ThingTracker : MonoBehaviour
{
    public Vector3 Offset;
    public float Rotation;
    public float OrthoSize;
}
