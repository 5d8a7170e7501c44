using UnityEngine;

/// <summary>
/// Base of the full screens: registers the frame's back button, fades in through the parchment
/// and enables inputs when in, and on a transition disables inputs, fades out and moves the
/// UIController forward or backward.
/// </summary>
public class ScreenBase : MonoBehaviour
{
    protected bool HasBack = true;
    protected bool HasSplatters = true;
    protected bool _forward = false;
    protected string _whereTo = null;

    protected virtual void Awake()
    {
        UIController.GetInstance().RegisterBackButton(this, HasBack);
    }

    protected virtual void Start()
    {
        UIController.GetInstance().SetSplatter(HasSplatters);
        StartAnimatingIn();
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual void ActionBack()
    {
        TransitionBackward();
    }

    protected void TransitionForward(string whereTo)
    {
        _forward = true;
        _whereTo = whereTo;
        InputManager.DisableInputs();
        StartAnimatingOut();
    }

    protected void TransitionBackward()
    {
        _forward = false;
        InputManager.DisableInputs();
        StartAnimatingOut();
    }

    protected virtual void StartAnimatingIn()
    {
        UIController.GetInstance().FadeFromParchment(FinishAnimatingIn);
    }

    protected virtual void FinishAnimatingIn()
    {
        InputManager.EnableInputs();
    }

    protected virtual void StartAnimatingOut()
    {
        UIController.GetInstance().FadeToParchment(FinishAnimatingOut);
    }

    protected virtual void FinishAnimatingOut()
    {
        if (_forward)
        {
            UIController.GetInstance().MoveForward(_whereTo);
        }
        else
        {
            UIController.GetInstance().MoveBackward();
        }
    }
}
