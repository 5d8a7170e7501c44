// Stand-in for NGUI's UICamera: keeps the static selection, hover and control scheme and the
// delegates the game hooks (onSelect/onHover hear each change of selection/hover). Plain: it reads
// no input itself; the host clicks an object by SendMessage("OnClick").
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Touch, Controller }

	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void OnCustomInput();

	public static BoolDelegate onSelect;
	public static BoolDelegate onHover;
	public static OnCustomInput onCustomInput;
	public static ControlScheme currentScheme = ControlScheme.Touch;

	public bool allowMultiTouch;

	static GameObject _selected;
	static GameObject _hovered;

	public static GameObject selectedObject
	{
		get { return _selected; }
		set { Change(ref _selected, value, onSelect); }
	}

	public static GameObject hoveredObject
	{
		get { return _hovered; }
		set { Change(ref _hovered, value, onHover); }
	}

	static void Change(ref GameObject current, GameObject value, BoolDelegate notify)
	{
		if (current == value)
		{
			return;
		}
		GameObject old = current;
		current = value;
		if (notify != null)
		{
			if (old != null) notify(old, false);
			if (value != null) notify(value, true);
		}
	}
}
