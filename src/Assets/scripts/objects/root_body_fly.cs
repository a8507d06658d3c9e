/*
 * Each frame clamps every velocity axis to -100..100 independently; e.g. (150, -30, -120) becomes
 * (100, -30, -100).
 */
using UnityEngine;

public class root_body_fly : MonoBehaviour {
private Rigidbody body;
private Vector3 vec;
void Awake()
{
  body = GetComponent<Rigidbody>();
}
void Update()
{
  vec = body.velocity;
	if(vec.x > 100f)
	  vec.x = 100f;
	  if(vec.y > 100f)
	  vec.y = 100f;
	  if(vec.z > 100f)
	  vec.z = 100f;
	  if(vec.x < -100f)
	  vec.x = -100f;
	  if(vec.y < -100f)
	  vec.y = -100f;
	  if(vec.z < -100f)
	  vec.z = -100f;
	  body.velocity = vec;
}
}
