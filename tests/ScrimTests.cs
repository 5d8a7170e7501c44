using System.Reflection;
using UnityEngine;
using Xunit;

public class ScrimTests
{
	[Fact]
	public void ScrimFadesRestartTheirGroupAndEndInUIController()
	{
		TestEnv.Fresh();
		GameObject ui = new GameObject("UIController");
		UIController controller = ui.AddComponent<UIController>();
		ui.SetActive(false);
		int ended = 0;
		FieldInfo callback = typeof(UIController).GetField("fadeCallback", BindingFlags.NonPublic | BindingFlags.Instance);
		callback.SetValue(controller, (UIController.FadeCallback)(() => ended++));

		GameObject go = new GameObject("Quad cutout");
		ScreenScrim scrim = go.AddComponent<ScreenScrim>();
		scrim.oText = new GameObject("Text").AddComponent<UILabel>();
		TweenAlpha toBlack = Tween(go, 0, 0f, 1f);
		TweenAlpha fromBlack = Tween(go, 1, 1f, 0f);

		scrim.FadeToLoading(true);
		Assert.True(toBlack.enabled);
		Assert.False(fromBlack.enabled);
		Assert.True(scrim.oText.enabled);
		Assert.True(scrim.IsFading());
		Assert.Equal(0f, scrim.GetOpacity());
		Engine.Tick(0.25f);
		Engine.Tick(0.25f);
		Assert.Equal(0.5f, scrim.GetOpacity(), 3);
		Engine.Tick(0.25f);
		Assert.Equal(1f, scrim.GetOpacity());
		Assert.Equal(1, ended);
		Assert.False(scrim.IsFading());

		callback.SetValue(controller, (UIController.FadeCallback)(() => ended++));
		scrim.FadeFromloading();
		Assert.False(toBlack.enabled);
		Assert.True(fromBlack.enabled);
		Assert.Equal(1f, scrim.GetOpacity());
		for (int i = 0; i < 3; i++) Engine.Tick(0.25f);
		Assert.Equal(0f, scrim.GetOpacity());
		Assert.Equal(2, ended);

		scrim.FadeToLoading(false);
		Assert.False(scrim.oText.enabled);
	}

	static TweenAlpha Tween(GameObject go, int group, float from, float to)
	{
		TweenAlpha tween = go.AddComponent<TweenAlpha>();
		tween.enabled = false;
		tween.tweenGroup = group;
		tween.from = from;
		tween.to = to;
		tween.duration = 0.5f;
		tween.eventReceiver = go;
		tween.callWhenFinished = "EndFade";
		return tween;
	}
}
