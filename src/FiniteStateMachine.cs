using UnityEngine;
using System.Collections;
using System.Reflection;

/// <summary>
/// State machine run by name: setting currentState calls &lt;Old&gt;_End, then &lt;New&gt;_Start (as a
/// coroutine when it returns IEnumerator); each frame Update calls &lt;Current&gt;_Update. Missing
/// handlers are skipped. Each change is logged.
/// </summary>
public class FiniteStateMachine<T> : MonoBehaviour
{
    private T _currentState;
    private bool _started = false;

    /// <summary>
    /// The state before the most recent change.
    /// </summary>
    public T lastState { get; private set; }

    public T currentState
    {
        get { return _currentState; }
        protected set
        {
            // The first assignment has no state to end.
            if (_started)
            {
                lastState = _currentState;
                Run("_End");
            }

            _currentState = value;
            _started = true;
            Debug.Log(name + " state " + value);

            IEnumerator routine = Run("_Start") as IEnumerator;
            if (null != routine)
            {
                StartCoroutine(routine);
            }
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        if (_started)
        {
            Run("_Update");
        }
    }

    private object Run(string handler)
    {
        MethodInfo method = GetType().GetMethod(_currentState + handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return null == method ? null : method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
