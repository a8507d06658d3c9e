/*
 * Drives one hinged part of an assembled body. NewParent re-parents the part under the
 * Player-tagged object, makes its "owheel" child a free Rigidbody and hinges it with a motor to
 * the original root's Rigidbody. Control messages only change the target velocity in mot, and
 * Update writes mot to the joint each frame once game is set. invert picks each command's sign and
 * is set by Checkdirection one second after Awake.
 */
using UnityEngine;
using System.Collections;

public class rull : MonoBehaviour {

	private Transform  shtok;
	private Rigidbody body;
	private HingeJoint joint;
	/// <summary>
	/// JointMotor is a struct, so edits here reach the joint only when Update assigns it back.
	/// </summary>
	private JointMotor mot;
	public float new_mass = 1;
	public float force = 20000;
	public float speed = 50;
	public float ang_speed = 7;
	public Vector3 axies;
	public bool use_limits;
	public float min_limit;
	public float max_limit;
	/// <summary>
	/// Filled from min_limit and max_limit in Awake; NewParent applies it, and use_limits decides
	/// whether it takes effect.
	/// </summary>
	private JointLimits limits;
	private Transform root_transform;
	private bool game;

	public bool is_fun;
	public bool is_wheel;
	private bool custon_control;
	public string invert = "left"; 
	private Rigidbody root_body;
	private Transform tbody;
	private Transform real_parent;

	// Use this for initialization
	void Awake () {

		root_transform = GameObject.FindGameObjectWithTag ("Player").transform;

		tbody = transform.Find ("Cube");

		limits.min = min_limit;
		limits.max = max_limit;

		StartCoroutine ("Checkdirection");

	}

	/// <summary>
	/// Later checks win, so y beats z and z beats x: forward (0.7, 0, 0.7) first sets "right", then
	/// "fwd". Because forward is a unit vector, at least one component is at least 0.577 in size,
	/// so some case always matches.
	/// </summary>
	IEnumerator Checkdirection()
	{
		yield return new WaitForSeconds (1);
		if (transform.forward.x <= -0.5f)  {
			invert = "left";
		}
		if (transform.forward.x >= 0.5f)  {
			invert = "right";
		}
		if (transform.forward.z >= 0.5f)  {
			invert = "fwd";
		}
		if (transform.forward.z <= -0.5f)  {
			invert = "back";
		}
		if (transform.forward.y >= 0.5f)  {
			invert = "up";
		}
		if (transform.forward.y <= -0.5f)  {
			invert = "down";
		}
	
	}

	// Update is called once per frame
	void Update () {

		// game turns true only at the end of NewParent, so nothing here runs before the joint
		// exists.
		if (game) {

			if (body != null)
			{
				joint.motor = mot;
			}
			else {
				Destroy (gameObject);
			}

			// real_parent is the parent recorded before re-parenting; once it is destroyed, the
			// joint and this part are removed too.
			if (real_parent == null) 
			{
				print ("Detroy real parent");
				Destroy (joint);
				Destroy (gameObject);
			}
		}

	}

	void NewParent()
	{
		// Read before SetParent so that transform.root still gives the original hierarchy's root,
		// not the Player object's.
		real_parent = transform.parent;
		root_body = transform.root.GetComponent<Rigidbody> ();

		transform.SetParent (root_transform  , true);

		shtok = transform.Find ("owheel");
		if (tbody != null) {
			tbody.SetParent (root_body.transform);
		}

		shtok.transform.SetParent (null  , true);
		shtok.transform.rotation   = transform.rotation;

		body  = shtok.gameObject.AddComponent<Rigidbody> (); 
		body.interpolation = RigidbodyInterpolation.Extrapolate;
		// Lets nested parts under the new body run their own NewParent setup against it.
		body.BroadcastMessage ("NewParent", SendMessageOptions.DontRequireReceiver);

		body.maxAngularVelocity = ang_speed;
		body.mass = new_mass;

		joint = shtok.gameObject.AddComponent<HingeJoint> ();
		joint.connectedBody = root_body;
		joint.anchor = Vector3.zero;
		joint.axis = axies;
		joint.useLimits = use_limits;
		joint.limits = limits;
		joint.useMotor = true;
		mot.force = force;
		joint.motor = mot;

		body.SendMessage ("GetBody", SendMessageOptions.DontRequireReceiver);

		game = true;

	}

	/// <summary>
	/// Needs NewParent to have run, since body is assigned there. For a wheel with speed 50 and
	/// invert "left", pressing gives -50 and releasing gives 0. go_fwd is forwarded whatever the
	/// flags are.
	/// </summary>
	void go(bool b)
	{

		if (!custon_control && !is_fun && is_wheel)
		{

			if (b) {

				if (invert == "left") {
					mot.targetVelocity = -speed;
				}  
				if (invert == "right") {
					mot.targetVelocity = speed;
				}  
				if (invert == "fwd") {
					mot.targetVelocity = speed;
				}
				if (invert == "back") {
					mot.targetVelocity = -speed;
				}

				if (invert == "up") {
					mot.targetVelocity = -speed;
				}

				if (invert == "down") {
					mot.targetVelocity = speed;
				}

			} else {
				mot.targetVelocity = 0;
			}

		}

		body.BroadcastMessage ("go_fwd", b, SendMessageOptions.DontRequireReceiver);

	}

