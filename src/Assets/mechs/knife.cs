/*
 * Sends "Dead" to the other collider at each contact point when a collision starts.
 */
using UnityEngine;

public class knife : MonoBehaviour {


	Transform zombie;
	Vector3 new_pos_z;
	// Use this for initialization
	void Awake () {
	}
	
	void OnCollisionEnter(Collision c)
	{

		print ("123");
		foreach (ContactPoint contact in c.contacts) {
			
		
			// Several contact points with the same collider send the message several times.
			contact.otherCollider.gameObject.SendMessage ("Dead", SendMessageOptions.DontRequireReceiver);
			print (contact.thisCollider.name);
			}
		}
}
