using UnityEngine;

/// <summary>
/// Button that sends its Action upwards, with its own GameObject, when clicked; nothing happens
/// while it is locked or inputs are disabled. A modal button (a popup's) answers even while
/// inputs are disabled, since popups come up during transitions.
/// </summary>
public class ButtonPopup : MonoBehaviour
{
    public string Action;
    public bool Modal = false;

    private bool _locked = false;

    public void SetLocked(bool locked)
    {
        _locked = locked;
    }

    void OnClick()
    {
        if (!_locked && (Modal || InputManager.InputsEnabled()))
        {
            SendMessageUpwards(Action, gameObject);
        }
    }
}
