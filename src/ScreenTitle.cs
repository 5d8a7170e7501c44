/*
 * Runs the title screen: a stepped logo animation built from tweeners, the version label,
 * game-services sign-in and an exit prompt on back. Start sets _step to -1 and calls AdvanceStep,
 * so step 0 hides and resets the pieces, and Update moves to step 1 once RealTime.time passes
 * startAnimation. Update never advances past step 1, so later steps need calls to AdvanceStep from
 * outside it. A Submit press moves forward to the next screen. OnDestroy undoes the currency bar
 * and exit-to-home settings that Start changed.
 */
using UnityEngine;

public class ScreenTitle : ScreenBase
{
    public UILabel oVersion;
    public UIWidget oFull;
    public UISprite oWarpstone;
    public UISprite oGlowBack;
    public UISprite oGlowFront;
    public UISprite oWheel;
    public UISprite oBanner;
    public UISprite oBannerLeft;
    public UISprite oBannerRight;
    public UISprite[] oLetters;
    public UIWidget[] oLightnings;
    /// <summary>
    /// Needs at least five clips: steps 2 to 5 use indices 0 to 3 and Thud uses 4.
    /// </summary>
    public AudioClip[] SFX;

	/// <summary>
	/// RealTime.time at which step 1 may begin; for example, a start at 5 with the default delay of
	/// 1 gives 6.
	/// </summary>
	private float startAnimation;
    private const int IdleGroup = 0;
    private const int LogoGroup = 1;

    protected override void Awake()
    {
        HasBack = false;

        base.Awake();
    }

    protected override void Start()
    {
        oVersion.text = Version.Full;

        InputManager.AllowExitToHome(true);

        if(UIController.GetInstance() != null)
        {
            UIController.GetInstance().SetCurrencyBar(false);
        }
        else
        {
            delayAnimation = 1.5f;
        }

		UICamera.selectedObject = this.gameObject;

        

		_step = -1;
		startAnimation = RealTime.time + delayAnimation;
		AdvanceStep();  
        
        if(!AchievementsAndLeaderboards.SignedInToGameServices())
        {
            AchievementsAndLeaderboards.SignIn(true);
        }

        base.Start();
    }

    void Update()
    {
        if(_step == 0 && RealTime.time > startAnimation)  
        {
            AdvanceStep();
        }

        // Submit behaves like a click on the screen.
        if(InputManager.GetButtonDown("Submit"))
        {
            OnClick();
        }
    }

    protected override void OnDestroy()
    {
        if(UIController.GetInstance() != null)
        {
            UIController.GetInstance().SetCurrencyBar(true);
        }

        InputManager.AllowExitToHome(false);

        base.OnDestroy();
    }
    
    private void OnClick()
    {
        SoundManager.PlaySfxById(SoundEffects.Sfx.SELECT);

        TransitionForward(string.Empty);
    }
    
    public override void ActionBack()
    {
        UIController.GetInstance().LoadPopup(
            "STR_EXIT_GAME_TITLE", 
            "STR_EXIT_GAME", 
            "STR_YES", 
            "STR_NO",
            GenPop.Type.RED, ExitApp, true); 
    }

    private void ExitApp(bool exit)
    {
        // Declining hands controller focus back to the title object so input keeps reaching it.
        if(exit)
        {
            Application.Quit(); 
        }
        else
        {
            InputManager.SetDefaultControllerObject(this.gameObject);
        }
    }
    
    // TestANimation

	public void StartIntroAnimation ()
    {
        AdvanceStep();
    }

    // Animation
    //
    // There is a call back for Unity's Send message to come back when the animation is over

    private int _step = -1;

    /// <summary>
    /// Seconds from Start to step 1, raised to 1.5 in Start when no UIController exists.
    /// </summary>
    private float delayAnimation = 1f;

