using UnityEngine;

/// <summary>
/// Base of the managers that start up in steps: BeginInitialization sets the manager processing,
/// ReadyToComplete ends the processing, and CompleteInitialization marks it complete.
/// </summary>
public class BaseManager : MonoBehaviour
{
    private bool _processing = false;
    private bool _complete = false;

    public virtual void BeginInitialization()
    {
        _processing = true;
    }

    protected void ReadyToComplete()
    {
        _processing = false;
    }

    public virtual void CompleteInitialization()
    {
        _complete = true;
    }

    public bool IsProcessing()
    {
        return _processing;
    }

    protected bool IsComplete()
    {
        return _complete;
    }
}
