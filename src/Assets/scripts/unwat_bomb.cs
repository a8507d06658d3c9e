/*
 * Explodes on the first contact with an object that has a rigidbody. It spawns a splash and a
 * sound, deals 20 damage and pushes that body away.
 */
using UnityEngine;

public class unwat_bomb : MonoBehaviour {

	public GameObject splash;
	public GameObject sound;
	public float force = 500;
	public float radius = 5;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnCollisionEnter (Collision other)
	{

		foreach (ContactPoint c in other.contacts) {
			if (c.otherCollider.attachedRigidbody != null) {

				Instantiate (splash, transform.position, Quaternion.identity);
				Instantiate (sound, transform.position, Quaternion.identity);
				c.otherCollider.SendMessage ("Damage", 20, SendMessageOptions.DontRequireReceiver);
				c.otherCollider.attachedRigidbody.AddExplosionForce (force, transform.position, radius);
				Destroy (gameObject);
				// Stops the loop, so one collision gives at most one explosion even with several
				// contacts.
				break;

			}

		}

	}

}
