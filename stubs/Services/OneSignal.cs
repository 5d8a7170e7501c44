// Stand-in for the OneSignal push service (builder API): plain, no network. It keeps and logs the
// app id, the opened-notification handler and the in-focus display option it is given.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public class OneSignal : MonoBehaviour
{
	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	public enum OSInFocusDisplayOption { Notification }

	// The builder of the last EndInit.
	public static UnityBuilder initialized;

	static OSInFocusDisplayOption _inFocusDisplayType;

	public static OSInFocusDisplayOption inFocusDisplayType
	{
		get { return _inFocusDisplayType; }
		set
		{
			_inFocusDisplayType = value;
			Debug.Log("OneSignal.inFocusDisplayType " + value);
		}
	}

	public static UnityBuilder StartInit(string appID)
	{
		Debug.Log("OneSignal.StartInit " + appID);
		return new UnityBuilder { appID = appID };
	}

	public class UnityBuilder
	{
		internal string appID;
		internal NotificationOpened notificationOpenedDelegate;

		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
		{
			Debug.Log("OneSignal.HandleNotificationOpened " + inNotificationOpenedDelegate.Method.Name);
			notificationOpenedDelegate = inNotificationOpenedDelegate;
			return this;
		}

		public void EndInit()
		{
			Debug.Log("OneSignal.EndInit " + appID);
			initialized = this;
		}
	}
}
