// Stand-in for Unity's Camera: Camera.main is the first enabled camera on an active object tagged
// MainCamera; points map between world and screen through the camera's transform, its projection
// (perspective with a 60-degree view, or orthographicSize) and the Screen size. Nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }

        // Half the view's height at distance z in front of the camera.
        float HalfHeight(float z)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(Math.PI / 6) * z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float h = HalfHeight(p.z), w = h * Screen.width / Screen.height;
            return new Vector3((p.x / w + 1f) * 0.5f * Screen.width, (p.y / h + 1f) * 0.5f * Screen.height, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z), w = h * Screen.width / Screen.height;
            Vector3 p = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
            return transform.TransformPoint(p);
        }
    }
}
