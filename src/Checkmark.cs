using UnityEngine;

/// <summary>
/// Shows a check or a cross.
/// </summary>
public class Checkmark : MonoBehaviour
{
    public GameObject oCheck;
    public GameObject oCross;

    public void Check()
    {
        oCheck.SetActive(true);
        oCross.SetActive(false);
    }

    public void Cross()
    {
        oCheck.SetActive(false);
        oCross.SetActive(true);
    }
}
