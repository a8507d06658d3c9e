/*
 * Forwards any AddDamage message to the parent object, ignoring parents without a receiver.
 */
using UnityEngine;

public class mess_trans : MonoBehaviour {
	void Start () {
	
	}
	void AddDamage (int m) {
		transform.parent.SendMessage ("AddDamage",m,SendMessageOptions.DontRequireReceiver);
	}
}
