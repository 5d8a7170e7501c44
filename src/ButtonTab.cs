using UnityEngine;

/// <summary>
/// Tab button: a ButtonPopup that shows whether it is the chosen tab.
/// </summary>
public class ButtonTab : ButtonPopup
{
    public GameObject oChecked;

    public void Check()
    {
        oChecked.SetActive(true);
    }

    public void Uncheck()
    {
        oChecked.SetActive(false);
    }
}
