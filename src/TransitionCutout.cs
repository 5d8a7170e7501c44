using UnityEngine;

/// <summary>
/// The black cutout fade on the 'Quad cutout': the ScreenScrim under the names UIController uses.
/// </summary>
public class TransitionCutout : ScreenScrim
{
    public void AnimateToOpaque(bool showText)
    {
        FadeToLoading(showText);
    }

    public void AnimateToClear()
    {
        FadeFromLoading();
    }
}
