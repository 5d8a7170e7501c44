// Stand-in for NGUI's TweenAlpha: sets the alpha of the widget or panel on its object from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		GetComponent<UIRect>().alpha = from + (to - from) * factor;
	}
}
