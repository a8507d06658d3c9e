/*
 * Plays the attached clip once, then destroys its object when the clip's length has passed.
 */
using UnityEngine;
using System.Collections;


public class sound_destroyer : MonoBehaviour {

	AudioSource aud;

	void Awake () {
	
		aud = GetComponent<AudioSource> ();

		StartCoroutine ("saud");

	}

	IEnumerator saud()
	{

		aud.Play ();

		yield return new WaitForSeconds (aud.clip.length);

		Destroy (gameObject);

	}

}
