// Stand-in for NGUI's UIScrollView: keeps how it may be dragged (movement, customMovement).
// Plain: no drag reaches it, so its content never leaves the start and ResetPosition has nothing to undo.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public Vector2 customMovement;

	public void ResetPosition()
	{
	}
}
