using UnityEngine;

/// <summary>
/// A region's place on the map: its button (marker) and the regions next to it.
/// </summary>
public class RegionMarker : MonoBehaviour
{
    public ButtonRegion marker;
    public RegionMarker[] Neighbors;

    /// <summary>
    /// A neighbour the player does not own can be bought only while one of the regions next to it
    /// is owned; otherwise it is locked. Owned neighbours are left as they are.
    /// </summary>
    public void UpdateNeighborLocks()
    {
        foreach (RegionMarker neighbor in Neighbors)
        {
            if (!neighbor.marker.IsOwned())
            {
                neighbor.marker.SetLocked(!neighbor.HasOwnedNeighbor());
            }
        }
    }

    private bool HasOwnedNeighbor()
    {
        foreach (RegionMarker neighbor in Neighbors)
        {
            if (neighbor.marker.IsOwned())
            {
                return true;
            }
        }
        return false;
    }
}
