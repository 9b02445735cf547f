/*
 * Reports which package installed the app: "UnityEditor" in the editor, the Android package
 * manager's answer on a device, and "Unknown" on other platforms or when no installer is reported.
 */
namespace Melmera.Native
{
	using UnityEngine;

	public static class AndroidNative
	{
		public static string defaultImageName = "screenshot.png";

		public static string GetInstallerPackageName()
		{
			if(Application.isEditor) return "UnityEditor";
			else if(Application.platform == RuntimePlatform.Android)
			{
				using(AndroidJavaObject pk = GetPackageManager())
				{
					string id = null;
					
					if(pk != null) id = pk.Call<string>("getInstallerPackageName", Application.identifier);
					if(string.IsNullOrEmpty(id)) id = "Unknown";
					
					return id;
				}
			}
			else return "Unknown";
		}
		
		private static AndroidJavaObject GetPackageManager()
		{
			if(Application.platform != RuntimePlatform.Android) return null;

			AndroidJavaObject pk = null;

			if(!Application.isEditor) {
				// The class and activity wrappers are disposed here; the returned package manager
				// is disposed by the caller's using block.
				using(AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				using(AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
					pk = activity.Call<AndroidJavaObject>("getPackageManager");
			}

			return pk;
		}
	}
}
