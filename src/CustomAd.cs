using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The house ads: the list the server sends, their banner images (kept in the persistent path so
/// the banners can show before the server answers) and a panel that shows one of them.
/// </summary>
[System.Serializable]
public class CustomAd
{
    public MyAd[] ads;
    public Image panel; // Held under AdManager's object, so it is there in both scenes.

    private int current = -1;

    public void Load()
    {
        string saved = PlayerPrefs.GetString("CustomAds", string.Empty);
        if (saved.Length == 0)
            return;
        string[] lines = saved.Split('\n');
        ads = new MyAd[lines.Length];
        for (int i = 0; i < lines.Length; i++)
        {
            string[] fields = lines[i].Split('\t');
            ads[i] = new MyAd(fields[0], fields[1], fields[2]);
            if (File.Exists(ImagePath(ads[i])))
                ads[i].landscape = Graphic.TextureToSprite(Graphic.LoadTexture(ImagePath(ads[i])));
        }
    }

    public void Save()
    {
        string[] lines = new string[ads.Length];
        for (int i = 0; i < ads.Length; i++)
            lines[i] = ads[i].id + "\t" + ads[i].appId + "\t" + ads[i].url;
        PlayerPrefs.SetString("CustomAds", string.Join("\n", lines));
    }

    public IEnumerator DownloadAllAds()
    {
        MyAd[] list = ads;
        for (int i = 0; i < list.Length; i++)
        {
            WWW www = new WWW(Web.AdsFolder + list[i].appId + "/ad.png");
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(ImagePath(list[i]), www.bytes);
                list[i].landscape = Graphic.TextureToSprite(www.texture);
            }
            else
                Debug.Log("An error occurred while getting the ad image: " + www.error);
            www.Dispose();
        }
    }

    /// <summary>
    /// Shows the next ad that has its image and counts it under "CustomAdShown" + id.
    /// </summary>
    public void ShowAd()
    {
        for (int n = 0; n < ads.Length; n++)
        {
            current = (current + 1) % ads.Length;
            if (ads[current].landscape)
            {
                panel.sprite = ads[current].landscape;
                panel.gameObject.SetActive(true);
                PlayerPrefs.SetInt("CustomAdShown" + ads[current].id, PlayerPrefs.GetInt("CustomAdShown" + ads[current].id, 0) + 1);
                return;
            }
        }
    }

    static string ImagePath(MyAd ad)
    {
        return Path.Combine(Application.persistentDataPath, "Ad" + ad.id + ".png");
    }
}

[System.Serializable]
public class MyAd
{
    public string id, appId, url;
    public Sprite landscape;

    public MyAd(string id, string appId, string url)
    {
        this.id = id;
        this.appId = appId;
        this.url = url;
    }
}
