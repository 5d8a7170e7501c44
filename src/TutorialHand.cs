/*
 * Blinks a tutorial hand sprite between two images every quarter second, and lets callers shift an
 * attached circle sideways.
 */
using UnityEngine;

public class TutorialHand : MonoBehaviour {
	public UISprite oCircle;
	public const float DefaultCircleOffset = -50.0f;
	const float PointerDelay = 0.25f;
	float _nextTime = 0.0f;
	int _index = 0;
	UISprite _sprite;
	
	void Start ()
	{
		_sprite = GetComponent <UISprite> ();
	}
	
	void Update ()
	{
		if (RealTime.time > _nextTime)
		{
			// Flips 0 to 1 and back; 1 shows the pressed hand.
			_index = 1 - _index;
			if (_index == 1)
			{
				_sprite.spriteName = "hand_down_icon";
			}
			else
			{
				_sprite.spriteName = "hand_icon";
			}
			_nextTime = RealTime.time + PointerDelay;
		}
	}

	public void SetCircleOffset (float x)
	{
		var pos = oCircle.transform.localPosition;
		// Only x changes; y and z stay.
		pos.x = x;
		oCircle.transform.localPosition = pos;
	}
}
