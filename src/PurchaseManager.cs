using UnityEngine;

/// <summary>
/// The store's catalogue, and restoring what the player already owns from the billing service.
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
