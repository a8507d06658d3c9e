/*
 * Loops the serialized ambient clip on this object's AudioSource, restarting it whenever playback
 * stops, and applies the saved music volume every frame.
 */
using UnityEngine;

public class ads_and_music : MonoBehaviour {

    [SerializeField]
    private AudioClip amb;

	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

        if (!GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().clip = amb;
            GetComponent<AudioSource>().Play();
        }

        GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("music_vol");

	}
}
