/*
 * Turns a child wheel into a separately simulated hinged body driven by a motor. After NewParent,
 * the "owheel" child is detached with its own Rigidbody and a HingeJoint to the root body. go and
 * go_back set the motor's target velocity, and Update pushes it to the joint every frame. Update
 * destroys the object once the wheel body or the original parent is gone.
 */
using UnityEngine;

public class rul_vis : MonoBehaviour {

	private Transform  shtok;
	private Rigidbody body;
	private HingeJoint joint;
	private JointMotor mot;
	public float force = 20000;
	public float speed = 50;
	public float ang_speed = 7;
	public Vector3 axies;
	public bool use_limits;
	public float min_limit;
	public float max_limit;
	private JointLimits limits;
	private Transform root_transform;
	private bool game;

	private Rigidbody root_body;
	private Transform tbody;
	private Transform real_parent;

	// Use this for initialization
	void Awake () {

		root_transform = GameObject.FindGameObjectWithTag ("Player").transform;

		tbody = transform.Find ("Cube");

		limits.min = min_limit;
		limits.max = max_limit;
	
	}
	
	// Update is called once per frame
	void Update () {

		if (game) {

			if (body != null)
			{
				// JointMotor is a struct, so changes made by go and go_back only take effect when
				// it is reassigned here.
				joint.motor = mot;
			}
			else {
				Destroy (gameObject);
			}

			// Destroyed Unity objects compare equal to null, so removing the original parent also
			// tears down this part.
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
		real_parent = transform.parent;
		print (real_parent.name);
		root_body = transform.root.GetComponent<Rigidbody> ();

		transform.SetParent (root_transform  , true);
	
		shtok = transform.Find ("owheel");
		tbody.SetParent (root_body.transform);

		shtok.transform.SetParent (null  , true);
		shtok.transform.rotation   = transform.rotation;

		body  = shtok.gameObject.AddComponent<Rigidbody> (); 
		body.interpolation = RigidbodyInterpolation.Extrapolate;
		// Hands NewParent on to scripts under the detached wheel.
		body.BroadcastMessage ("NewParent", SendMessageOptions.DontRequireReceiver);

		body.maxAngularVelocity = ang_speed;
		body.mass = 0.1f;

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

	void go(bool l)
	{
		if (l) {

			// With speed 50 the target velocity becomes -50 and go_back gives +50, so the two
			// calls spin the wheel in opposite directions.
			mot.targetVelocity = -speed;
		
		} else 
		{
			mot.targetVelocity = 0;
		}

	}

	void go_back(bool r)
	{

	
		if (r) {

			mot.targetVelocity = speed;

		} else {

			mot.targetVelocity = 0;
		}

	}
}
