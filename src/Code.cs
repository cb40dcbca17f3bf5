/*
 * Shared UI and audio helpers. The IEnumerator methods are coroutines, so a MonoBehaviour must
 * start them with StartCoroutine, and each one advances a fixed step per frame or wait until its
 * target is met. AddPanel lays out list items by stretching the content RectTransform and placing
 * each new child after the ones already there. LoadASyncLevel keeps its load operation in the
 * private static field at the end of the class.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public static class Code {
	/// <summary>
	/// Waits 1.5 s, then starts loading scene levelNo and sets the logo's alpha from the load
	/// progress on each pass until the progress reaches 1.
	/// </summary>
	public static IEnumerator LoadASyncLevel(int levelNo, Image logo) {
		yield return new WaitForSeconds(1.5f);
		async = Application.LoadLevelAsync(levelNo);
		while (async.progress < 1f) {
			logo.color = new Color(255f, 255f, 255f, async.progress);
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}
	/// <summary>
	/// Destroys the children from index 1 upward, so the first child stays. Destroy takes effect at
	/// the end of the frame, so childCount does not shrink while the loop runs.
	/// </summary>
	public static void ClearChilds(Transform content) {
		for (int i=1; i<content.childCount; i++)
			MonoBehaviour.Destroy(content.GetChild(i).gameObject);
	}
	/// <summary>
	/// Runs action(true) after the delay, once the end of that frame is reached.
	/// </summary>
	public static IEnumerator WaitAndCall(Action<bool> action, float seconds = 0f){
		yield return new WaitForSeconds(seconds);
		yield return new WaitForEndOfFrame();
		action(true);
	}
	/// <summary>
	/// When flag is true the image fades in, and when it is false it fades out, by speed on each
	/// frame. At the default of 0.08, alpha goes from 0 to past 1 in 13 frames.
	/// </summary>
	public static IEnumerator FadeImage(Image i, bool flag, float speed = 0.08f) {
		Color c = i.color;
		while (flag ? (c.a < 1f) : (c.a > 0f)) {
			c.a += flag ? speed : -speed;
			i.color = c;
			yield return new WaitForEndOfFrame ();
		}
	}
	/// <summary>
	/// Resumes playback, then moves the volume in steps of 0.04 toward the target. The source is
	/// paused again only when the target is exactly zero.
	/// </summary>
	public static IEnumerator FadeMusic(AudioSource audio, float volume = 1f) {
		audio.UnPause ();
		if (audio.volume < volume) {
			while (audio.volume < volume) {
				yield return new WaitForSeconds (0.001f);
				audio.volume += 0.04f;
			}
		} else {
			while (audio.volume > volume) {
				yield return new WaitForSeconds (0.001f);
				audio.volume -= 0.04f;
			}
		}
		if (volume == 0f)
			audio.Pause ();
	}
	/// <summary>
	/// Sizes the content to index panel lengths plus positionDelta, and places the new panel one
	/// length further along. For example, in a vertical list with a panel height of 100, the third
	/// child makes the content 300 high and sits at y = -200.
	/// </summary>
	public static Transform AddPanel(GameObject panelPrefab, RectTransform content, int positionDelta = 0, bool vertical = true) {
		RectTransform panel = MonoBehaviour.Instantiate(panelPrefab).GetComponent<RectTransform>();
		panel.SetParent(content);
		int index = content.childCount;
		float width = vertical ? panel.sizeDelta.y : panel.sizeDelta.x;
		content.sizeDelta = new Vector2(vertical ? content.sizeDelta.x : (index * width) + positionDelta, vertical ? (index * width) + positionDelta : content.sizeDelta.y);
		panel.anchoredPosition = ((width * -(index - 1)) - positionDelta) * (vertical ? Vector2.up : Vector2.right);
		panel.sizeDelta = width * (vertical ? Vector2.up : Vector2.right);
		panel.localScale = Vector3.one;
		return panel;
	}
	/// <summary>
	/// SmoothDamp drives the absolute x scale toward the target. y takes the same magnitude, and
	/// each axis keeps the sign of the target, or of the current scale when the target is zero. The
	/// loop ends within 0.01 of the target, and then the scale snaps to it exactly.
	/// </summary>
	public static IEnumerator ScaleObj(Transform obj, Vector2 scale, Action<bool> action = null, float speed = 2f){
		float velocity = 0f;
		Vector2 localScale = obj.localScale;
		Vector2 sign = new Vector2(Mathf.Sign(scale.x != 0 ? scale.x : localScale.x),
			Mathf.Sign(scale.y != 0 ? scale.y : localScale.y));
		while(Mathf.Abs(scale.x - localScale.x) > 0.01f){
			float tempScale = Mathf.SmoothDamp(Mathf.Abs(localScale.x), Mathf.Abs(scale.x), ref velocity, Time.deltaTime * 5 / speed);
			localScale.x = tempScale * sign.x;
			localScale.y = tempScale * sign.y;
			obj.localScale = localScale;
			yield return new WaitForEndOfFrame();
		}
		obj.localScale = scale;
		if (action != null)
			action(true);
	}
	/// <summary>
	/// Fades out and shrinks by 0.01 a step, which takes about 10 steps. It then swaps in msg,
	/// grows back the same way, and finally resets alpha and scale to exact values.
	/// </summary>
	public static IEnumerator FadeAndScaleText(Text text, string msg){
		RectTransform textObj = text.gameObject.GetComponent<RectTransform>();
		text.color = new Color(text.color.r, text.color.g, text.color.b, 1);
		textObj.localScale = Vector3.one;
		while (text.color.a > 0){
			text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a - 0.1f);
			textObj.localScale = new Vector3(textObj.localScale.x - .01f, textObj.localScale.y - .01f, 1);
			yield return new WaitForSeconds(0.01f);
		}
		text.text = msg;
		while (text.color.a < 1){
			text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a + 0.1f);
			textObj.localScale = new Vector3(textObj.localScale.x + .01f, textObj.localScale.y + .01f, 1);
			yield return new WaitForSeconds(0.01f);
		}
		text.color = new Color(text.color.r, text.color.g, text.color.b, 1);
		textObj.localScale = Vector3.one;
	}
	/// <summary>
	/// Moves 0.02 per physics step in the direction of endValue and then snaps to it. Going from
	/// 0.1 to 0.5 takes 20 steps.
	/// </summary>
	public static IEnumerator ScrollbarSlide (Scrollbar scrollbar, float endValue) {
		int dir = endValue > scrollbar.value ? 1 : -1;
		while (dir * scrollbar.value < dir * endValue) {
			scrollbar.value += dir * 0.02f;
			yield return new WaitForFixedUpdate();
		}
		scrollbar.value = endValue;
	}
	/// <summary>
	/// Holds the most recent operation started by LoadASyncLevel.
	/// </summary>
	private static AsyncOperation async = null;
}
