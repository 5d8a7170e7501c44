// Stand-in for NGUI's UITweener: once enabled it waits `delay` seconds, then plays over `duration`
// seconds of unscaled time (RealTime); at the end it disables itself and sends `callWhenFinished`
// to `eventReceiver`.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool _started = false;
	float _startTime = 0f;

	void Update()
	{
		float now = RealTime.time;
		if (!_started)
		{
			_started = true;
			_startTime = now + delay;
		}
		if (now < _startTime)
		{
			return;
		}
		float factor = duration > 0f ? System.Math.Min(1f, (now - _startTime) / duration) : 1f;
		OnUpdate(factor);
		if (factor >= 1f)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this);
			}
		}
	}

	// Back to the start value; the next play waits its delay again.
	public void ResetToBeginning()
	{
		_started = false;
		OnUpdate(0f);
	}

	public void PlayForward()
	{
		enabled = true;
	}

	protected abstract void OnUpdate(float factor);
}
