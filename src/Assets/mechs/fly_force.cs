/*
 * Pushes the root Rigidbody up or down in proportion to how a surface moves each FixedUpdate. It
 * finds the world velocity of a reference point, either the "center" child or the mesh bounds
 * centre, by differencing positions between steps. The angle between that velocity and the flipped
 * right axis becomes a factor that scales the up direction together with y_lock, rul_force and
 * speed. NewParent must run before any force is applied, because it finds root_body. turnleft and
 * turnright change rul_force and tilt the "zak" child.
 */
using UnityEngine;

public class fly_force : MonoBehaviour {


	public float y_lock = 5f;
	public Rigidbody root_body;
	
	Vector3 vel;
	Vector3 prev;
	Vector3 up;
	Vector3 right;
	Vector3 fwd;

	Vector3 point;

	bool invert;

	float angle_fire;

	Transform center;
	Vector3 real_center;

	Vector3 up_forse;

	float rul_force = 1f;
	public float angular_force_value = 1f;


	public float rul_value;
	Vector3 perekos = Vector3.zero;
	Vector3 per = new Vector3(1f,1f,1f);
	public float perecos_value = 1f;
	bool rul_direct;
	Transform zak;
	public bool angular;
	public bool deb;

	void Awake()
	{
		zak = transform.Find ("zak");
		center = transform.Find ("center");
		real_center = GetComponent<MeshFilter>().mesh.bounds.center;
	}

	void NewParent(){


		// These are exact vector comparisons, so a forward axis that is not exactly one of the
		// four leaves rul_direct at its earlier value.
		if (transform.forward == Vector3.left) {
			rul_direct = true;
			print ("left_up");
			}
		if (transform.forward == Vector3.right) {
			rul_direct = false;
			print ("right_up");
		}

		if (transform.forward == Vector3.back) {
			rul_direct = true;
			print ("left_up");
		}
		if (transform.forward == Vector3.forward) {
			rul_direct = false;
			print ("right_up");
		}

		if (transform.up != Vector3.up) {
			invert = false;
			} else
			{
			invert = true;
			}
		
		root_body = transform.root.GetComponent<Rigidbody> ();
		// Each surface that calls this adds one unit of mass to the root body.
		root_body.mass++;
	}
	
	void go_left(bool b)
	{
	if (b) {
		// Pressing adds and releasing subtracts, so paired calls cancel out.
		perekos.x = perekos.x + 1f;
			} else 
		{
		perekos.x = perekos.x - 1f;
			}
	}

	void go_right(bool b)
	{
	if (b) {
		perekos.x = perekos.x - 1f;
			} else 
		{
		perekos.x = perekos.x + 1f;
		}
	}
	void go_fwd(bool b)
	{
	if (b) {
		perekos.z = perekos.z + 1f;
			} else 
		{
		perekos.z = perekos.z - 1f;
		}
	}
	void going_back(bool b)
	{
	if (b) {
		perekos.z = perekos.z - 1f;
			} else 
		{
		perekos.z = perekos.z + 1f;
		}
	}



	void turnleft(bool e)
	{
	if (e == true) {
		if (rul_direct == true) {
			rul_force = -rul_value;
			// Each call adds another 12 degrees. Releasing resets the angle to zero and sets
			// rul_force back to 1, the neutral multiplier.
			zak.localEulerAngles = zak.localEulerAngles + new Vector3 (0f, 0f, 12f);
				} else {
			rul_force = rul_value;
			zak.localEulerAngles = zak.localEulerAngles - new Vector3 (0f, 0f, 12f);
					}
		} else {
		rul_force = 1f;
		zak.localEulerAngles = Vector3.zero;
		perekos.x = 0f;
		}
	}
	void turnright(bool e)
	{
	if (e == true) {
		if (rul_direct == true) {
			rul_force = rul_value;
			zak.localEulerAngles = zak.localEulerAngles - new Vector3 (0f, 0f, 12f);
			} else {
			rul_force = -rul_value;
			zak.localEulerAngles = zak.localEulerAngles + new Vector3 (0f, 0f, 12f);
			}
		} else {
		rul_force = 1f;
		zak.localEulerAngles = Vector3.zero;
		}
	}

	void FixedUpdate ()
	{
		if (!angular)
		{
		if (center == null) {
			fwd = transform.forward;
			point = transform.TransformPoint (real_center);
			vel = (point - prev) / Time.deltaTime;
			prev = point;
			} else {
			fwd = transform.forward;
			point = center.position;
			vel = (center.position - prev) / Time.deltaTime;
			prev = center.position;
			}
		}
		up = transform.TransformDirection (Vector3.up);
		right = transform.right;
		// Subtracting twice right from right leaves -transform.right.
		right = right - (right*2f);

		if (invert) {
			}
		// This is the signed angle from the flipped right axis to the velocity direction around
		// fwd, divided so that 90 degrees gives 1. Velocity along that axis gives 0, perpendicular
		// velocity gives 1 or -1, and opposite velocity gives 2 or -2.
		angle_fire = Mathf.Atan2 (Vector3.Dot (fwd, Vector3.Cross (right, vel.normalized)), Vector3.Dot (right, vel.normalized)) * Mathf.Rad2Deg;
		angle_fire = angle_fire / 90f;

		
		if(root_body != null)
		{
			if (!angular) {
				up_forse = up * angle_fire * y_lock * rul_force * vel.magnitude;
				root_body.AddForceAtPosition (up_forse, point, ForceMode.Force);

				if (deb) {
					}
					
				} else {
				// Angular mode pushes along up at the transform origin and scales only by
				// angular_force_value and speed, not by the angle.
				root_body.AddForceAtPosition(up * angular_force_value * vel.magnitude, transform.position, ForceMode.Force);	
					}
			}
	}
}
