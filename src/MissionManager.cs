using UnityEngine;

/// <summary>
/// Loads the missions in BeginInitialization; finds them by Id, words them and picks new ones for
/// regions.
/// </summary>
public class MissionManager : BaseManager
{
    private static MissionManager _instance;

    private Missions _missions;

    public static MissionManager GetInstance()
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

        _missions = Missions.Load();

        ReadyToComplete();
    }

    public Missions.MissionInfo GetMissionInfo(int missionId)
    {
        foreach (Missions.MissionInfo info in _missions.List)
        {
            if (info.Id == missionId)
            {
                return info;
            }
        }

        return null;
    }

    /// <summary>
    /// The localized description filled with IntParam ({0}) and StringParam ({1}), followed by the
    /// region's progress, e.g. " (3/10)", when showProgress is set.
    /// </summary>
    public string FormatMissionText(int missionId, Regions.Id region, bool showProgress)
    {
        Missions.MissionInfo info = GetMissionInfo(missionId);

        string text = string.Format(Localization.Get(info.Description), info.IntParam, info.StringParam);

        if (showProgress)
        {
            GameState.MissionProgress progress = GameState.GetInstance().GetMissionProgressForRegion(region);
            text += " (" + progress.progress + "/" + info.IntParam + ")";
        }

        return text;
    }

    /// <summary>
    /// The next mission after the region's current one (wrapping round) that suits the faction of
    /// the region's warlord, set when the region is unlocked; DevOnly missions are never chosen.
    /// </summary>
    public int ChooseNewMission(Regions.Id region)
    {
        int current = GameState.GetInstance().GetMissionForRegion(region);
        string warlord = GameState.GetInstance().GetRegionWarlord(region);
        string faction = MapManager.GetInstance().GetWarlordInfo(warlord).Faction;
        int first = -1;

        foreach (Missions.MissionInfo info in _missions.List)
        {
            if (info.DevOnly || (!string.IsNullOrEmpty(info.Faction) && info.Faction != faction))
            {
                continue;
            }

            if (info.Id > current)
            {
                return info.Id;
            }

            if (first < 0)
            {
                first = info.Id;
            }
        }

        return first;
    }
}
