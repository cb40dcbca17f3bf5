/*
 * Grows the object from zero scale up to below five times half its starting x-scale in 0.03 s
 * steps, then destroys it.
 */
using UnityEngine;
using System.Collections;

public class Pixel : MonoBehaviour {

	private IEnumerator Start() {
		float delta = 0;
		float scale = transform.localScale.x * 5;
		while (delta < 0.5f) {
			transform.localScale = new Vector2(scale * delta, scale * delta);
			yield return new WaitForSeconds (0.03f);
			delta += 0.05f;
		}
		Destroy (gameObject);
	}
}
