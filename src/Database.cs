/*
 * Keeps the app's lasting state. It loads a Database asset from Resources once, fills usage
 * counters, category lists and locked pictures from PlayerPrefs, and stores each picture as PNG
 * files under the persistent data path. Load drives startup: it parses categories before counting
 * pictures, and it picks a graphics factor that sets Picture's static sizes. Category slots 0, 2
 * and 3 are lists of (category, picture) pairs kept in PlayerPrefs, while the other slots count
 * their files on disk. GetPictureIndex maps a list entry back to its real picture. Counters stay
 * in fields until SaveStats writes them back.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class Database : ScriptableObject {

	/// <summary>
	/// Slot numbers for the first four categories. Bundled picture categories start at 4, which is
	/// where SavingDataToPersistentPath begins.
	/// </summary>
	public const int FAVORITE = 0, MYPHOTOS = 1, WORKING = 2, COMPLETE = 3;

	#region Variables
	public int id;
	public bool amazon;
	public bool checkUpdates;
	public bool deletePreviousVersion; // used for updating applications
	public string appID;
	public string _categories;
	public string _lockedPics;

	[HideInInspector]
	public Category[] categories;
	/// <summary>
	/// Parsed from _lockedPics by InitializeApplication as (category, picture) pairs.
	/// </summary>
	[HideInInspector]
	public List<Vector2Int> lockedPics;
	/// <summary>
	/// Holds one category number per display slot. Slots 0 to 3 stay fixed, and SetViewPosition
	/// reorders the rest.
	/// </summary>
	[HideInInspector]
	public List<int> viewPositions;

	public bool purchased, feedbacked;
	public bool firstOpened;
	public int gameOpened, iapClicked, mainOpened, imageClicked, imageOpened, recapViewed, photoImported;
	public int unityAdShown, admobAdShown, facebookAdShown;

	public static Database o;
	#endregion

	#region Core
	/// <summary>
	/// Returns true only on the call that loads the asset; later calls leave the existing instance
	/// alone.
	/// </summary>
	public static bool Initialize(){
		if (o == null) {
			o = Resources.Load("Database", typeof(Database)) as Database;
			o.Load ();
			return true;
		}
		return false;
	}

	public void Load(){
		// Local stats
		id = PlayerPrefs.GetInt ("ID", 0);
		purchased = PlayerPrefs.GetInt ("Purchased", 0) == 1;
		feedbacked = PlayerPrefs.GetInt ("Feedbacked", 0) == 1;
		gameOpened = PlayerPrefs.GetInt ("GameOpened", 0);
		iapClicked = PlayerPrefs.GetInt ("IapClicked", 0);
		mainOpened = PlayerPrefs.GetInt ("MainOpened", 0);
		imageClicked = PlayerPrefs.GetInt ("ImageClicked", 0);
		imageOpened = PlayerPrefs.GetInt ("ImageOpened", 0);
		recapViewed = PlayerPrefs.GetInt ("RecapViewed", 0);
		photoImported = PlayerPrefs.GetInt ("PhotoImported", 0);
		unityAdShown = PlayerPrefs.GetInt ("UnityAdShown", 0);
		admobAdShown = PlayerPrefs.GetInt ("AdmobAdShown", 0);
		facebookAdShown = PlayerPrefs.GetInt ("FacebookAdShown", 0);

		// gameOpened is read before it is incremented at the end of Load, so only a launch with a
		// stored count of 0 counts as first.
		firstOpened = gameOpened == 0;

		// Takes the third dot-separated part of the bundle identifier, so "x.y.z" gives "z". The
		// identifier needs at least three parts.
		appID = Application.identifier.Split (new char[]{'.'}) [2];

		// Must run before SetPicturesCount, which indexes the categories array built here.
		InitializeApplication ();



		AdManager.o.Load ();
		Web.ImagesFolder = Web.ImagesFolder + appID + "/pictures/";
		NotificationUI.o.CheckNotificationsFromServer ();
		Purchaser.kUnlockAllAppleNonConsumable = "com.ralnonia." + appID + ".unlockall";
		Purchaser.kUnlockAllGooglePlayNonConsumable = "com.ralnonia." + appID + ".unlockall";
		Purchaser.o.InitializePurchasing ();

		if (firstOpened) {
			NotificationUI.o.AddToShowQueue (new Notification (-1, "While we're getting things ready for you.", "Wait..."));
		}

		if (deletePreviousVersion) {
			// The stored version defaults to the current one, so a fresh install with no saved
			// version never deletes anything.
			if (PlayerPrefs.GetString ("ApplicationVersion", Application.version) != Application.version) {
				DeleteAllProgress ();
				firstOpened = true;
				NotificationUI.o.AddToShowQueue (new Notification (-1, "While we're getting things ready for you.", "Wait..."));
				NotificationUI.o.AddToShowQueue (new Notification (0, "As all our pictures are changed. We are sorry that your previous progress is lost.", "Warning"));
			}
			PlayerPrefs.SetString ("ApplicationVersion", Application.version);
		}

		// On a first launch the factor comes from RAM. Otherwise the saved "ResoultionFactor"
		// wins, with 6 when nothing is saved.
		int fact = GetResolutionAccordingToRAM ();

		if (firstOpened) {
			if (fact <= 4) {
				string state = fact == 4 ? "normal" : fact == 3 ? "average" : fact == 2 ? "low" : "very low";
				NotificationUI.o.AddToShowQueue (new Notification (0, "App graphics set to " + state + " according to device's ram.", "Warning"));
			}
		} else {
			fact = PlayerPrefs.GetInt ("ResoultionFactor", 6);
		}

		SetAppResolution (fact);


		// Also fills the view positions, one entry per category.
		SetPicturesCount ();

		NotificationUI.o.DecrementFeedbackCounter ();
		// Only the field changes here; SaveStats persists it.
		gameOpened++;

	}

	/// <summary>
	/// systemMemorySize is in megabytes. For example, 2048 is above 2000 but not above 2500, so the
	/// factor is 4.
	/// </summary>
	public int GetResolutionAccordingToRAM () {
		int ram = SystemInfo.systemMemorySize;
		if (ram > 3000) {
			return 6;
		} else if (ram > 2500) {
			return 5;
		} else if (ram > 2000) {
			return 4;
		} else if (ram > 1500) {
			return 3;
		} else if (ram > 1000) {
			return 2;
		} else {
			return 1;
		}
	}

	/// <summary>
	/// Builds sections split by '#'. The first holds the counters. The second holds one
	/// "id-shown-clicked" entry per custom ad. After that come one section each for favorite,
	/// working and complete, with "cat|pic" entries. Working entries also carry "|progress", the
	/// percentage saved by Game.Save cut to an int, so 37.8 becomes 37.
	/// </summary>
	public string ToStatsString(){
		string data = gameOpened + "," + mainOpened + "," + imageClicked + "," + imageOpened + "," + recapViewed + "," + photoImported + "," + iapClicked + "," + purchased.ToString() + "," + feedbacked.ToString() + "," + unityAdShown + "," + admobAdShown + "," + facebookAdShown + "#";
		for (int i = 0; i < AdManager.o.customAd.ads.Length; i++) {
			data += AdManager.o.customAd.ads[i].id + "-" + PlayerPrefs.GetInt ("CustomAdShown" + AdManager.o.customAd.ads [i].id, 0) + "-" + PlayerPrefs.GetInt ("CustomAdClicked" + AdManager.o.customAd.ads [i].id, 0) + (i < AdManager.o.customAd.ads.Length - 1 ? "," : string.Empty);
		}

		// MYPHOTOS is left out of the stats string.
		for (int i = 0; i < 4; i++) {
			if (i == FAVORITE || i == WORKING || i == COMPLETE) {
				data += "#";
				for (int j = 0; j < categories[i].indexes.Count; j++) {
					data += (j > 0 ? "," : string.Empty) + categories[i].indexes[j].x + "|" + categories[i].indexes[j].y + (i == WORKING ? "|" + (int)PlayerPrefs.GetFloat (categories[i].indexes[j].x + "-" + categories[i].indexes[j].y + "progress", 0) : string.Empty);
				}
			}
		}

		return data;
	}
	#endregion

	#region Pictures
	/// <summary>
	/// Reads the colored copy ("c.png") for the numbers as given, without list mapping.
	/// </summary>
	public Sprite GetSourceImage(int catNo, int picNo){
		
		Texture2D texture = Graphic.LoadTexture (Path.Combine (Application.persistentDataPath , catNo + "-" + picNo + "c.png"));
		return Graphic.TextureToSprite (texture);
	}

	/// <summary>
	/// Converts a list slot and position to the real picture first. Returns null when no working
	/// copy exists yet.
	/// </summary>
	public Sprite GetWorkingImage(int catNo, int picNo){
		GetPictureIndex (ref catNo, ref picNo);
		string file = Path.Combine (Application.persistentDataPath, catNo + "-" + picNo);
		if (File.Exists (file + ".png")) {
			Texture2D texture = Graphic.LoadTexture (file + ".png");
			return Graphic.TextureToSprite (texture);
		} else {
			return null;
		}
	}

	// This function saves source image in persistent path as 2 copies, colored and grayscaled; the grayscaled copy stores progress during game play
	public void SaveSourceImage(Texture2D texture, int catNo, int picNo, bool resize = false, bool overwrite = false){
		// Both copies share this base name: "c.png" is the colored source and ".png" is the
		// grayscale working copy. An existing colored copy skips all writing unless overwrite is
		// set.
		string file = Path.Combine (Application.persistentDataPath, catNo + "-" + picNo);
		if (overwrite || !File.Exists (file + "c.png")) {
			File.WriteAllBytes (file + "c.png", texture.EncodeToPNG());
			File.WriteAllBytes (file + ".png", texture.EncodeToPNG());

			if (resize) {
				// Each copy is read back from disk after the raw write, then resized to
				// Picture.IMAGE_PIXELS. The working copy is also turned to grayscale.
				File.WriteAllBytes (file + "c.png", Graphic.ResizeTexture (Graphic.LoadTexture (file + "c.png"), Picture.IMAGE_PIXELS).EncodeToPNG ());
				File.WriteAllBytes (file + ".png", Graphic.GrayScaleTexture (Graphic.ResizeTexture(Graphic.LoadTexture (file + ".png"), Picture.IMAGE_PIXELS)).EncodeToPNG ());
			} else {
				File.WriteAllBytes (file + ".png", Graphic.GrayScaleTexture (Graphic.LoadTexture (file + ".png")).EncodeToPNG ());
			}
		}
	}

	public void SaveWorkingImage(Texture2D texture, int catNo, int picNo){
		string file = Path.Combine (Application.persistentDataPath, catNo + "-" + picNo + ".png");
		File.WriteAllBytes (file, texture.EncodeToPNG());
	}

	/// <summary>
	/// Counts colored copies from picture 0 upward and stops at the first missing number, so a gap
	/// hides every picture after it.
	/// </summary>
	public int GetPicturesCount(int catNo){
		int picNo = 0;
		while (File.Exists (Path.Combine (Application.persistentDataPath , catNo + "-" + picNo + "c.png"))) {
			picNo++;
		}
		return picNo;
	}

	/// <summary>
	/// Only list slots are remapped, and there picNo is a position in that list. If
	/// categories[2].indexes[1] is (5,7), the result is catNo 5, picNo 7. Other categories pass
	/// through unchanged.
	/// </summary>
	public void GetPictureIndex(ref int catNo, ref int picNo){
		if (catNo == FAVORITE || catNo == WORKING || catNo == COMPLETE) {
			int cat = catNo;
			catNo = categories[cat].indexes[picNo].x;
			picNo = categories[cat].indexes[picNo].y;
		}
	}

	/// <summary>
	/// Adding a pair that is already listed, or removing one that is not, returns early and writes
	/// nothing.
	/// </summary>
	public void AddOrRemovePicture(int category, int catNo, int picNo, bool add){

		if (add) {
			if (!categories [category].indexes.Contains (new Vector2Int (catNo, picNo))) {
				categories [category].indexes.Add (new Vector2Int (catNo, picNo));
			} else
				return;
		} else {
			if (categories [category].indexes.Contains (new Vector2Int (catNo, picNo))) {
				categories [category].indexes.Remove (new Vector2Int (catNo, picNo));
			} else
				return;
		}

		// Rewrites every entry from position 0, because a removal shifts the later ones down. Keys
		// past the new count stay in PlayerPrefs but are not read, since readers stop at
		// PicturesCount.
		for (int i = 0; i < categories [category].indexes.Count; i++) {
			PlayerPrefs.SetInt (category + "PictureCatNo" + i, categories [category].indexes [i].x);
			PlayerPrefs.SetInt (category + "PicturePicNo" + i, categories [category].indexes [i].y);
		}

		categories [category].picsCount = categories [category].indexes.Count;
		PlayerPrefs.SetInt (category + "PicturesCount", categories [category].indexes.Count);

	}

	/// <summary>
	/// List slots reload their pairs from PlayerPrefs. Every other category, MYPHOTOS included,
	/// counts its files on disk.
	/// </summary>
	public void SetPicturesCount(){
		viewPositions.Clear ();
		for (int i = 0; i < categories.Length; i++) {
			
			if (i == FAVORITE || i == WORKING || i == COMPLETE) {
				categories [i].indexes.Clear ();
				categories [i].picsCount = PlayerPrefs.GetInt (i + "PicturesCount", 0);
				for (int j = 0; j < categories[i].picsCount; j++) {
					// A missing entry defaults to category 4, picture 0.
					categories [i].indexes.Add (new Vector2Int(PlayerPrefs.GetInt (i + "PictureCatNo" + j, 4), PlayerPrefs.GetInt (i + "PicturePicNo" + j, 0)));
				}
			} else {
				categories [i].picsCount = GetPicturesCount (i);
			}

			// With nothing saved, each slot shows its own category, so the order is 0, 1, 2 and so
			// on.
			viewPositions.Add (PlayerPrefs.GetInt (i + "ViewPosition", i));
		}
	}

	/// <summary>
	/// Moves a category to slot 4, the first place after the four fixed list slots. For example,
	/// [0,1,2,3,4,5,6] with catNo 6 becomes [0,1,2,3,6,4,5]. Only slots 4 onward are saved.
	/// </summary>
	public void SetViewPosition(int catNo){
		if (catNo < 4)
			return;
		viewPositions.Remove (catNo);
		viewPositions.Insert (4, catNo);

		for (int i = 4; i < viewPositions.Count; i++) {
			PlayerPrefs.SetInt (i + "ViewPosition", viewPositions[i]);
		}
	}

	public void SavingDataToPersistentPath(){
		for (int i = 4; i < categories.Length; i++) {
			// Resources.Load returns null once "Pictures/i-j" does not exist, and the bool cast
			// turns that into false, which ends the loop for that category. Existing copies are
			// kept because overwrite is false.
			for (int j = 0; (bool)Resources.Load("Pictures/" + i + "-" + j); j++) {
				SaveSourceImage (Resources.Load<Sprite> ("Pictures/" + i + "-" + j).texture, i, j, true, false);
			}
		}
		SetPicturesCount ();
		CreateMaskAndPortions ();
	}

	public void CreateMaskAndPortions(){
		string file = Path.Combine (Application.persistentDataPath, "Mask.png");
		// The mask is rebuilt when its width no longer matches the current IMAGE_PIXELS *
		// MASK_UNIT. That happens after SetAppResolution changes the sizes.
		if (!File.Exists (file) || Graphic.LoadTexture (file).width != Picture.IMAGE_PIXELS * Picture.MASK_UNIT) {
			File.WriteAllBytes (file, Graphic.ResizeTexture (Resources.Load<Sprite> ("Images/Mask").texture, Picture.IMAGE_PIXELS * Picture.MASK_UNIT).EncodeToPNG ());
		}

		// Only the last portion file is checked. When it is missing or the wrong size, every
		// portion file is rewritten.
		file = Path.Combine (Application.persistentDataPath, "Portion" + (Picture.PORTION_DIVS - 1) + "," + (Picture.PORTION_DIVS - 1) + ".png");
		if (!File.Exists (file) || Graphic.LoadTexture (file).width != Picture.BOX_SIZE * Picture.PORTION_SIZE) {
			for (int i = 0; i < Picture.PORTION_DIVS; i++) {
				for (int j = 0; j < Picture.PORTION_DIVS; j++) {
					file = Path.Combine (Application.persistentDataPath, "Portion" + i + "," + j + ".png");
					File.WriteAllBytes (file, Graphic.ResizeTexture (Resources.Load<Sprite> ("Images/Portion").texture, Picture.BOX_SIZE * Picture.PORTION_SIZE).EncodeToPNG ());
				}
			}
		}
	}

	public void DeleteAllProgress(){
		// Scans categories from 1 upward, and within each one scans pictures from 0 until the
		// first missing working copy. The bound i starts at 1, rises by one per deleted picture
		// and is raised to at least 4. So categories 1 to 4 are always visited, and later ones
		// only while deletions keep raising the bound.
		for (int i = 1, j = 1; j <= i; j++) {
			for (int k = 1, l = 0; l < k; l++) {
				if (File.Exists (Path.Combine (Application.persistentDataPath, j + "-" + l + ".png"))) {
					File.Delete (Path.Combine (Application.persistentDataPath, j + "-" + l + ".png"));
					File.Delete (Path.Combine (Application.persistentDataPath, j + "-" + l + "c.png"));
					PlayerPrefs.SetString (j + "-" + l + "coloringorder", string.Empty);
					// Resets every rewarded-ad color pick to -999, which Game.LoadAds treats as
					// not yet picked.
					for (int m = 0; m < Game.noOfAds; m++) {
						PlayerPrefs.SetInt (j + "-" + l + "colorAdNo" + m, -999);
					}
					i++;
					k++;
				}
			}
			if (i < 4)
				i = 4;
		}
		for (int i = 0; i < Picture.PORTION_DIVS; i++) {
			for (int j = 0; j < Picture.PORTION_DIVS; j++) {
				if (File.Exists (Path.Combine (Application.persistentDataPath, "Portion" + i + "," + j + ".png")))
					File.Delete (Path.Combine (Application.persistentDataPath, "Portion" + i + "," + j + ".png"));
			}
		}
		// Empties the favorite, my photos, working and complete lists by setting their counts to
		// zero.
		for (int i = 0; i < 4; i++) {
			PlayerPrefs.SetInt (i + "PicturesCount", 0);
		}
		Debug.Log ("All Progress Deleted. Application Version : " + Application.version);
	}
		
	public void SetAppResolution(int factor){

		/** Factor 6 300(20) **/
		/** Factor 5 250(25) **/
		/** Factor 4 200(20) **/
		/** Factor 3 150(25) **/
		/** Factor 2 100(20) **/
		/** Factor 1 75(25) **/


		switch (factor) {
		case 6:
			Picture.IMAGE_PIXELS = 300;
			Picture.PORTION_SIZE = 20;
			break;
		case 5:
			Picture.IMAGE_PIXELS = 250;
			Picture.PORTION_SIZE = 25;
			break;
		case 4:
			Picture.IMAGE_PIXELS = 200;
			Picture.PORTION_SIZE = 20;
			break;
		case 3:
			Picture.IMAGE_PIXELS = 150;
			Picture.PORTION_SIZE = 25;
			break;
		case 2:
			Picture.IMAGE_PIXELS = 100;
			Picture.PORTION_SIZE = 20;
			break;
		case 1:
			Picture.IMAGE_PIXELS = 75;
			Picture.PORTION_SIZE = 25;
			break;
		}
			
		// Gives the portions per side: 300/20 is 15, 250/25 is 10, 200/20 is 10, 150/25 is 6,
		// 100/20 is 5 and 75/25 is 3. A factor outside 1 to 6 keeps the previous sizes.
		Picture.PORTION_DIVS = Picture.IMAGE_PIXELS / Picture.PORTION_SIZE;

		PlayerPrefs.SetInt ("ResoultionFactor", factor);

		for (int i = 0; i < MainUI.o.resolutionModes.childCount; i++) {
			MainUI.o.resolutionModes.GetChild (i).GetComponent<UnityEngine.UI.Text> ().fontStyle = FontStyle.Normal;
		}

		// The children of resolutionModes are ordered by factor, so factor 1 is child 0.
		MainUI.o.resolutionModes.GetChild (factor - 1).GetComponent<UnityEngine.UI.Text> ().fontStyle = FontStyle.Bold;
	}
	#endregion

	#region App
	// Initialize categories and lockedPics from string
	public void InitializeApplication(){
		// Values saved in PlayerPrefs take precedence over the asset's serialized strings.
		_categories = PlayerPrefs.GetString ("Categories", _categories);
		_lockedPics = PlayerPrefs.GetString ("lockedPics", _lockedPics);
		// Initialize Categories
		string[] _cats = _categories.Split (new char[]{ ',' });
		categories = new Category[_cats.Length];
		for (int i = 0; i < categories.Length; i++) {
			categories [i] = new Category (_cats [i]);
		}

		// Initialize Locked Pics
		string[] _lPics = _lockedPics.Split (new char[]{ ',' });
		lockedPics.Clear ();
		for (int i = 0; i < _lPics.Length; i++) {
			// Each comma-separated item is "category-picture", so "4-2,5-0" gives (4,2) and (5,0).
			lockedPics.Add (new Vector2Int (int.Parse (_lPics [i].Split (new char[]{ '-' }) [0]), int.Parse (_lPics [i].Split (new char[]{ '-' }) [1])));
		}
	}


	// Saving data on playerprefs
	public void SaveApplication(){
		// Only the raw strings are saved; changes made to the categories array are not part of
		// them.
		PlayerPrefs.SetString ("Categories", _categories);
		PlayerPrefs.SetString ("lockedPics", _lockedPics);
	}

	/// <summary>
	/// ID, Purchased and Feedbacked are read in Load but not written here. Web.SetData runs after
	/// the counters are stored.
	/// </summary>
	public void SaveStats(){
		PlayerPrefs.SetInt ("GameOpened", gameOpened);
		PlayerPrefs.SetInt ("IapClicked", iapClicked);
		PlayerPrefs.SetInt ("MainOpened", mainOpened);
		PlayerPrefs.SetInt ("ImageClicked", imageClicked);
		PlayerPrefs.SetInt ("ImageOpened", imageOpened);
		PlayerPrefs.SetInt ("RecapViewed", recapViewed);
		PlayerPrefs.SetInt ("PhotoImported", photoImported);
		PlayerPrefs.SetInt ("UnityAdShown", unityAdShown);
		PlayerPrefs.SetInt ("AdmobAdShown", admobAdShown);
		PlayerPrefs.SetInt ("FacebookAdShown", facebookAdShown);
		Web.SetData();
	}
	#endregion

}

[System.Serializable]
public class Category{
	public string title;
	/// <summary>
	/// Holds a list length for slots 0, 2 and 3, and a file count for the other slots.
	/// </summary>
	public int picsCount;
	public List<Vector2Int> indexes = new List<Vector2Int>();

	public Category(string _title){
		title = _title;
	}
}
