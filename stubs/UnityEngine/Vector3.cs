// Stand-in for Unity's Vector3: a 3D point or direction with the arithmetic, Lerp and SmoothDamp the game uses.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Vector3, this stub defines no == operator, so Unity's approximate equality
    /// (vectors closer than about 1e-5 count as equal) does not apply; the tests compare vectors
    /// with the struct's Equals.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }

        // Componentwise product (for a parent's scale).
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        // t is clamped to 0..1.
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return a + (b - a) * t;
        }

        // Critically damped spring toward target, reaching it in about smoothTime; advances by this frame's Time.deltaTime.
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            float dt = Time.deltaTime;
            smoothTime = Math.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float k = omega * dt;
            float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
            Vector3 change = current - target;
            Vector3 temp = (currentVelocity + change * omega) * dt;
            currentVelocity = (currentVelocity - temp * omega) * decay;
            Vector3 result = target + (change + temp) * decay;
            // never pass the target
            Vector3 toTarget = target - current;
            Vector3 past = result - target;
            if (toTarget.x * past.x + toTarget.y * past.y + toTarget.z * past.z > 0)
            {
                result = target;
                currentVelocity = zero;
            }
            return result;
        }
    }
}
