using UnityEngine;

/// <summary>
/// Unity Ads settings. The network's SDK is not part of the project, so it shows nothing and
/// AdManager falls back to the custom ad.
/// </summary>
[System.Serializable]
public class UnityAd : IAd
{
    public string appleID, androidID;

    public override void Load()
    {
        enable = PlayerPrefs.GetInt("UnityAdEnable", enable ? 1 : 0) == 1;
        appleID = PlayerPrefs.GetString("UnityAdAppleID", appleID);
        androidID = PlayerPrefs.GetString("UnityAdAndroidID", androidID);
    }

    public override void Save()
    {
        PlayerPrefs.SetInt("UnityAdEnable", enable ? 1 : 0);
        PlayerPrefs.SetString("UnityAdAppleID", appleID);
        PlayerPrefs.SetString("UnityAdAndroidID", androidID);
    }
}
