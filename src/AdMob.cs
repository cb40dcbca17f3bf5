using UnityEngine;

/// <summary>
/// AdMob settings, one set of ids a platform. The network's SDK is not part of the project, so it
/// shows nothing and AdManager falls back to the custom ad.
/// </summary>
[System.Serializable]
public class AdMob : IAd
{
    public AdMobIDs android, ios;

    public override void Load()
    {
        enable = PlayerPrefs.GetInt("AdmobEnable", enable ? 1 : 0) == 1;
        android.Load("AdmobAndroid");
        ios.Load("AdmobIos");
    }

    public override void Save()
    {
        PlayerPrefs.SetInt("AdmobEnable", enable ? 1 : 0);
        android.Save("AdmobAndroid");
        ios.Save("AdmobIos");
    }
}

[System.Serializable]
public class AdMobIDs
{
    public string appID, rewardedID, interstitialID;

    public void Load(string key)
    {
        appID = PlayerPrefs.GetString(key + "AppID", appID);
        rewardedID = PlayerPrefs.GetString(key + "RewardedID", rewardedID);
        interstitialID = PlayerPrefs.GetString(key + "InterstitialID", interstitialID);
    }

    public void Save(string key)
    {
        PlayerPrefs.SetString(key + "AppID", appID);
        PlayerPrefs.SetString(key + "RewardedID", rewardedID);
        PlayerPrefs.SetString(key + "InterstitialID", interstitialID);
    }
}
