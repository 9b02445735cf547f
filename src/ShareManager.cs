using UnityEngine;
using System.IO;

public class ShareManager : MonoBehaviour {

    public static ShareManager instance;

    void Start()
    {
        DontDestroyOnLoad(this);
        // The instance is assigned in Start rather than Awake, so it stays null until this
        // object's Start has run.
        instance = this;
    }

    public void ListFiles()
    {
        Debug.Log("ListFiles - start");
        DirectoryInfo info = new DirectoryInfo(Application.streamingAssetsPath);
        // GetFiles with a pattern searches only the top directory, so subfolders are not listed.
        FileInfo[] fileInfo = info.GetFiles("*.*");

        foreach (FileInfo file in fileInfo)
        {
            Debug.Log(string.Format("size: {0} , file: {1}", file.Length, file.FullName));
        }
        Debug.Log("ListFiles - end");
    }

    public void ShowShare()
    {
        string url = Constants.URL_IOS;
        string path = "file://" + Application.streamingAssetsPath + "/dd_img.jpeg";
        Share(Localization.Get("STR_SHARE_MESSAGE"), url, path);
    }



    /// <summary>
    /// Opens the platform's share sheet with the text, the link and the image; only Android has one
    /// here, reached through its activity as AndroidNative reaches it.
    /// </summary>
    public void Share(string message, string url = null, string filePath = null)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            Debug.LogWarning("Share is only available on Android");
            return;
        }

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
        intent.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        // The type is image/jpeg when a file is attached and text/plain otherwise.
        intent.Call<AndroidJavaObject>("setType", string.IsNullOrEmpty(filePath) ? "text/plain" : "image/jpeg");
        // A url is appended after a space, e.g. message "M" and url "U" give the text "M U";
        // without a url only the message is sent.
        intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), string.IsNullOrEmpty(url) ? message : message + " " + url);
        if (!string.IsNullOrEmpty(filePath))
        {
            AndroidJavaObject uri = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse", filePath);
            intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uri);
        }

        AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        // The message also serves as the chooser's title.
        activity.Call("startActivity", intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, message));
    }
    

}
