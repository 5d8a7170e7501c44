// Stand-in for the store's billing service: answers unpaid, no product owned. Only a test's own
// call to SetOwnedProducts may make it answer otherwise.
using System.Collections.Generic;

public static class Billing
{
    private static List<string> _owned = new List<string>();

    static Billing()
    {
        UnityEngine.Engine.OnReset += () => _owned = new List<string>();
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
