using UnityEngine;

/// <summary>
/// The store's catalogue, buying from the billing service, and restoring what the player already
/// owns from it.
/// </summary>
public class PurchaseManager : BaseManager
{
    public class ProductDefinition
    {
        public string Identifier;
        public string Key;
        public bool Consumable;
        public bool DevOnly;
        public bool Free;
        public string Preview;
        public string Promo;
        public string Badge;
        public int NumWarlords;
        public int NumEnvironments;
        public int NumThings;
        public int Quantity;
        public int Shards;
    }

    /// <summary>
    /// Armies (DLC, bought once; the Identifier is the faction of their warlords) and warpstone
    /// packs (consumable).
    /// </summary>
    public static ProductDefinition[] Products =
    {
        new ProductDefinition { Identifier = "DLC_SANDKINGS", Key = "STR_PRODUCT_SANDKINGS", Preview = "SandKings", Badge = "STR_BADGE_NEW", NumWarlords = 1, NumEnvironments = 2, NumThings = 2 },
        new ProductDefinition { Identifier = "WARPSTONE_500", Key = "STR_PRODUCT_WARPSTONE_500", Consumable = true, Quantity = 500 },
        new ProductDefinition { Identifier = "WARPSTONE_2000", Key = "STR_PRODUCT_WARPSTONE_2000", Consumable = true, Quantity = 2000, Shards = 200, Promo = "STR_PROMO_BONUS", Badge = "STR_BADGE_BEST" },
        new ProductDefinition { Identifier = "DLC_DUMMY", Key = "STR_PRODUCT_DUMMY", DevOnly = true, Preview = "Dummy" },
    };

    private static PurchaseManager _instance;

    public static PurchaseManager GetInstance()
    {
        return _instance;
    }

    protected void Awake()
    {
        // Enforce singleton
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }

    public override void BeginInitialization()
    {
        base.BeginInitialization();

        ReadyToComplete();
    }

    /// <summary>
    /// Buys a product from the billing service with the MTX view up for the wait. Unpaid, the
    /// player is told and nothing is granted; paid, an army is added as DLC and a pack's warpstone
    /// and shards as currency, and the game is saved.
    /// </summary>
    public void Purchase(string identifier)
    {
        UIController.GetInstance().LoadMTX();
        bool paid = Billing.Purchase(identifier);
        UIController.GetInstance().UnloadMTX();

        if (!paid)
        {
            UIController.GetInstance().LoadPopup("STR_PURCHASE_FAILED_TITLE", "STR_PURCHASE_FAILED", "STR_OK", null, GenPop.Type.RED);
            return;
        }

        ProductDefinition product = System.Array.Find(Products, p => p.Identifier == identifier);
        if (product.Consumable)
        {
            GameState.GetInstance().AddCurrency(product.Quantity + product.Shards);
        }
        else
        {
            GameState.GetInstance().AddDLC(identifier);
        }
        GameState.GetInstance().SaveLocally();
    }

    /// <summary>
    /// Adds every product the billing service says is owned as DLC, then closes the MTX view
    /// that the options screen opened for the wait.
    /// </summary>
    public void RestorePurchases()
    {
        foreach (string identifier in Billing.GetOwnedProducts())
        {
            GameState.GetInstance().AddDLC(identifier);
        }

        UIController.GetInstance().UnloadMTX();
    }
}
