/*
 * Plays one random clip through the attached AudioSource, then after two seconds removes that
 * AudioSource and this component.
 */
using UnityEngine;
using System.Collections;

public class sounds : MonoBehaviour {

	private AudioSource aud;
	public AudioClip[] clips;

	// Use this for initialization
	void Awake () {
	
		StartCoroutine ("play_s");

	}

	IEnumerator play_s()
	{
		aud = GetComponent<AudioSource> ();
		aud.PlayOneShot (clips [Random.Range (0, clips.Length)]);
		yield return new WaitForSeconds (2);
		Destroy (aud);
		Destroy (this);
	}

}
