using UnityEngine;

/// <summary>
/// Store row of a warpstone pack (consumable): its name, how much it gives, the bonus shards, and
/// its promo and badge. The row is named after its product, and a tap buys it.
/// </summary>
public class StoreCurrencyItem : MonoBehaviour
{
    public UILabel oName;
    public UILabel oQuantity;
    public UILabel oShards;
    public UILabel oPromo;
    public UILabel oBadge;

    private string _identifier;

    public void SetInfo(string key, string identifier, int quantity, int shards, string promo, string badge)
    {
        _identifier = identifier;
        gameObject.name = identifier;
        oName.text = Localization.Get(key);
        oQuantity.text = quantity.ToString();

        // Shards are a bonus, shown only when the pack gives some.
        oShards.gameObject.SetActive(shards > 0);
        oShards.text = "+" + shards;

        StoreItem.SetOptionalText(oPromo, promo);
        StoreItem.SetOptionalText(oBadge, badge);
    }

    private void ActionBuy()
    {
        PurchaseManager.GetInstance().Purchase(_identifier);
    }
}
