// Stand-in for the store's billing service: answers unpaid, no product owned and no purchase paid.
// Only a test's own call to SetOwnedProducts or SetPaying may make it answer otherwise.
using System.Collections.Generic;

public static class Billing
{
    private static List<string> _owned = new List<string>();
    private static bool _paying = false;

    static Billing()
    {
        UnityEngine.Engine.OnReset += () => { _owned = new List<string>(); _paying = false; };
    }

    /// <summary>
    /// Asks the store to buy a product; true when it was paid.
    /// </summary>
    public static bool Purchase(string identifier)
    {
        return _paying;
    }

    public static void SetPaying(bool paying)
    {
        _paying = paying;
    }

    /// <summary>
    /// Identifiers of the products the store says the player owns (restore purchases).
    /// </summary>
    public static string[] GetOwnedProducts()
    {
        return _owned.ToArray();
    }

    public static void SetOwnedProducts(params string[] identifiers)
    {
        _owned = new List<string>(identifiers);
    }
}
