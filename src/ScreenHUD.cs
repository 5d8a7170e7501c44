using UnityEngine;

/// <summary>
/// The in-game overlay: the mission banner, the level's currency icon and the pause button. The
/// pause button hides while the pause screen is up and comes back on resume.
/// </summary>
public class ScreenHUD : MonoBehaviour
{
    public GameObject oBanner;
    public UILabel oBannerText;
    public GameObject oBannerDone;
    public UISprite oProgress;
    public UISprite oProgressBar;

    public UISprite oCurrency;

    public ButtonPopup oPause;

    public void Reset()
    {
        oBanner.SetActive(false);
        oPause.gameObject.SetActive(true);
    }

    public void ShowMissionBanner(int missionId, bool done, float percentage, bool showProgress)
    {
        oBannerText.text = MissionManager.GetInstance().FormatMissionText(missionId, GameState.GetInstance().LastRegionPlayed, true);
        oBannerDone.SetActive(done);

        // The bar is the fraction of its frame's width, e.g. 0.3 of 200 gives 60.
        oProgress.gameObject.SetActive(showProgress);
        oProgressBar.width = (int)(oProgress.width * percentage);

        oBanner.SetActive(true);
    }

    public void SetCurrencyIcon(string icon)
    {
        oCurrency.spriteName = icon;
    }

    public string GetCurrencyIcon()
    {
        return oCurrency.spriteName;
    }

    // A pause by focus loss does not come through ActionPause: the button follows every pause here.
    private void Update()
    {
        oPause.gameObject.SetActive(!UIController.GetInstance().InPause());
    }

    public void OnResume()
    {
        oPause.gameObject.SetActive(true);
    }

    private void ActionPause()
    {
        oPause.gameObject.SetActive(false);
        UIController.GetInstance().MoveForward("pause");
    }
}
