/*
 * UI event handlers for a button's visual states: text colour, a vertical offset, the pressed or
 * unpressed sprite, and a bold or regular font. The sprites and fonts are loaded from Resources on
 * each call.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effects : MonoBehaviour {


	public void TextColorSeleted (Text text) {
		text.color = Color.white;
	}
	public void TextColorUnSeleted (Text text) {
		text.color = new Color (0.35f, 0.35f, 0.35f);
	}
	public void ButtonShiftedDown (RectTransform btn) {
		// Drops the button 6 units while it is pressed, and ButtonShiftedUp restores it to y = 0.
		btn.anchoredPosition = new Vector2 (btn.anchoredPosition.x, -6);
	}
	public void ButtonShiftedUp (RectTransform btn) {
		btn.anchoredPosition = new Vector2 (btn.anchoredPosition.x, 0);
	}
	public void ButtonSpritePressed (Image image) {
		image.sprite = Resources.Load <Sprite> ("Images/RoundBtnPress2");
	}
	public void ButtonSpriteUnpressed (Image image) {
		image.sprite = Resources.Load <Sprite> ("Images/RoundBtn");
	}
	public void ButtonFontBold (Text text) {
		// The bold font is paired with size 35 and the regular font with size 30, so a pressed
		// label grows.
		text.font = Resources.Load<Font> ("Fonts/Route159-Heavy");
		text.fontSize = 35;
	}
	public void ButtonFontRegular (Text text) {
		text.font = Resources.Load<Font> ("Fonts/Route159-Regular");
		text.fontSize = 30;
	}
}
