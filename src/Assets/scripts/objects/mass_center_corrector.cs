/*
 * On NewParent, adds new_mass to the rigidbody on the hierarchy root.
 */
using UnityEngine;

public class mass_center_corrector : MonoBehaviour {
public float new_mass = 1f;
void Start () {
}
void NewParent()
{
	Rigidbody body = transform.root.GetComponent<Rigidbody>();
	body.mass += new_mass;
}
}
