/*
 * Boots the example's scene and runs UIController's fade to and from black on the cutout's
 * ScreenScrim. It checks which of the cutout's two TweenAlpha components is enabled, the opacity
 * at quarter-second steps, and that each end callback runs once.
 */
using UnityEngine;
using Xunit;

public class ScrimTests
{
	// The black cutout of the example's scene, as UIController fades it (TransitionCutout is the ScreenScrim).
	[Fact]
	public void ScrimFadesRestartTheirGroupAndEndInUIController()
	{
		TestEnv.Fresh();
		MainScene.Build();
		for (int i = 0; i < 150; i++) Engine.Tick();
		UIController ui = UIController.GetInstance();
		GameObject cutout = GameObject.Find("Quad cutout");
		ScreenScrim scrim = cutout.GetComponent<ScreenScrim>();
		TweenAlpha[] tweens = cutout.GetComponents<TweenAlpha>();
		int ended = 0;

		ui.FadeToBlack(() => ended++, true);
		Assert.True(tweens[0].enabled);
		Assert.False(tweens[1].enabled);
		Assert.True(scrim.oText.enabled);
		Assert.True(scrim.IsFading());
		// The opacity holds at 0 for the first 0.25 s, then climbs to 0.5 and 1 over the next half
		// second. The callback has run by the time full black is reached.
		Engine.Tick(0.25f);
		Assert.Equal(0f, scrim.GetOpacity());
		Engine.Tick(0.25f);
		Assert.Equal(0.5f, scrim.GetOpacity(), 3);
		Engine.Tick(0.25f);
		Assert.Equal(1f, scrim.GetOpacity());
		Assert.Equal(1, ended);
		Assert.False(scrim.IsFading());

		ui.FadeFromBlack(() => ended++);
		Assert.False(tweens[0].enabled);
		Assert.True(tweens[1].enabled);
		for (int i = 0; i < 3; i++) Engine.Tick(0.25f);
		Assert.Equal(0f, scrim.GetOpacity());
		Assert.Equal(2, ended);

		// Passing false leaves the scrim's text hidden.
		ui.FadeToBlack(null, false);
		Assert.False(scrim.oText.enabled);
	}
}
