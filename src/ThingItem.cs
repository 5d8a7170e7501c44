using UnityEngine;

/// <summary>
/// One button of the bestiary list: shows a thing's name and, when chosen, asks its screen to show
/// that thing and checks itself.
/// </summary>
public class ThingItem : MonoBehaviour
{
    public UILabel oName;
    public GameObject oCheckmark;

    private ScreenThings _screen;
    private int _buttonIndex;
    private int _definitionIndex;

    public void SetInfo(string name, ScreenThings screen, UITable table, int buttonIndex, int definitionIndex)
    {
        oName.text = name;
        // Its own name, e.g. "Thing 2" for the second button, so the host can click it by name.
        gameObject.name = "Thing " + (buttonIndex + 1);

        _screen = screen;
        _buttonIndex = buttonIndex;
        _definitionIndex = definitionIndex;

        UnselectThing();
    }

    public void UnselectThing()
    {
        oCheckmark.SetActive(false);
    }

    // SetThing clears every checkmark first, so this one is set after it.
    private void ActionSelect()
    {
        _screen.SetThing(_buttonIndex, _definitionIndex);

        oCheckmark.SetActive(true);
    }
}
