/*
 * Shows the category menu for things, hides five of its category buttons in Start, and turns each
 * Action method into a forward transition carrying an upper-case category key. In the tutorial it
 * either points at the Skaven button or calls SetTutorialToBack, and FinishAnimatingOut clears the
 * pointer.
 */
using UnityEngine;

public class ScreenThingsMenu : ScreenBase
{
    public GameObject oContainer;
    public GameObject oButtonSkaven;
    public GameObject oButtonHuman;
    public GameObject oButtonDead;
    public GameObject oButtonElf;
    public GameObject oButtonChaos;
    public GameObject oButtonBig;
    public GameObject oButtonScaly;

    // Use this for initialization
    protected override void Start ()
    {
        // Only the human, elf, chaos, big and scaly buttons are hidden; Skaven and dead stay as
        // they are.
        bool state = false; 

        oButtonHuman.SetActive(state);
        oButtonElf.SetActive(state);
        oButtonChaos.SetActive(state);
        oButtonBig.SetActive(state);
        oButtonScaly.SetActive(state);

        // The pointer is placed on the Skaven button with a horizontal arrow offset of 200.
        if(TutorialManager.GetInstance().PointToSkaven())
        {
           Vector2 arrow = new Vector2(200, 0);

            UIController.GetInstance().SetTutorialPointer(
                oButtonSkaven.transform.position, arrow, 1, -220);
        }
        else if(TutorialManager.GetInstance().PointToExitThings())
        {
            UIController.GetInstance().SetTutorialToBack();
        }

        base.Start();
    }

    protected override void FinishAnimatingOut()
    {
        UIController.GetInstance().ClearTutorialPointer();
        
        base.FinishAnimatingOut();
    }

    private void ActionSkaven()
    {
        TransitionForward("SKAVEN");
    }

    private void ActionDwarf()
    {
        TransitionForward("DWARF");
    }

    private void ActionGreen()
    {
        TransitionForward("ORC");
    }

    private void ActionHuman()
    {
        TransitionForward("HUMAN");
    }

    private void ActionDead()
    {
        TransitionForward("DEAD");
    }

    private void ActionElf()
    {
        TransitionForward("ELF");
    }

    private void ActionChaos()
    {
        TransitionForward("CHAOS");
    }

    private void ActionBig()
    {
        TransitionForward("BIG");
    }
    
    private void ActionScaly()
    {
        TransitionForward("SCALY");
    }
}
