/*
 * Fades in the attached AudioSource: twenty steps add 0.05 volume one second apart, so from 0 it
 * reaches full volume after about twenty seconds.
 */
using UnityEngine;
using System.Collections;

public class music : MonoBehaviour {
	  private AudioSource aud;
      void Awake () {
		  aud = GetComponent<AudioSource>();
          StartCoroutine("startTrack");
      }
      IEnumerator startTrack()
      {
          for (int a = 0; a < 20; a++)
          {
              aud.volume += 0.05f;
              yield return new WaitForSeconds(1f);
          }
      }
}
