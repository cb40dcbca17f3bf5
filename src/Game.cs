using UnityEngine;

public class Game : MonoBehaviour {

	public static bool mute;
	public static int categoryNo = 4; // Current category
	public static int pictureNo; // Current picture in the category
	public int clipNo;
	public static int noOfAds = 4; // Number of colors that can be unlocked by watching an ad
	public int selectedAd; // Color selected for a rewarded ad

	public Tutorial tutorial;

	public AudioSource audio; // Player for game play music
	public SpriteRenderer loadingIcon;
	public AudioClip[] clips;
	public GameColor[] colors;

	public Sprite source; // Original full size picture for compare with working picture
	private Sprite working; // Working picture which stores progress

	bool audioPlayed;
	Coroutine routineMusic;

	public static Game o;

	private void Awake(){
		o = this;
	}

	// Use this for initialization
	void Start () {
		Load ();
	}


	// Use this function to load stuff
	private void Load(){
		Database.Initialize ();
		source = Database.o.GetSourceImage (categoryNo, pictureNo);
		working = Database.o.GetWorkingImage (categoryNo, pictureNo);
		Recap.o.Load ();
		Inpute.o.Load ();
		o.loadingIcon.enabled = true;
		mute = !mute;
		GameUi.o.SoundBtn ();
		// The clip is stored per picture, with a random one as fallback.
		int clipno = PlayerPrefs.GetInt (categoryNo + "-" + pictureNo + "audio", Random.Range (0, clips.Length));
		GameUi.o.SelectClip (clipno);
		audio.Pause ();
		StartCoroutine (Code.WaitAndCall (delegate(bool flag) {
			Picture.o.Load ();

			if(!Database.o.purchased){
				LoadAds();
			}

			o.loadingIcon.enabled = false;
			o.audio.Play ();
			o.FadeAudio (0.2f);
			StartCoroutine(Transitions.DiagonalLines(Picture.portions, Picture.o.content, delegate(bool flag2) {
				GameUi.o.GetComponent <UnityEngine.UI.GraphicRaycaster>().enabled = true;
				Inpute.o.enabled = true;
				o.FadeAudio(0);
				tutorial.Show ();
				if(Picture.o.filledBoxes >= Picture.o.totalBoxes){
					Recap.o.UI_Open();
				}
			}));
		}, 0f));
		Database.o.imageOpened++;
	}

	private void Update(){
		if (audio.isPlaying) {
			Audio.output = Audio.GetRMS (256, 0);
		}

		if (Audio.time > Time.time) {
			if (!audioPlayed) {
				FadeAudio (0.2f);
				audioPlayed = true;
			}
		} else {
			if (audioPlayed) {
				FadeAudio (0f);
				audioPlayed = false;
			}
		}
	}

	/// <summary>
	/// Stops any running fade first so two fades don't fight over the volume.
	/// </summary>
	public void FadeAudio(float volume){
		if (routineMusic != null)
			StopCoroutine (routineMusic);
		routineMusic = StartCoroutine (Code.FadeMusic (audio, volume));
	}

	public void Save(){
		if (!Picture.o)
			return;
		PlayerPrefs.SetFloat (categoryNo + "-" + pictureNo + "progress", 100f * Picture.o.filledBoxes / Picture.o.totalBoxes);
		PlayerPrefs.SetString (categoryNo + "-" + pictureNo + "coloringorder", Recap.o.coloringOrder);
		for (int i = 0; i < Picture.IMAGE_PIXELS; i++){
			for (int j = 0; j < Picture.IMAGE_PIXELS; j++){
				// Positive boxes are stored gray and negative boxes in source color. Zero leaves
				// the pixel as it was.
				if (Picture.o.boxNo [i, j] > 0)
					working.texture.SetPixel (i, j, Graphic.ToGrayScale(GetPixel (i, j)));
				else if (Picture.o.boxNo [i, j] < 0)
					working.texture.SetPixel (i, j, GetPixel (i, j));
			}
		}
		working.texture.Apply ();

		Database.o.SaveWorkingImage (working.texture, categoryNo, pictureNo);
		Database.o.SaveStats ();

		// A partly colored picture is added to the working list. A finished one moves from working
		// to complete.
		if (Picture.o.filledBoxes > 0 && Picture.o.filledBoxes < Picture.o.totalBoxes)
			Database.o.AddOrRemovePicture (Database.WORKING, categoryNo, pictureNo, true);

		if (Picture.o.filledBoxes >= Picture.o.totalBoxes) {
			Database.o.AddOrRemovePicture (Database.WORKING, categoryNo, pictureNo, false);
			Database.o.AddOrRemovePicture (Database.COMPLETE, categoryNo, pictureNo, true);
		}

	}

	// The function find which color should blinking for watching ad to get free number for coloring
	public void LoadAds(){
		for (int i = 0; i < noOfAds; i++) {
			int colorno = PlayerPrefs.GetInt (categoryNo + "-" + pictureNo + "colorAdNo" + i, -999);
			if (colorno == -999) {
				// The palette is split into noOfAds bands, with one random color per band. With 10
				// numbers the bands are [0,3), [3,5), [5,8) and [8,10). -999 means unpicked, and
				// negative picks (-1 for a band with no color) are not shown.
				int lower = Mathf.CeilToInt (1f * i * Picture.o.numbers.Count / noOfAds), upper = Mathf.CeilToInt (1f * (i + 1) * Picture.o.numbers.Count / noOfAds);
				colorno = lower < upper ? Random.Range (lower, upper) : -1;
				PlayerPrefs.SetInt (categoryNo + "-" + pictureNo + "colorAdNo" + i, colorno);
			}
			if (colorno >= 0) {
				GameUi.o.colorContents.GetChild (colorno).GetChild (4).gameObject.SetActive (true);
			}
		}
	}

	// The function is called when ad is watch and give color number as reward
	public void OnRewarded (){
		// This maps the color back to its band, e.g. color 4 of 10 gives 4/2.5=1.6, which floors
		// to band 1. -111 marks the band as claimed, so LoadAds won't show it again.
		PlayerPrefs.SetInt (categoryNo + "-" + pictureNo + "colorAdNo" + Mathf.FloorToInt (selectedAd / (1f*Picture.o.numbers.Count / noOfAds)), -111);
		GameUi.o.colorContents.GetChild (selectedAd).GetChild (4).gameObject.SetActive (false);
	}

	// Get box color
	public Color GetPixel(int i, int j){
		return source.texture.GetPixel (i, j);
	}

	/// <summary>
	/// Losing focus and pausing can both fire, so Save may run twice.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus){
		if (!hasFocus)
			Save ();
	}

	private void OnApplicationPause(bool pauseStatus){
		if (pauseStatus)
			Save ();
	}

}
