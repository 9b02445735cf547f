using UnityEngine;
using System.IO;

public class ShareManager : MonoBehaviour {

    public static ShareManager instance;

    /// <summary>
    /// Set in Start, not Awake, so instance is null until the first Start runs. A second copy
    /// overwrites it.
    /// </summary>
    void Start()
    {
        DontDestroyOnLoad(this);
        instance = this;
    }

    public void ListFiles()
    {
        Debug.Log("ListFiles - start");
        DirectoryInfo info = new DirectoryInfo(Application.streamingAssetsPath);
        // Lists only top-level files, not subfolders.
        FileInfo[] fileInfo = info.GetFiles("*.*");

        foreach (FileInfo file in fileInfo)
        {
            Debug.Log(string.Format("size: {0} , file: {1}", file.Length, file.FullName));
        }
        Debug.Log("ListFiles - end");
    }

    public void ShowShare()
    {
        // The iOS link is used on every platform.
        string url = Constants.URL_IOS;
        string path = "file://" + Application.streamingAssetsPath + "/dd_img.jpeg";
        Share(Localization.Get("STR_SHARE_MESSAGE"), url, path);
    }



    public void Share(string message, string url = null, string filePath = null)
    {
       
    }
    

}
