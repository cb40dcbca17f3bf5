/*
 * Controller for the gameplay screen. Awake publishes the instance through the static field o, and
 * the button handlers act on the shared Game, Picture and Recap instances. The handlers save and
 * leave the level, undo the last colouring step, pick and persist a music clip, and toggle mute.
 * The colour palette is built at runtime by adding one tile per colour, laid out horizontally by
 * AddColumn.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;// adding events

public class GameUi : MonoBehaviour {

	public Text remainingBoxes;
	public Image pictureBar;
	public Image selectedColor;
	public GameObject moveIcon, musicList, gamePlayPanel, colorsPanelDisable;
	public RectTransform colorContents;
	public List<Image> coloredBtns;
	[SerializeField] private Image musicBtn, soundBtn, loadingImg;

	/// <summary>
	/// Assigned in Awake, so the last GameUi to wake is the one other scripts reach.
	/// </summary>
	public static GameUi o;

	void Awake (){o = this;}

	public void ShowButton (Image btn, bool flag) {
		StartCoroutine(Code.FadeImage(btn, flag));
		// The parent's Image is switched at once, while the button's own alpha fades over several
		// frames.
		btn.transform.parent.GetComponent<Image>().enabled = flag;
	}

	// Buttons functions
	public void BackBtn() {
		// Saves first, then restarts and fades in the audio. The reverse box transition runs next,
		// and its callback shows the loading image, loads scene 0 asynchronously and fades the
		// audio out.
		Game.o.Save ();
		Game.o.audio.Stop ();
		Game.o.audio.Play ();
		Game.o.FadeAudio (1f);
		gamePlayPanel.SetActive (false);
		StartCoroutine (Transitions.BoxSquaresReverse (Picture.portions, Picture.o.content, delegate {
			loadingImg.transform.parent.gameObject.SetActive(true);
			StartCoroutine(Code.LoadASyncLevel(0, loadingImg));
			Picture.o.gameObject.SetActive(false);
			Game.o.FadeAudio (0f);
		}));
	}
	public void UndoBtn() {
		// coloringOrder is a comma-separated list, and each undo pops its last three entries. For
		// example, "…,4,7,2" gives temp = {"2","7","4"} and calls ColorBoxes(4, 7, 2, 2). Each pop
		// needs a comma before the entry being removed.
		if (Recap.o.coloringOrder.Length > 0) {
			string[] temp = new string[3];
			for (int i=0; i<3; i++) {
				temp[i] = Recap.o.coloringOrder.Substring (Recap.o.coloringOrder.LastIndexOf (',') + 1);
				Recap.o.coloringOrder = Recap.o.coloringOrder.Remove (Recap.o.coloringOrder.LastIndexOf (','));
			}
			Picture.o.ColorBoxes(int.Parse (temp[2]), int.Parse (temp[1]), int.Parse (temp[0]), 2);
		}
	}
	public void ToggleMusicList() {
		musicList.SetActive (!musicList.activeSelf);
		if (musicList.activeSelf)
			AudioSource.PlayClipAtPoint (Resources.Load<AudioClip> ("Sounds/Click"), Vector3.zero);
	}
	public void SelectClip (int index) {
		// The list items sit at child index clipNo + 1. The old item gets child 0 shown and child
		// 1 hidden, and the new item gets the reverse.
		musicList.transform.GetChild (0).GetChild(0).GetChild (Game.o.clipNo+1).GetChild (0).gameObject.SetActive (true);
		musicList.transform.GetChild (0).GetChild(0).GetChild (Game.o.clipNo+1).GetChild (1).gameObject.SetActive (false);
		Game.o.clipNo = index;
		musicList.transform.GetChild (0).GetChild(0).GetChild (Game.o.clipNo+1).GetChild (0).gameObject.SetActive (false);
		musicList.transform.GetChild (0).GetChild(0).GetChild (Game.o.clipNo+1).GetChild (1).gameObject.SetActive (true);
		musicList.SetActive (false);
		// The choice is stored per picture; category 2 with picture 5 uses the key "2-5audio".
		PlayerPrefs.SetInt (Game.categoryNo + "-" + Game.pictureNo + "audio", index);
		Game.o.audio.clip = Game.o.clips[index];
		Game.o.audio.Play ();
	}
	public void SoundBtn() {
		// Game.mute is shared state, and both icons follow it.
		Game.mute = !Game.mute;
		Game.o.audio.mute = Game.mute;
		musicBtn.sprite = Resources.Load<Sprite>(Game.mute ? "Images/MusicOff" : "Images/MusicOn");
		soundBtn.sprite = Resources.Load<Sprite>(Game.mute ? "Images/SoundOff" : "Images/SoundOn");
		musicList.SetActive (false);
	}

	// Colors buttons functions
	public void AddButtonToColorPanel(int colorNumber, Color color) {
		// colorNumber is 1-based, and the tile it adds is expected to become child colorNumber -
		// 1, so tiles must be added in order into an empty container.
		Transform tiles = AddColumn(Resources.Load("Prefabs/ColorTile") as GameObject, colorContents);
		tiles.GetComponent<Button>().onClick.AddListener(delegate{
			Picture.o.Select(colorNumber);
		});
		// Labels the tile with a letter: 1 gives "a" and 3 gives "c".
		tiles.GetChild(2).GetComponent<Text>().text = (char)('a' + (colorNumber-1)) + string.Empty;
		colorContents.GetChild(colorNumber-1).GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0.3f);
		coloredBtns.Add(colorContents.GetChild(colorNumber-1).GetChild(0).GetComponent<Image>());
		coloredBtns[colorNumber-1].color = color;
	}
	public void ShowColorTick(int colorNo, bool flag) {
		// colorNo is a zero-based child index. When flag is true, the letter label (child 2) is
		// hidden and child 3 is shown.
		colorContents.GetChild(colorNo).GetChild(2).gameObject.SetActive(!flag);
		colorContents.GetChild(colorNo).GetChild(3).gameObject.SetActive(flag);
	}
	private Transform AddColumn(GameObject panelPrefab, RectTransform content, int gap = 0) {
		RectTransform panel = Instantiate(panelPrefab).GetComponent<RectTransform>();
		panel.SetParent(content);
		int index = content.childCount;
		// With a tile width of 80 and no gap, the third tile sits at x = 200 and the content
		// becomes 250 wide.
		content.sizeDelta = new Vector2(index * (panel.sizeDelta.x + gap) + 10, content.sizeDelta.y);
		panel.anchoredPosition = new Vector2((index - 1) * (panel.sizeDelta.x + gap) + 40, 0);
		panel.localScale = Vector3.one;
		return panel;
	}
}
