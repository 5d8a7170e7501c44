using UnityEngine;

/// <summary>
/// The foreground frame around the screens: the back button of the registered screen (also the
/// device's back key), splatters, the currency bar and the screen title.
/// </summary>
public class ScreenFrame : MonoBehaviour
{
    public GameObject oBack;
    public GameObject[] oSplatters;
    public GameObject oCurrency;
    public UILabel oTitle;

    private ScreenBase _target = null;

    public void RegisterBackButton(ScreenBase target, bool hasBack)
    {
        _target = target;
        oBack.SetActive(hasBack);
    }

    public Vector2 GetBackButtonPosition()
    {
        return oBack.transform.position;
    }

    /// <summary>
    /// Shows each splatter or not at random; none when show is false.
    /// </summary>
    public void RandomizeSplatters(bool show)
    {
        for (int i = 0; i < oSplatters.Length; i++)
        {
            oSplatters[i].SetActive(show && Random.value < 0.5f);
        }
    }

    public void SetCurrency(bool on)
    {
        oCurrency.SetActive(on);
    }

    public void SetTitle(string key)
    {
        oTitle.text = Localization.Get(key);
    }

    void Update()
    {
        if ((oBack.activeSelf || InputManager.ExitToHomeAllowed()) && InputManager.GetButtonDown("Cancel"))
        {
            ActionBack();
        }
    }

    private void ActionBack()
    {
        _target.ActionBack();
    }
}
