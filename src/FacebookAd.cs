using UnityEngine;

/// <summary>
/// Facebook Audience Network settings. The network's SDK is not part of the project, so it shows
/// nothing and AdManager falls back to the custom ad.
/// </summary>
[System.Serializable]
public class FacebookAd : IAd
{
    public string iosInterstitialID, androidInterstitialID;

    public override void Load()
    {
        enable = PlayerPrefs.GetInt("FacebookAdEnable", enable ? 1 : 0) == 1;
        iosInterstitialID = PlayerPrefs.GetString("FacebookIosInterstitialID", iosInterstitialID);
        androidInterstitialID = PlayerPrefs.GetString("FacebookAndroidInterstitialID", androidInterstitialID);
    }

    public override void Save()
    {
        PlayerPrefs.SetInt("FacebookAdEnable", enable ? 1 : 0);
        PlayerPrefs.SetString("FacebookIosInterstitialID", iosInterstitialID);
        PlayerPrefs.SetString("FacebookAndroidInterstitialID", androidInterstitialID);
    }
}
