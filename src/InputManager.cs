using UnityEngine;

/// <summary>
/// Gate for player input: inputs are disabled while a screen transition runs and enabled again
/// when the next screen has animated in. Also holds the touch state, the controller's default
/// object and the control-scheme change event.
/// </summary>
public class InputManager : MonoBehaviour
{
    public delegate void ControlChangedDelegate(UICamera.ControlScheme scheme);
    public static event ControlChangedDelegate controlChangedEvent;

    private static InputManager _instance = null;
    private static bool _inputsEnabled = false;
    private static bool _inputsLock = false;
    private static bool _exitToHome = false;
    private UICamera.ControlScheme _scheme;

    protected void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        _scheme = UICamera.currentScheme;
    }

    public static InputManager GetInstance()
    {
        return _instance;
    }

    public bool Touching
    {
        get { return Input.touchCount > 0; }
    }

    public Vector2 TouchPosition
    {
        get { return Input.GetTouch(0).position; }
    }

    void Update()
    {
        if (UICamera.currentScheme != _scheme)
        {
            _scheme = UICamera.currentScheme;
            if (null != controlChangedEvent)
            {
                controlChangedEvent(_scheme);
            }
        }
    }

    public static void EnableInputs()
    {
        _inputsEnabled = true;
    }

    public static void DisableInputs()
    {
        _inputsEnabled = false;
    }

    public static bool InputsEnabled()
    {
        return _inputsEnabled;
    }

    /// <summary>
    /// One device button press acts per frame: a press that is read takes the inputs lock, which
    /// is given back at the end of the frame (and by the UI camera's custom input hook).
    /// </summary>
    public static bool GetButtonDown(string button)
    {
        if (!_inputsEnabled || _inputsLock || !Input.GetButtonDown(button))
        {
            return false;
        }
        _inputsLock = true;
        return true;
    }

    public static void ClearInputsLock()
    {
        _inputsLock = false;
    }

    void LateUpdate()
    {
        ClearInputsLock();
    }

    /// <summary>
    /// While allowed, the device's back key works on a screen without a back button (the title,
    /// where it asks to quit).
    /// </summary>
    public static void AllowExitToHome(bool allow)
    {
        _exitToHome = allow;
    }

    public static bool ExitToHomeAllowed()
    {
        return _exitToHome;
    }

    public static void SetDefaultControllerObject(GameObject go)
    {
        UICamera.selectedObject = go;
    }
}
