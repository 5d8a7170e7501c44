using UnityEngine;

/// <summary>
/// The linear tutorial, its step kept in GameState.TutorialStep. It only moves on when the screens
/// report results, the region purchase and the bestiary visit. Also says which warlord's story a
/// screen should play next.
/// </summary>
public class TutorialManager : BaseManager
{
    private enum Step
    {
        PLAY_FIRST_REGION = 0,  // the map points to the first region, played until its results
        BUY_REGION,             // the results point to quit, the map to the region to buy
        PLAY_SECOND_REGION,     // the map points to the bought region, played until its results
        VISIT_BESTIARY,         // the map points out to the menu, the bestiary menu to the Skaven
        EXIT_BESTIARY,          // done; the bestiary points back out until the next results
        DONE,
    }

    private static TutorialManager _instance;

    private Campaign _campaign;

    public static TutorialManager GetInstance()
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

        _campaign = Campaign.Load();

        ReadyToComplete();
    }

    private Step CurrentStep
    {
        get { return (Step)GameState.GetInstance().TutorialStep; }
        set { GameState.GetInstance().TutorialStep = (int)value; }
    }

    public void EnterResults()
    {
        if (CurrentStep == Step.PLAY_FIRST_REGION || CurrentStep == Step.PLAY_SECOND_REGION || CurrentStep == Step.EXIT_BESTIARY)
        {
            CurrentStep++;
        }
    }

    public void BuyRegion()
    {
        if (CurrentStep == Step.BUY_REGION)
        {
            CurrentStep++;
        }
    }

    public void EnterThings(string category)
    {
        if (CurrentStep == Step.VISIT_BESTIARY && category == "SKAVEN")
        {
            CurrentStep++;
        }
    }

    public void ResetTutorial()
    {
        CurrentStep = Step.PLAY_FIRST_REGION;
    }

    public bool IsTutorialDone()
    {
        return CurrentStep >= Step.EXIT_BESTIARY;
    }

    public bool IsStoreLocked()
    {
        return !IsTutorialDone();
    }

    public bool ShouldPlayFirstRegion()
    {
        return CurrentStep == Step.PLAY_FIRST_REGION;
    }

    public bool ShouldBuyRegion()
    {
        return CurrentStep == Step.BUY_REGION;
    }

    public bool ShouldPlaySecondRegion()
    {
        return CurrentStep == Step.PLAY_SECOND_REGION;
    }

    public bool PointToQuit()
    {
        return !IsTutorialDone();
    }

    public bool PointToExitMap()
    {
        return CurrentStep == Step.VISIT_BESTIARY;
    }

    public bool PointToSkaven()
    {
        return CurrentStep == Step.VISIT_BESTIARY;
    }

    public bool PointToExitThings()
    {
        return CurrentStep == Step.EXIT_BESTIARY;
    }

    public bool PointToExitOptions()
    {
        return !IsTutorialDone();
    }

    /// <summary>
    /// The warlord whose next story (one after its progress) unlocks on this screen, or null.
    /// </summary>
    public string GetDialogue(string screen)
    {
        foreach (Campaign.CampaignInfo info in _campaign.List.Values)
        {
            if (info.Unlock == screen && info.Story == GameState.GetInstance().GetStoryProgress(info.Warlord) + 1)
            {
                return info.Warlord;
            }
        }

        return null;
    }
}
