using UnityEngine;

/// <summary>
/// The parchment fade on the background camera: the ScreenScrim under the names UIController
/// uses. Effect is the material that shows the frontend UI (_FrontTex) through the parchment.
/// </summary>
public class Transition : ScreenScrim
{
    public Material Effect;

    public void FadeToScrim(bool showText)
    {
        FadeToLoading(showText);
    }

    public void FadeFromScrim()
    {
        FadeFromLoading();
    }

    public void SetToOpaque()
    {
        SetToOpaque(true);
    }
}
