/*
 * A projectile flies at a fixed speed toward the player's position at spawn time. On its first hit
 * it deals 1 damage, sticks to the target and removes itself after 3 seconds.
 */
using UnityEngine;
using System.Collections;

public class strela : MonoBehaviour {

	public  float speed = 30;
	public GameObject player;
	private Vector3 direct;
	private Rigidbody body;
	private Collider collid;
	private bool col = true;
	private AudioSource aud;

	void Awake()
	{

		name = "strela";
		collid = GetComponent<Collider> ();
		body = GetComponent<Rigidbody> ();
		player = GameObject.FindGameObjectWithTag ("Player");

		aud = GetComponent<AudioSource> ();

		// Direction is taken only once, so the projectile does not follow a player who moves.
		direct = player.transform.position - transform.position;
		transform.rotation = Quaternion.LookRotation (direct.normalized);

	}

	void Update () {
	
		if (col) {
			transform.position += direct.normalized * Time.deltaTime * speed;
		}

	}

	void OnTriggerEnter( Collider other )
	{
		if (col) 
			if (other.gameObject.name != "strela" ) {
			col = false;	
			aud.Play ();

			if (other.gameObject.name == "joint" )
				other.transform.parent.SendMessage ("Damage" , 1 , SendMessageOptions.DontRequireReceiver);
			else
				other.SendMessage ("Damage" , 1 , SendMessageOptions.DontRequireReceiver);

			// Removing the collider and body ends physics, letting the projectile ride along with
			// its new parent.
			Destroy (collid);
			Destroy (body);
			transform.SetParent (other.transform, true);
			StartCoroutine ("timedes");

		}
	}

	IEnumerator timedes()
	{
	
		yield return new WaitForSeconds (3);
		Destroy (gameObject);

	}

}
