using UnityEngine;

/// <summary>
/// Root of the map prefab that the mission select screen adds to its scroll view, one
/// RegionMarker per region under it. isStarted is set once the regions are set up; IsDone once
/// every region has finished appearing after the screen told them it was ready.
/// </summary>
public class WorldMap : MonoBehaviour
{
    // The tutorial's first region, owned from the start, and the region it has the player buy.
    public Regions.Id Tutorial = Regions.Id.EMPIRE;
    public Regions.Id Extension = Regions.Id.VAMPIRE_COUNTS;

    public bool isStarted = false;
    // Set in Start, not by the prefab.
    [System.NonSerialized]
    public RegionMarker lastPlayed = null;

    void Start()
    {
        foreach (RegionMarker region in GetComponentsInChildren<RegionMarker>())
        {
            region.UpdateNeighborLocks();
        }

        // No region played yet: start on the tutorial's.
        lastPlayed = GetRegion(GameState.GetInstance().LastRegionPlayed);
        if (lastPlayed == null)
        {
            lastPlayed = GetTutorial();
        }

        isStarted = true;
    }

    public RegionMarker GetTutorial()
    {
        return GetRegion(Tutorial);
    }

    public RegionMarker GetExtension()
    {
        return GetRegion(Extension);
    }

    /// <summary>
    /// Moves the map so that the target, one of its objects, sits at the scroll view's centre.
    /// </summary>
    public void Center(GameObject target)
    {
        Vector3 offset = Vector3.zero;
        for (Transform t = target.transform; t != transform; t = t.parent)
        {
            offset += t.localPosition;
        }
        transform.localPosition = offset * -1.0f;
    }

    public bool IsDone()
    {
        foreach (ButtonRegion region in GetComponentsInChildren<ButtonRegion>())
        {
            if (!region.IsShown())
            {
                return false;
            }
        }
        return true;
    }

    private RegionMarker GetRegion(Regions.Id id)
    {
        foreach (RegionMarker region in GetComponentsInChildren<RegionMarker>())
        {
            if (region.marker.GetId() == id)
            {
                return region;
            }
        }
        return null;
    }
}
