/*
 * Shows a frame rate averaged over half-second windows in a UI Text and colours it by speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class fps_counter : MonoBehaviour {

	private Text tex;

	private float accum;
	private float frames;
	private float timeleft;
	private float updateInterval = 0.5f;

	void Awake () {
		tex = GetComponent<Text> ();
		timeleft = updateInterval;
	}

	void Update () {
		timeleft -= Time.deltaTime;
		// Sums time-scaled per-frame rates, so at 60 frames per second with scale 1, 30 frames
		// give accum 1800 and an average of 60.
		accum += Time.timeScale / Time.deltaTime;
		++frames;

		if (timeleft <= 0.0) {

			tex.text = "FPS: " + (accum / frames).ToString ("f2");
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}

		// Below 20 the text turns red, from 20 up to 30 yellow, above 30 green; exactly 30 keeps
		// the previous colour.
		if ((accum / frames) < 20f) {
			tex.color = Color.red;
			} 
		if ((accum / frames) >= 20f && (accum / frames) < 30f) {
			tex.color = Color.yellow;
			}
		if ((accum / frames) > 30f) {
			tex.color = Color.green;
			}


	}
}
