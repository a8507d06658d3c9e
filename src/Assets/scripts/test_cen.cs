using UnityEngine;

public class test_cen : MonoBehaviour {

	public Transform tt;

	// Use this for initialization
	void Awake () {
	
		GetComponent<Rigidbody> ().centerOfMass = transform. InverseTransformPoint (tt.position);

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
