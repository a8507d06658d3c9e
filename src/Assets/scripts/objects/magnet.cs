/*
 * Pulls rigidbodies tagged metal toward this object while they are inside its trigger. Enter and
 * exit events keep the list, and force is applied each physics step while magnet_enabled is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class magnet : MonoBehaviour {
private Vector3 rel_dir;
public bool magnet_en = true;
public float magnet_force = 10f;
public List<Rigidbody> bodies = new List<Rigidbody>(0);

void Start () {
}
void MagnetEn()
{
	if(magnet_en)
		magnet_en = false;
	else
		magnet_en = true;
}
void OnTriggerEnter(Collider body)
{
	if(body.tag == "metal")
		if(!bodies.Contains(body.GetComponent<Rigidbody>()))
			bodies.Add (body.GetComponent<Rigidbody>());
}
void OnTriggerExit(Collider body)
{
	if(body.tag == "metal")
		if(bodies.Contains(body.GetComponent<Rigidbody>()))
			bodies.Remove (body.GetComponent<Rigidbody>());
}
	void FixedUpdate () {
		if(magnet_en)
		for(int a = 0;a < bodies.Count;a++)
		{
			rel_dir = transform.position - bodies[a].transform.position;
			// Normalising keeps the pull at magnet_force whatever the distance.
			bodies[a].AddForce (rel_dir.normalized * magnet_force);
		}
	}
}
