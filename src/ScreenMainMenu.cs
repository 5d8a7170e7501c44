using UnityEngine;

/// <summary>
/// Main menu; each Action method moves forward to its part of the game.
/// </summary>
public class ScreenMainMenu : ScreenBase
{
    // The Options screen may leave the tutorial hand on its Back; the menu's own Back leads elsewhere.
    protected override void Start()
    {
        UIController.GetInstance().ClearTutorialPointer();
        base.Start();
    }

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
