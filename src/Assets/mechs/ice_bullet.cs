/*
 * A projectile with three modes. A plain bullet moves along its forward axis each frame and, when
 * it touches its target side, deals damage and destroys itself. A physics bullet gets one impulse
 * and damages everything within 5 units on its first trigger contact. A wait_cunch rocket stays
 * paused until a gun sends Lunch, then flies and is destroyed after five seconds. enemy picks the
 * target side: objects tagged "enemy" for player shots, or objects under a Player-tagged or
 * "owheel" root for enemy shots.
 */
using UnityEngine;
using System.Collections;

public class ice_bullet : MonoBehaviour {


	public bool enemy;

	public float speed = 2f;

	public string dead_mess = "ClodDead";

	public bool need_exp;
	public GameObject explode;

	public int damage = 1;

	public bool wait_cunch;
	ParticleSystem emitter;

	public bool physics;
	Rigidbody body;



	bool col = true;
	void Awake()
	{
		if (physics) {
			body = GetComponent<Rigidbody> ();
			// The impulse is applied on wake-up, so the rotation given at Instantiate sets the
			// flight direction.
			body.AddForce (transform.forward * 30f, ForceMode.Impulse);
			}
		if(wait_cunch)
		{
		emitter = transform.Find ("part").GetComponent<ParticleSystem> ();
		emitter.Pause ();
		}
	}
	// Update is called once per frame
	void Update () {


			if(!wait_cunch && !physics){
			// speed is in units per second, so at 2 the bullet moves 2 units along forward each
			// second.
			transform.position +=  (transform.forward * Time.deltaTime) * speed;
			}

		}

	void Lunch()
	{
		// Detaching from the launcher lets the rocket fly its own path instead of following the
		// gun.
		transform.SetParent (null);
		wait_cunch = false;
		emitter.Play ();
		GetComponent<Collider> ().enabled = true;
		StartCoroutine ("TimeDes");
	}

	IEnumerator TimeDes()
	{
		yield return new WaitForSeconds (5f);
		Destroy (gameObject);
		}

	void OnTriggerEnter(Collider other)
	{
		if (physics) {
			Collider[] colls = Physics.OverlapSphere (transform.position, 5f);
			foreach (Collider go in colls) {
				go.SendMessage ("Damage", damage, SendMessageOptions.DontRequireReceiver);
				go.SendMessage ("AddDamage", damage, SendMessageOptions.DontRequireReceiver);
					}
			Instantiate (explode, transform.position, transform.rotation);
			Destroy (gameObject);
			} else {

		if (!wait_cunch) {
				print (other.tag);
				if (!enemy) {
					if (other.gameObject.tag == "enemy") {
						if (col) {
							if (need_exp) {
								Instantiate (explode, transform.position, transform.rotation);
								}
							// col blocks a second hit in the same frame, before Destroy takes
							// effect.
							col = false;
							other.SendMessage ("AddDamage", damage, SendMessageOptions.DontRequireReceiver);
							other.SendMessage (dead_mess, SendMessageOptions.DontRequireReceiver);
							Destroy (gameObject);
							}
						}
					} else {
					if (other.transform.root.tag == "Player" || other.transform.root.name == "owheel"){
						if (col) {
							print (other.gameObject.name);
							col = false;
							Instantiate (explode, transform.position, transform.rotation);
							// A hit on a part named "joint" is reported to that part's parent.
							if (other.name == "joint") {
								other.transform.parent.SendMessage ("Damage", damage, SendMessageOptions.DontRequireReceiver);
								} else {
								other.SendMessage ("Damage", damage, SendMessageOptions.DontRequireReceiver);
								}
							Destroy (gameObject);
							}
						}
					}
				}
		}
		}
}
