using UnityEngine;

/// <summary>
/// Store row of an army (a DLC bought once): its name, preview, promo and badge, what it brings,
/// and whether it is free. The row is named after its product, and a tap buys it.
/// </summary>
public class StoreItem : MonoBehaviour
{
    public UILabel oName;
    public UISprite oPreview;
    public UILabel oPromo;
    public UILabel oBadge;
    public UILabel oWarlords;
    public UILabel oEnvironments;
    public UILabel oThings;
    public GameObject oFree;

    private string _identifier;

    public void SetInfo(string key, string identifier, string preview, string promo, string badge, int numWarlords, int numEnvironments, int numThings, bool free)
    {
        _identifier = identifier;
        gameObject.name = identifier;
        oName.text = Localization.Get(key);
        oPreview.spriteName = preview;

        SetOptionalText(oPromo, promo);
        SetOptionalText(oBadge, badge);

        oWarlords.text = numWarlords.ToString();
        oEnvironments.text = numEnvironments.ToString();
        oThings.text = numThings.ToString();

        oFree.SetActive(free);
    }

    private void ActionBuy()
    {
        PurchaseManager.GetInstance().Purchase(_identifier);
    }

    // A product without this text hides its label; the currency row uses it too.
    public static void SetOptionalText(UILabel label, string key)
    {
        bool shown = !string.IsNullOrEmpty(key);

        label.gameObject.SetActive(shown);

        if (shown)
        {
            label.text = Localization.Get(key);
        }
    }
}
