// Stand-in for NGUI's UIPanel: a rect with its own alpha; plain: nothing is clipped or drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	float _alpha = 1f;

	public override float alpha
	{
		get { return _alpha; }
		set { _alpha = value; }
	}
}
