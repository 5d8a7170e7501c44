/*
 * On Start, anchors every ScreenBase found under this object, and the first ScreenFrame if there
 * is one, to this object's UIPanel through UIController.AnchorScreenToRoot, passing
 * EmulateFrontend to each call.
 */
using UnityEngine;

public class AnchorScreenWip : MonoBehaviour
{
    public bool EmulateFrontend = false;

    void Start()
    {
        UIPanel panel = GetComponent<UIPanel>();
        ScreenBase[] screens = GetComponentsInChildren<ScreenBase>();
        Debug.Log("Found "+ screens.Length + " base screens");
        for ( int i = 0; i < screens.Length; ++i )
        {
            Debug.Log("Set anchor for "+screens[i].name);
            UIController.AnchorScreenToRoot(screens[i].gameObject,panel,EmulateFrontend);
        }

        // GetComponentInChildren returns only the first ScreenFrame, so any further frames are not
        // anchored.
        ScreenFrame frame = GetComponentInChildren<ScreenFrame>();
        if ( frame != null )
        {
            Debug.Log("Set anchor for "+frame.name);
            UIController.AnchorScreenToRoot(frame.gameObject,panel,EmulateFrontend);
        }
    }
}
