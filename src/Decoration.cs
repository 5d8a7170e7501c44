/*
 * Places a decoration at a given x on a ribbon: it picks a random height inside
 * HeightPercentRange, mirrors the object on Z according to Side, and sets depth from the same
 * random fraction.
 */
using UnityEngine;

public class Decoration : MonoBehaviour
{
	public enum SideAllowed
	{
		BOTH = 0,
		BACK = 1,
		FRONT = 2,
	}

	[Tooltip("The range in percentage along the height of the ribbon where this decoration can be placed (0.0=top, 1.0=bottom).")]
	public Vector2 HeightPercentRange = Vector2.one;

	public SideAllowed Side = SideAllowed.BACK;

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void Randomize(float x, float height, float topDepth, float bottomDepth)
	{
		Vector3 pos = transform.localPosition;
		Vector3 scale = Vector3.one;

		// Percent 0 maps to the top (y = height) and 1 to the bottom (y = 0); height 10 with range
		// (0.2, 0.8) gives yStart 8 and yEnd 2.
		float yStart = height - height*HeightPercentRange.x;
		float yEnd = height - height*HeightPercentRange.y;
		float t = Random.value;

		pos.x = x;
		pos.y = yStart + t * (yEnd-yStart);
	
		float scaleZ = 1.0f;
		if ( Side == SideAllowed.BACK ) scaleZ = -1.0f;
		else if ( Side == SideAllowed.BOTH && Random.value > 0.5f ) scaleZ = -1.0f;
		scale.z = scaleZ;
		transform.localScale = scale;

		float depth = topDepth + t*(bottomDepth-topDepth); 
		// The same t drives height and depth, so lower placements sit nearer bottomDepth; a
		// mirrored (back) decoration gets +depth and a front one gets -depth.
		pos.z = -depth * scaleZ;

		transform.localPosition = pos;
	}
}
