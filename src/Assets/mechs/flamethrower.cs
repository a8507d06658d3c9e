/*
 * Drives a flamethrower from Update in one of two modes. By default it sphere-casts forward for
 * objects tagged "enemy"; after custom(true) it fires only while custom_go has set fire_c. While
 * firing it emits particles, starts PlaySound once per burst, and counts a warm-up in 0.1 s steps
 * up to timer, then sends the mess message to the hit collider every frame. Stopping resets the
 * warm-up and clears looping, which ends the sound loop.
 */
using UnityEngine;
using System.Collections;

public class flamethrower : MonoBehaviour {


	RaycastHit hit;
	public string mess;

	public float timer;
	float temp_timer;
	float temp_int_time;

	ParticleEmitter emiter;

	bool looping;

	AudioSource aud;
	public AudioClip[] sounds;

	bool custom_control;
	bool fire_c;

	void Awake()
	{
		aud = transform.Find ("gun").GetComponent<AudioSource> ();
		emiter = transform.Find ("gun").GetComponent<ParticleEmitter> ();
	}

	void Update () {

		if (!custom_control)
		{
			if (Physics.SphereCast (transform.position, 0.5f, transform.forward * 0.2f, out hit, 6f)) {
				if (hit.collider.tag == "enemy") {

					if (!looping) {
						looping = true;
						StartCoroutine ("PlaySound");
						}

					emiter.emit = true;

					// A step counts only after more than 0.1 s of frame time has built up, and any
					// excess is dropped, so with timer 0.5 damage starts after roughly five steps,
					// a little over half a second.
					if (temp_int_time < timer) {
						temp_timer += Time.deltaTime;
						if (temp_timer > 0.1f) {

							temp_timer = 0f;
							temp_int_time += 0.1f;
							}
						}
					if (temp_int_time >= timer) {
						hit.collider.SendMessage (mess, SendMessageOptions.DontRequireReceiver);
						}
					} else {
					looping = false;
					temp_timer = 0f;
					temp_int_time = 0f;
					emiter.emit = false;
					}
				} else {
				looping = false;
				temp_timer = 0f;
				temp_int_time = 0f;
				emiter.emit = false;
				}
			}

		if (custom_control) {

			if (fire_c) {
				// This mode has no tag check, so whatever collider the cast reports receives the
				// message.
				Physics.SphereCast (transform.position, 1f, transform.forward, out hit, 6f);

				if (!looping) {
					looping = true;
					StartCoroutine ("PlaySound");
				}

				emiter.emit = true;

				if (temp_int_time < timer) {
					temp_timer += Time.deltaTime;
					if (temp_timer > 0.1f) {

						temp_timer = 0f;
						temp_int_time += 0.1f;
					}
				}
				if (temp_int_time >= timer) {
					if (hit.collider != null) {
						hit.collider.SendMessage (mess, SendMessageOptions.DontRequireReceiver);
					}
				}
			} else {
				looping = false;
				temp_timer = 0f;
				temp_int_time = 0f;
				emiter.emit = false;
			}

			}
		}

	/// <summary>
	/// A value of 1 or -1 starts firing and 0 stops it; any other value leaves fire_c unchanged.
	/// </summary>
	void custom_go(int i)
	{
		if (i == 1 || i == -1) {
			fire_c = true;
			}
		if (i == 0) {
			fire_c = false;
			}
	}
	void custom(bool b)
	{
		custom_control = b;
	}

	IEnumerator PlaySound()
	{
		// The sequence starts only when the source is idle or is playing the closing clip, and
		// sounds needs at least three clips: start, loop and end.
		if (!aud.isPlaying || aud.clip == sounds [2]) {
			aud.clip = sounds [0];
			aud.Play ();
			yield return new WaitForSeconds (sounds [0].length);
			aud.clip = sounds [1];
			aud.loop = true;
			while (looping) {
				if (!aud.isPlaying) {
					aud.Play (); 
					}
				yield return new WaitForSeconds (0.1f);
				}
			aud.clip = sounds [2];
			aud.loop = false;
			if (!aud.isPlaying) {
				aud.Play ();
				}
			}
	}
}
