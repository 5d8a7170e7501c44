// Stand-in for NGUI's UIRect: the base of widgets and panels. It keeps an alpha and the anchor a
// caller sets; plain: nothing is laid out or drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	// The object this rect was anchored to by SetAnchor, and its offsets: left, bottom, right, top.
	GameObject _anchorTarget;
	int[] _anchorOffsets;

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		_anchorTarget = go;
		_anchorOffsets = new int[] { left, bottom, right, top };
	}

	// Anchors are worked out again at the next layout; nothing is laid out here, so what is kept stays.
	public void ResetAnchors()
	{
	}
}
