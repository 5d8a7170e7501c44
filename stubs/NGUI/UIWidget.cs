// Stand-in for NGUI's UIWidget and its kinds (UISprite, UITexture, UILabel): they
// keep their colour (alpha is the colour's alpha), size, sprite, texture and text; plain: nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public string text;
	public FontStyle fontStyle;
}
