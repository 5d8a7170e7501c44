using UnityEngine;

/// <summary>
/// General popup: a localized title and message with a yes and a no button (a null one is
/// hidden), coloured by type. An answer closes the popup first, then calls back, so the callback
/// may open another popup.
/// </summary>
public class GenPop : MonoBehaviour
{
    public delegate void GenPopCallback(bool value);

    public enum Type
    {
        RED,
        GREEN,
    }

    public UILabel oTitle;
    public UILabel oMessage;
    public UILabel oYesLabel;
    public UILabel oNoLabel;
    public GameObject oYes;
    public GameObject oNo;
    public GameObject oPraise;
    public UISprite oBackground;

    private GenPopCallback _callback = null;

    public void SetPopup(string title, string message, string yes, string no, GenPop.Type type, bool addPraise)
    {
        oTitle.text = Localization.Get(title);
        oMessage.text = Localization.Get(message);

        oYes.SetActive(null != yes);
        if (null != yes)
        {
            oYesLabel.text = Localization.Get(yes);
        }

        oNo.SetActive(null != no);
        if (null != no)
        {
            oNoLabel.text = Localization.Get(no);
        }

        oBackground.color = (type == Type.RED) ? new Color(1f, 0f, 0f, 1f) : new Color(0f, 1f, 0f, 1f);
        oPraise.SetActive(addPraise);
    }

    public void SetCallback(GenPopCallback callback)
    {
        _callback = callback;
    }

    private void ActionYes()
    {
        Answer(true);
    }

    private void ActionNo()
    {
        Answer(false);
    }

    private void Answer(bool value)
    {
        UIController.GetInstance().UnloadPopup();
        if (null != _callback)
        {
            _callback(value);
        }
    }
}
