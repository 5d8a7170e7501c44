using System;

/// <summary>
/// Asks the player to rate the game once per client version, a few missions after the last time
/// it asked. GameState keeps the version last asked (RTAVersion) and the number of missions
/// started then (RTARemind).
/// </summary>
public static class RateThisAppManager
{
    private const int MISSIONS_BEFORE_PROMPT = 5;

    public static bool ShouldShowPrompt()
    {
        GameState gs = GameState.GetInstance();
        int asked = string.IsNullOrEmpty(gs.RTARemind) ? 0 : Int32.Parse(gs.RTARemind);

        return gs.RTAVersion != Version.Full && gs.GetNumMissionsStarted() >= asked + MISSIONS_BEFORE_PROMPT;
    }

    public static void ShowPrompt()
    {
        GameState gs = GameState.GetInstance();
        gs.RTAVersion = Version.Full;
        gs.RTARemind = gs.GetNumMissionsStarted().ToString();

        UIController.GetInstance().LoadRateThisApp();
    }
}
