// Stand-in for the ad service (not rebuilt): it shows nothing and counts the requests.
public static class AdsManager
{
    public static int shown;
    public static void ShowAds() { shown++; }
}
