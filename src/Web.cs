/*
 * Talks to the game's backend over HTTP with Unity's WWW and WWWForm: registration with geoplugin
 * location data, update and ad configuration checks, a player list with positions and points,
 * stats upload, feedback, notifications and image downloads. Every request except DownloadImage
 * posts appId from Database.o, and JSON replies are read with LitJson. Coroutine methods must run
 * under StartCoroutine and call back only after the reply arrives; SetData, DeleteInfo and
 * ViewNotification start a request and return without reading any reply. An empty body or the text
 * null counts as no data.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System;

public class Web
{	
	public const string GetDataUrl = "http://ralnonia.example/projects/colorbynumber/get_data.php?";
	public const string SetDataUrl = "http://ralnonia.example/projects/colorbynumber/set_data.php?";
	public const string RegisterUrl = "http://ralnonia.example/projects/colorbynumber/register.php?";
	public const string DeleteInfoUrl = "http://ralnonia.example/projects/colorbynumber/delete_info.php?";
	public const string CheckUpdatesUrl = "http://ralnonia.example/projects/colorbynumber/check_updates.php?";
	public const string SendFeedbackUrl = "http://ralnonia.example/general/notification/send_feedback.php?";
	public const string GetNotificationUrl = "http://ralnonia.example/general/notification/get_notification.php?";
	public const string ViewNotificationUrl = "http://ralnonia.example/general/notification/view_notification.php?";
	public const string AdManagerUrl = "http://ralnonia.example/general/ad/check_ads.php?";
	
	/// <summary>
	/// Geolocation lookup whose JSON supplies the country and address fields sent by Register.
	/// </summary>
	public const string GetCountryName = "http://geoplugin.net/json.gp";

	public static string AdsFolder = "http://ralnonia.example/projects/";	
	public static string ImagesFolder = "http://ralnonia.example/projects/";
	
	public static IEnumerator Register(Action<int,string,string> callback)
	{			
		WWW www = new WWW(GetCountryName);
		yield return www;

		string country = string.Empty;
		string address = string.Empty;

		// Country and address stay empty strings when the lookup returns nothing.
		if(!string.IsNullOrEmpty(www.text) && www.text != "null")
		{
			JsonData geo_data = JsonMapper.ToObject(www.text);         


			country = geo_data["geoplugin_countryName"].ToString();

			// Joins city, region name, region, country code and continent code with commas.
			address = geo_data["geoplugin_city"].ToString() + "," +  geo_data["geoplugin_regionName"].ToString() + "," + 
					 geo_data["geoplugin_region"].ToString() + "," + geo_data["geoplugin_countryCode"].ToString() + "," +
					  geo_data["geoplugin_continentCode"].ToString();
		}

		WWWForm form = new WWWForm();
		
		form.AddField("appId",Database.o.appID);
		form.AddField("os",SystemInfo.operatingSystem);
		form.AddField("ram",SystemInfo.systemMemorySize.ToString());
		form.AddField("version",Application.version);
		form.AddField("country",country);
		form.AddField("address",address);
		// Reports Amazon when Database.o.amazon is set, otherwise the RuntimePlatform name.
		form.AddField("platform",Database.o.amazon ? "Amazon" : Application.platform.ToString());
		form.AddField("language",Application.systemLanguage.ToString());
		form.AddField("deviceId",SystemInfo.deviceUniqueIdentifier);
		form.AddField("deviceName",SystemInfo.deviceName);
		form.AddField("deviceModel",SystemInfo.deviceModel.ToString());

		// The second request posts the collected form to the register endpoint, whose JSON reply
		// carries the new id.
		www = new WWW(RegisterUrl,form);
		yield return www;

		Debug.Log("Registered - Country " + country + " - " + address + ", " + www.text + ", " + www.error);

		if(!string.IsNullOrEmpty(www.text) && www.text != "null")
		{
			JsonData jsonValue = JsonMapper.ToObject(www.text);

			// The callback gets an int id plus raw categories and locked strings; on an empty or
			// null reply it is never called.
			if(jsonValue.Count > 0)
			{
				callback(int.Parse(jsonValue["id"].ToString()), jsonValue["categories"].ToString(),jsonValue["locked"].ToString());
			}
		}
	}

	public static IEnumerator CheckUpdates(Action<string[]> callback, int seconds = 0)
	{	
		yield return new WaitForSeconds(seconds);
		WWWForm form = new WWWForm();    
     	form.AddField("appId",Database.o.appID);         
        WWW www = new WWW(CheckUpdatesUrl,form);

        yield return www;

        Debug.Log("CheckUpdates..." + www.error);

        if(!string.IsNullOrEmpty(www.text) && www.text != "null")
        {
        	JsonData jsonValue = JsonMapper.ToObject(www.text);

			if(jsonValue.Count > 0)
			{
				string[] updateID = new string[jsonValue.Count];

				// Expects a JSON array, each element becoming one string; the callback fires only
				// for a non-empty array.
				for(int i = 0; i < jsonValue.Count; i++)
				{
					updateID[i] = jsonValue[i].ToString();
				}
				
				callback(updateID);
			}
        }
	}

	/// <summary>
	/// Calls back with (players, true) for a parsed list, (empty array, true) for an empty list,
	/// and (null, false) when the body is empty or the text null.
	/// </summary>
	public static IEnumerator GetData(Action<PlayerObj[],bool> callback)
	{
		WWWForm form = new WWWForm();    
     	form.AddField("id",Database.o.id);
     	form.AddField("appId",Database.o.appID);         
        WWW www = new WWW(GetDataUrl,form);

        yield return www;

        Debug.Log(www.text);

        if(!string.IsNullOrEmpty(www.text) && www.text != "null")
        {
        	JsonData jsonValue = JsonMapper.ToObject(www.text);

			if(jsonValue.Count > 0)
			{
				PlayerObj[] players = new PlayerObj[jsonValue.Count];

				for(int i = 0; i < jsonValue.Count; i++)
				{
					players[i] = new PlayerObj();
					players[i].position = int.Parse(jsonValue[i]["position"].ToString());
					players[i].id = int.Parse(jsonValue[i]["id"].ToString());
					// Country codes are stored lowercased.
					players[i].countryCode = jsonValue[i]["countryCode"].ToString().ToLower();
					players[i].name = jsonValue[i]["name"].ToString();
					players[i].points = float.Parse(jsonValue[i]["points"].ToString());
				}
				
				callback(players,true);
			}
			else
				callback(new PlayerObj[0],true);
        }
        else
        {
        	callback(null,false);
        }
	}

	/// <summary>
	/// Creating the WWW starts the POST; the method returns at once and the reply is never read.
	/// </summary>
	public static void SetData()
	{
		WWWForm form = new WWWForm();    
     	form.AddField("id",Database.o.id);
     	form.AddField("appId",Database.o.appID);  
     	form.AddField("stats",Database.o.ToStatsString());      

        WWW www = new WWW(SetDataUrl,form);
	}	

	/// <summary>
	/// Same fire-and-forget pattern as SetData, logging only the id.
	/// </summary>
	public static void DeleteInfo()
	{
		WWWForm form = new WWWForm();    
     	form.AddField("id",Database.o.id);
		form.AddField("appId",Database.o.appID);  

        WWW www = new WWW(DeleteInfoUrl,form);
     	Debug.Log("DeleteInfo " + Database.o.id);
	}

	public static IEnumerator SendFeedback(string feedback,Action<bool> callback)
	{
		WWWForm form = new WWWForm();    
     	form.AddField("id",Database.o.id);
		form.AddField("appId",Database.o.appID);  
     	form.AddField("feedback",feedback); 

        WWW www = new WWW(SendFeedbackUrl,form);
		yield return www;	

		Debug.Log("feedback" + www.text + www.error);

		// Success means the body is exactly done; anything else, an error included, reports false.
		callback(!string.IsNullOrEmpty(www.text) && www.text == "done"); 
	}

	public static IEnumerator GetNotifications(int seconds)
	{
		yield return new WaitForSeconds(seconds);
		WWWForm form = new WWWForm();    
     	form.AddField("id",Database.o.id);
     	form.AddField("appId",Database.o.appID);

        WWW www = new WWW(GetNotificationUrl,form);
		yield return www;	

		Debug.Log("GetNotification " + www.text);

		if(!string.IsNullOrEmpty(www.text) && www.text != "null")
		{
			JsonData jsonValue = JsonMapper.ToObject(www.text);

			for(int i = 0; i < jsonValue.Count; i++)
			{				
				int type = int.Parse(jsonValue[i]["type"].ToString());
				// Type 1 is queued as NewsFeed and any other type as Reply, each through
				// NotificationUI.o.
				NotificationUI.o.AddToShowQueue(new Notification(type,jsonValue[i]["message"].ToString(),type == 1 ? "NewsFeed" : "Reply"));
			}
		}
	}

	public static void ViewNotification(int type)
	{
		WWWForm form = new WWWForm();    
     	form.AddField("id",Database.o.id);
     	form.AddField("appId",Database.o.appID);
     	form.AddField("type",type);  

        // The request starts on construction and its result is discarded.
        new WWW(ViewNotificationUrl,form);
	}	

	

	public static IEnumerator DownloadImage(string imgUrl,Action<Sprite> callback) 
	{
		// Spaces become %20; other characters pass through unchanged.
		WWW www = new WWW(imgUrl.Replace(" ","%20"));
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
		    Texture2D tex = www.texture;

		    // The sprite covers the whole texture with its pivot at the centre; on error only a
		    // log line is written and the callback is skipped.
		    callback(Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),new Vector2(0.5f,0.5f)));
		}
		else
		    Debug.Log(ImagesFolder + imgUrl + "---" + string.Format("An error occurred while getting the image: {0}", www.error));
	}

	public static IEnumerator ManageAds(Action<bool> callback, int seconds = 0)
	{
		yield return new WaitForSeconds(seconds);
		WWWForm form = new WWWForm();    
     	form.AddField("appId",Database.o.appID);         
        WWW www = new WWW(AdManagerUrl,form);

        yield return www;

        Debug.Log("CheckAds..." + www.error);

        // Contains rejects any reply with null anywhere in its text, not only the bare word.
        if(!string.IsNullOrEmpty(www.text) && !www.text.Contains("null"))
        {
        	JsonData jsonValue = JsonMapper.ToObject(www.text);

			if(jsonValue.Count > 0)
			{
				// Element 0 holds the network switches and IDs; a value of 1 enables a network and
				// anything else disables it.
				AdManager.o.unity.enable = int.Parse(jsonValue[0]["unity"].ToString()) == 1;
				AdManager.o.admob.enable = int.Parse(jsonValue[0]["admob"].ToString()) == 1;
				AdManager.o.facebook.enable = int.Parse(jsonValue[0]["facebook"].ToString()) == 1;
				
				AdManager.o.unity.appleID = jsonValue[0]["unityAdAppleId"].ToString();
				AdManager.o.unity.androidID = jsonValue[0]["unityAdAndroidId"].ToString();
				
				AdManager.o.admob.android.appID = jsonValue[0]["admobAppId"].ToString();

				AdManager.o.admob.ios.rewardedID = jsonValue[0]["admobIosRewardedId"].ToString();
				AdManager.o.admob.ios.interstitialID = jsonValue[0]["admobIosInterstitialId"].ToString();
				AdManager.o.admob.android.rewardedID = jsonValue[0]["admobAndroidRewardedId"].ToString();
				AdManager.o.admob.android.interstitialID = jsonValue[0]["admobAndroidInterstitialId"].ToString();

				AdManager.o.facebook.iosInterstitialID = jsonValue[0]["facebookIosInterstitialId"].ToString();
				AdManager.o.facebook.androidInterstitialID = jsonValue[0]["facebookAndroidInterstitialId"].ToString();

				// The remaining elements become custom ads, so a three-element reply yields two
				// MyAd entries.
				AdManager.o.customAd.ads = new MyAd[jsonValue.Count - 1];

				for(int i = 1;i < jsonValue.Count; i++)
				{
					
					AdManager.o.customAd.ads[i-1] = new MyAd(jsonValue[i]["id"].ToString(), 
													jsonValue[i]["appId"].ToString(),
													jsonValue[i]["url"].ToString());
				}				
			}
        }

        // Fires with true whether or not the reply was applied.
        callback(true);
	}

}

/// <summary>
/// One player row from GetData's reply.
/// </summary>
public class PlayerObj
{
	public int id;
	public int position;
	public float points;
	public string name;
	public string countryCode;
}
