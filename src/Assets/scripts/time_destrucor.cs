/*
 * Destroys the object after timer seconds. Otherwise the child collider is removed one second
 * earlier; when molnia is set, dust is spawned 1.5 units above.
 */
using UnityEngine;
using System.Collections;

public class time_destrucor : MonoBehaviour {

	public float timer = 1;
	private Collider col;
	public bool molnia;
	public GameObject dust;

	// Use this for initialization
	void Awake () {

		StartCoroutine ("waiting");

		if(!molnia)
		col = GetComponentInChildren<Collider> ();

	}

	IEnumerator waiting()
	{
		yield return new WaitForSeconds (timer);
			if (!molnia) {
				Destroy (col);

				yield return new WaitForSeconds (1);
			} else {
				Instantiate (dust , transform.position + Vector3.up * 1.5f , Quaternion.identity);
			}
		Destroy (gameObject);

	}

}
