/*
 * Checks whether the app named by the PlatformConstants.DeeplinkDA deeplink can be opened, and
 * launches it, branching on the running platform. On iOS it goes through a native URL wrapper. On
 * Android it calls methods on the current Unity activity. Other platforms report the app as
 * unavailable, or throw when asked to open it.
 */
using System;
using UnityEngine;
using Plugins;


public class DeeplinksManager
{
	static DeeplinksManager instance = new DeeplinksManager();
	

    public static DeeplinksManager Instance
    {
        get { return instance; }
    }

	#region Constructors

	private DeeplinksManager()
	{
	}

	#endregion
	

	public bool CanOpenDeadahead
	{
		get
		{
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					return IOSUIApplication.Instance.CanOpenUrl(PlatformConstants.DeeplinkDA);

				case RuntimePlatform.Android:
					// The using blocks dispose the Java class and activity references as soon as
					// the call returns, so the JNI handles are not left open.
					using(var player      = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					using (var activity   = player.GetStatic<AndroidJavaObject>("currentActivity"))
					{ 
						return activity.Call<bool>("IsDeadAheadInstalled", PlatformConstants.DeeplinkDA);
					}
				
				default:
					return false;
			}
		}
	}


	public void OpenDeadahead()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				// The analytics event is logged before the launch is attempted, on iOS and on
				// Android alike.
				Analytics.Instance.LogEventOpenDA();
				IOSUIApplication.Instance.OpenUrl(PlatformConstants.DeeplinkDA);
				break;

			case RuntimePlatform.Android:
				Analytics.Instance.LogEventOpenDA();
				using(var player      = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				using (var activity   = player.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					// The app's own identifier is sent along with the deeplink.
					activity.Call("LaunchDeadAhead", PlatformConstants.DeeplinkDA, Application.identifier);
				}
				break;
			
			default:
				// CanOpenDeadahead returns false on these platforms, so checking it first avoids
				// this exception.
				throw new Exception("DeeplinksManager.OpenDeadahead() unavailable on: " + Application.platform);
		}
	}
}