    public void AdvanceStep()
    {
        _step++;

        switch(_step)
        {
            // Step 0 stops and rewinds the full and warpstone tweeners and hides the pieces that
            // later steps reveal.
            case 0 :

                StopAnimations(oFull, 0);
                StopAnimations(oWarpstone, 0);

            oWarpstone.gameObject.SetActive(false);

            oWheel.gameObject.SetActive(false);
            oBanner.gameObject.SetActive(false);

            oGlowBack.gameObject.SetActive(false);
            oGlowFront.gameObject.SetActive(false);

            for(int i=0; i<oLightnings.Length; i++)
            {
                oLightnings[i].gameObject.SetActive(false);
            }
            
                break;

       
            case 1 :
                oWarpstone.gameObject.SetActive(true);

                PlayAnimations(oWarpstone, LogoGroup);
                break;
            
            // The wheel gets both its idle and logo tweeners started together.
            case 2 :
                
                SoundManager.PlaySfx(SFX[0]);
                
                oGlowBack.gameObject.SetActive(true);
                oGlowFront.gameObject.SetActive(true);
                
                PlayAnimations(oGlowBack, LogoGroup);
                PlayAnimations(oGlowFront, LogoGroup);
                
                oWheel.gameObject.SetActive(true);
                PlayAnimations(oWheel, IdleGroup);
                PlayAnimations(oWheel, LogoGroup);
                break;


            case 3:
                
                SoundManager.PlaySfx(SFX[1]);
                
                PlayAnimations(oGlowFront, IdleGroup);
                
                // Letters and side banners are hidden while the main banner plays, and come back
                // in step 4.
                for(int i=0; i<oLetters.Length; i++)
                {
                    oLetters[i].gameObject.SetActive(false);
                }
                
                oBannerLeft.gameObject.SetActive(false);
                oBannerRight.gameObject.SetActive(false);
                oBanner.gameObject.SetActive(true);
                
                PlayAnimations(oBanner, LogoGroup);
                break;
            
                
            case 4:
                
                SoundManager.PlaySfx(SFX[0]);
                SoundManager.PlaySfx(SFX[2]);
                
                oBannerLeft.gameObject.SetActive(true);
                oBannerRight.gameObject.SetActive(true);
                
                PlayAnimations(oBannerLeft, LogoGroup);
                PlayAnimations(oBannerRight, LogoGroup);
                
                for(int i=0; i<oLetters.Length; i++)
                {
                    // Staggers the letters by 0.1 seconds each with a 0.05 second duration; for
                    // example, index 3 starts after 0.3 seconds, fading in from alpha 0.
                    float delay = 0.1f * i;
                    
                    oLetters[i].gameObject.SetActive(true);
                    oLetters[i].alpha = 0f;
                    
                    PlayAnimations(oLetters[i], LogoGroup, 0.05f, delay);
                }
                break;
            
                
            case 5:
                
                SoundManager.PlaySfx(SFX[3]);
                
                PlayAnimations(oBannerLeft, IdleGroup);
                PlayAnimations(oBannerRight, IdleGroup);
                PlayAnimations(oFull, IdleGroup);

			    for(int i=0; i<oLightnings.Length; i++)
			    {
				    oLightnings[i].gameObject.SetActive(true);
			    }

                break;
                
                
            // The last step does nothing, and any later call falls outside the switch.
            case 6:

                break;
        }
    }

    /// <summary>
    /// Only hides the lightning widgets; their tweeners are left untouched.
    /// </summary>
    private void ResetAllAnimations()
    {
        for(int i=0; i<oLightnings.Length; i++)
        {
            oLightnings[i].gameObject.SetActive(false);
        }
    }

    private void StopAnimations(UIWidget widget, int group)
    {
        // Rewinds and disables every tweener on the widget, whatever its group.
        UITweener[] tweeners = widget.GetComponents<UITweener>();
        
        for(int i=0; i<tweeners.Length; i++)
        {
            tweeners[i].ResetToBeginning();

            tweeners[i].enabled = false;
        }
    }
    
    /// <summary>
    /// Only tweeners in the given group play. Duration is replaced only when positive, but delay is
    /// always written, so the default 0 clears a delay left by an earlier call; each tweener is
    /// rewound before PlayForward so it restarts from its beginning.
    /// </summary>
    private void PlayAnimations(UIWidget widget, int group, float duration = 0f, float delay = 0f)
    {
        UITweener[] tweeners = widget.GetComponents<UITweener>();
        
        for(int i=0; i<tweeners.Length; i++)
        {
            if(tweeners[i].tweenGroup == group)
            {
                if(duration > 0f)
                {
                    tweeners[i].duration = duration;
                }
                
                tweeners[i].delay = delay;
                tweeners[i].ResetToBeginning();
                tweeners[i].PlayForward(); 
            }
        }
    }


    public void Thud()
    {
        SoundManager.PlaySfx(SFX[4]);
    }
}