	void go_back(bool b)
	{
		if (!custon_control && !is_fun && is_wheel)
		{
			if (b) {

				if (invert == "left") {
					mot.targetVelocity = speed;
				}  
				if (invert == "right") {
					mot.targetVelocity = -speed;
				}  
				if (invert == "fwd") {
					mot.targetVelocity = -speed;
				}
				if (invert == "back") {
					mot.targetVelocity = speed;
				}

				if (invert == "up") {
					mot.targetVelocity = speed;
				}

				if (invert == "down") {
					mot.targetVelocity = -speed;
				}

			} else {
				mot.targetVelocity = 0;
			}

		}


		body.BroadcastMessage ("going_back", b, SendMessageOptions.DontRequireReceiver);

	}

	/// <summary>
	/// Only parts that are neither wheels nor fun respond, and "back" is the only direction that
	/// gets -speed. The message is forwarded before the flags are checked.
	/// </summary>
	void turnleft(bool l)
	{
		body.BroadcastMessage ("go_left", l, SendMessageOptions.DontRequireReceiver);
		if (!custon_control && !is_fun && !is_wheel)
		{
			if (l) {

				if (invert == "left") {
					mot.targetVelocity = speed;
				}  
				if (invert == "right") {
					mot.targetVelocity = speed;
				}  
				if (invert == "fwd") {
					mot.targetVelocity = speed;
				}
				if (invert == "back") {
					mot.targetVelocity = -speed;
				}

				if (invert == "up") {
					mot.targetVelocity = speed;
				}

				if (invert == "down") {
					mot.targetVelocity = speed;
				}

			} else {
				mot.targetVelocity = 0;
			}

		}
	}

	void turnright(bool r)
	{
		body.BroadcastMessage ("go_right", r, SendMessageOptions.DontRequireReceiver);
		if (!custon_control && !is_fun && !is_wheel)
		{
			if (r) {

				if (invert == "left") {
					mot.targetVelocity = -speed;
				}  
				if (invert == "right") {
					mot.targetVelocity = -speed;
				}  
				if (invert == "fwd") {
					mot.targetVelocity = -speed;
				}
				if (invert == "back") {
					mot.targetVelocity = speed;
				}

				if (invert == "up") {
					mot.targetVelocity = -speed;
				}

				if (invert == "down") {
					mot.targetVelocity = -speed;
				}

			} else {
				mot.targetVelocity = 0;
			}

		}


	}

	/// <summary>
	/// Only the four horizontal directions are handled; for "up" or "down" the target velocity
	/// stays as it was.
	/// </summary>
	void fun_up(bool l)
	{
		if (!custon_control && is_fun)
		{
			if (l) {

				if (invert == "left") {
					mot.targetVelocity = speed;
				}  
				if (invert == "right") {
					mot.targetVelocity = speed;
				}  
				if (invert == "fwd") {
					mot.targetVelocity = speed;
				}
				if (invert == "back") {
					mot.targetVelocity = -speed;
				}

			} else {
				mot.targetVelocity = 0;
			}

		}

	}

	void fun_down(bool r)
	{
	
		if (!custon_control && is_fun)
		{
			if (r) {

				if (invert == "left") {
					mot.targetVelocity = -speed;
				}  
				if (invert == "right") {
					mot.targetVelocity = -speed;
				}  
				if (invert == "fwd") {
					mot.targetVelocity = -speed;
				}
				if (invert == "back") {
					mot.targetVelocity = speed;
				}

			} else {
				mot.targetVelocity = 0;
			}

		}

	}

	/// <summary>
	/// While true, the go, go_back, turn and fun handlers leave the motor alone, though go, go_back
	/// and the turn handlers still forward their messages.
	/// </summary>
	void custom(bool b)
	{
		print ("custom " + b);
		custon_control = b;
	}

	/// <summary>
	/// Ignores custon_control and the part flags; b scales speed, so b = -1 with "right" and speed
	/// 50 gives -50.
	/// </summary>
	void custom_go(int b)
	{
	
		if (b != 0) {

			if (invert == "left") {
				mot.targetVelocity = -speed*b;
			}  
			if (invert == "right") {
				mot.targetVelocity = speed*b;
			}  
			if (invert == "fwd") {
				mot.targetVelocity = speed*b;
			}
			if (invert == "back") {
				mot.targetVelocity = -speed*b;
			}

			if (invert == "up") {
				mot.targetVelocity = -speed*b;
			}

			if (invert == "down") {
				mot.targetVelocity = speed*b;
			}

		} else {
			mot.targetVelocity = 0;
		}

	}


}
