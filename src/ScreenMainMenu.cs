using UnityEngine;

/// <summary>
/// Main menu; each Action method moves forward to its part of the game.
/// </summary>
public class ScreenMainMenu : ScreenBase
{
    private void ActionOptions()
    {
        TransitionForward("options");
    }

    private void ActionMissions()
    {
        TransitionForward("missions");
    }

    private void ActionWorkshop()
    {
        TransitionForward("workshop");
    }

    private void ActionCollection()
    {
        TransitionForward("collection");
    }

    private void ActionStore()
    {
        TransitionForward("store");
    }
}
