using UnityEngine;

/// <summary>
/// A region's button on the map. Clicked, an owned region that is not locked sends ActionSelect
/// with its GameObject; a region the player does not own shows, while not locked, an unlock
/// button with its price that sends ActionUnlock. The region appears (fades in) once the screen
/// is ready.
/// </summary>
public class ButtonRegion : MonoBehaviour
{
    public Regions.Id Region;
    public string Scene;
    public UISprite oSprite;
    // The unlock button (a ButtonPopup sending ActionUnlock), labelled with the price.
    public UILabel oUnlock;

    private const float AppearDuration = 0.5f;
    private bool _locked = false;
    private bool _ready = false;

    void Start()
    {
        oSprite.alpha = 0.0f;

        // The tutorial's region is owned before any warlord is set: it shows its starter's colour.
        string warlord = GameState.GetInstance().GetRegionWarlord(Region);
        if (warlord == null && IsOwned())
        {
            warlord = MapManager.GetInstance().GetStarterWarlord(Region);
        }
        if (warlord != null)
        {
            ShowWarlord(warlord);
        }

        UpdatePurchaseCost();
        Refresh();
    }

    void Update()
    {
        if (_ready && oSprite.alpha != 1.0f)
        {
            oSprite.alpha = Utils.MoveTowardsTarget(oSprite.alpha, 1.0f, 0.0f, 1.0f, AppearDuration);
        }
    }

    void OnClick()
    {
        if (!_locked && IsOwned() && InputManager.InputsEnabled())
        {
            SendMessageUpwards("ActionSelect", gameObject);
        }
    }

    public Regions.Id GetId()
    {
        return Region;
    }

    public string GetScene()
    {
        return Scene;
    }

    public void NotifyScreenReady()
    {
        _ready = true;
    }

    public bool IsShown()
    {
        return _ready && oSprite.alpha == 1.0f;
    }

    public bool IsOwned()
    {
        return GameState.GetInstance().GetRegionWarlord(Region) != null
            || GetComponentInParent<WorldMap>().Tutorial == Region;
    }

    public void SetLocked(bool locked)
    {
        _locked = locked;
        Refresh();
    }

    /// <summary>
    /// The region has just been bought: it takes its warlord's colour and loses its unlock button.
    /// </summary>
    public void UnlockRegionNow(string warlord)
    {
        ShowWarlord(warlord);
        Refresh();
    }

    public void UpdatePurchaseCost()
    {
        oUnlock.text = Utils.FormatLargeInteger(GameState.GetInstance().GetRegionUnlockCost(Region));
    }

    private void ShowWarlord(string warlord)
    {
        Color color = Utils.DecodeColor(MapManager.GetInstance().GetWarlordInfo(warlord).Color);
        color.a = oSprite.alpha;
        oSprite.color = color;
    }

    private void Refresh()
    {
        oUnlock.gameObject.SetActive(!_locked && !IsOwned());
    }
}
