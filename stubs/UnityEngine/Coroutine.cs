// Stand-ins for Unity's coroutine types: Coroutine (a running routine, nested IEnumerators run in
// place), YieldInstruction, WaitForSeconds (scaled time), AsyncOperation and AssetBundleRequest
// (the stand-in finishes them at once; a routine waiting on one resumes on the next frame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this has no isDone, progress or completed members, so a
    /// caller can only wait for it by yielding it.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        float _resumeAt;
        int _frame;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal bool Ready()
        {
            if (_done || _frame == Time.frameCount) return false;
            if (_wait is WaitForSeconds) return Time.time >= _resumeAt;
            if (_wait is Coroutine) return ((Coroutine)_wait)._done;
            return true;
        }

        internal void Step()
        {
            _frame = Time.frameCount;
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                    _stack.Clear();
                }
                if (!moved)
                {
                    if (_stack.Count > 0) _stack.Pop();
                    _done = _stack.Count == 0;
                    continue;
                }
                _wait = top.Current;
                if (_wait is IEnumerator)
                {
                    _stack.Push((IEnumerator)_wait);
                    continue;
                }
                if (_wait is WaitForSeconds) _resumeAt = Time.time + ((WaitForSeconds)_wait)._seconds;
                return;
            }
            Engine._coroutines.Remove(this);
        }
    }
}
