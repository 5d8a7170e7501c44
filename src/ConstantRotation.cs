/*
 * Spins the object about its local X axis, one full turn every Duration seconds.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour
{
	public bool Clockwise = true;
	public float Duration = 3.0f;

	void Start ()
	{
		
	}

	void Update ()
	{
		// Example: Duration 3 gives 120 degrees per second; Clockwise negates the sign.
		float rotationDelta = Time.deltaTime * (360.0f / Duration);
		if ( Clockwise ) rotationDelta = -rotationDelta;
		transform.localRotation *= Quaternion.Euler( rotationDelta * Vector3.right );
	}
}
