/*
 * Moves every child to the scene root, then destroys this object.
 */
using UnityEngine;

public class unparenter : MonoBehaviour {
	
	void Awake () {
	
		for (int i = transform.childCount - 1; i >= 0; i--) {
			transform.GetChild (i).SetParent (null);
		}

		Destroy (gameObject);

	}

	void Update () {
	
	}
}
