/*
 * Logs the relative collision speed on every physics step while a contact persists.
 */
using UnityEngine;

public class coll_test : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

    void OnCollisionStay(Collision collision)
    {
        Debug.Log(collision.relativeVelocity.magnitude);
    }
}
