// Stand-in for NGUI's RealTime: seconds of unscaled time, so it runs on while Time.timeScale is 0.
using UnityEngine;

public class RealTime : MonoBehaviour
{
	public static float time
	{
		get { return Time.unscaledTime; }
	}
}
