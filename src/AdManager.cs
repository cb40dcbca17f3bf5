/*
 * Routes ad requests through one persistent instance that loads each provider's settings, keeps a
 * list of the enabled providers and asks them in order to show an ad. Load must run first because
 * it fills that list; the Web.ManageAds callback then rebuilds the list, saves settings and starts
 * the custom ad downloads. When no provider shows an ad, the list is rebuilt and the custom ad is
 * shown instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type) { }
}

public class AdManager : MonoBehaviour
{
    public UnityAd unity;
    public AdMob admob;
    public FacebookAd facebook;
    public CustomAd customAd;

    public static AdManager o;

    private List<IAd> adList = new List<IAd>();

    private void Awake()
    {
        if (o == null)
        {
            o = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            // Destroy(this) removes only this component from a duplicate, so the first instance
            // stays the only one in o.
            Destroy(this);
        }
    }

    public void Load()
    {
        unity.Load();
        admob.Load();
        facebook.Load();
        customAd.Load();

        Initialize();
        StartCoroutine(Web.ManageAds((bool flag) =>
        {
            Initialize();
            Save();

            StartCoroutine(customAd.DownloadAllAds());
        }, 2));
    }

    public void Initialize()
    {
        // The list is cleared before refilling so that repeated calls do not add a provider twice.
        adList.Clear();

        if (unity.enable)
        { adList.Add(unity); }

        if (admob.enable)
        { adList.Add(admob); }

        if (facebook.enable)
        { adList.Add(facebook); }

        for (int i = 0; i < adList.Count; i++)
        { adList[i].Initialize(); }
    }

    public void ShowInterstitial()
    {
        bool flag = false;
        for (int i = 0; i < adList.Count; i++)
        {
            if (adList[i].ShowInterstitial())
            {
                // Moves the provider that showed an ad to the end so the next request tries the
                // others first: for [unity, admob, facebook], admob succeeding gives [unity,
                // facebook, admob].
                adList.Add(adList[i]);
                adList.RemoveAt(i);

                flag = true;
                break;
            }
        }

        if (!flag)
        {
            Initialize();
            customAd.ShowAd();
        }

        OnRewarded();
    }

    public void ShowRewarded()
    {
        bool flag = false;
        for (int i = 0; i < adList.Count; i++)
        {
            if (adList[i].ShowRewarded())
            {
                adList.Add(adList[i]);
                adList.RemoveAt(i);

                flag = true;
                break;
            }
        }

        if (!flag)
        {
            Initialize();
            customAd.ShowAd();

            // The reward is granted here only on the fallback path.
            OnRewarded();
        }
    }

    public void OnRewarded()
    {
        // Scene index 0 sends the reward to PictureUI; every other scene sends it to Game.
        if (Application.loadedLevel == 0)
        { PictureUI.o.OnRewarded(); }
        else
        { Game.o.OnRewarded(); }
    }

    public void Save()
    {
        unity.Save();
        admob.Save();
        facebook.Save();
        customAd.Save();

        Database.o.SaveApplication();
    }
}

[Serializable]
public class IAd
{
    public bool enable;

    public virtual void Initialize()
    {
    }

    public virtual bool ShowInterstitial()
    {
        return false;
    }

    public virtual bool ShowRewarded()
    {
        return false;
    }

    public virtual void Load()
    {
    }

    public virtual void Save()
    {
    }
}
