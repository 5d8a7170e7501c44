/*
 * Controls a full-screen UITexture scrim used for fades, with an optional text label. It either
 * sets the alpha directly to clear or opaque, or plays the TweenAlpha components of one tween
 * group to fade to or from black. _isFading is set when a fade starts and cleared by SetToClear,
 * SetToOpaque or EndFade; EndFade also tells UIController the fade is over.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class ScreenScrim : MonoBehaviour
{
	public float DurationInSeconds = 1f;

	public UILabel oText = null;
	
    private bool _isFading = false;

    /// <summary>
    /// Tween groups on this GameObject's TweenAlpha components: group 0 fades to black, group 1
    /// fades back from black.
    /// </summary>
    private const int TweenGroupFadeToBlack = 0;

    private const int TweenGroupFadeFromBlack = 1;

    private UITexture _texture = null;

    void Awake()
    {
        _texture = GetComponent<UITexture>();
        if ( _texture == null )
        {
            Debug.LogError( "UITexture not found for scrim" );
        }
    }

	public void SetToClear()
	{
	    DebugLog ("ScreenScrim:SetToClear");
        _texture.alpha = 0.0f;
        _isFading = false;
    }

    public void SetToOpaque( bool showText )
	{
	    DebugLog ("ScreenScrim:SetToOpaque");
        _texture.alpha = 1.0f;
        _isFading = false;
        oText.enabled = showText;
	}

    private void InitializeFade( int group )
    {
        // Only tweens in the chosen group are enabled and replayed from their start; the rest are
        // disabled, so the other fade's tween stops.
        TweenAlpha[] tweens = GetComponents<TweenAlpha>();
        foreach ( TweenAlpha alphaTween in tweens )
        {
            if (alphaTween.tweenGroup == group )
            {
                alphaTween.enabled = true;
                alphaTween.ResetToBeginning();
                alphaTween.PlayForward();
            }
            else
            {
                alphaTween.enabled = false;               
            }
        }

        _isFading = true;
    }

    public void FadeToLoading(bool showText)
    {
        DebugLog("ScreenScrim:FadeToScrim");
        InitializeFade( TweenGroupFadeToBlack );
        oText.enabled = showText;
    }

    public void FadeFromLoading()
    {
        DebugLog("ScreenScrim:FadeFromScrim");
        InitializeFade( TweenGroupFadeFromBlack );
    }

    public void EndFade()
    {
        DebugLog("ScreenScrim:EndFade");
        UIController.GetInstance().EndFade();
        _isFading = false;
    }

    public bool IsFading()
    {
        return( _isFading );
    }

    public float GetOpacity()
    {
    	return( _texture.alpha );
    }

    private void DebugLog(string message)
    {
    }
}
