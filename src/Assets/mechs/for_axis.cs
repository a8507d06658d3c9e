/*
 * Turns a part into a two-axis powered hinge once it is attached to a vehicle. Awake caches the
 * transform tagged "Player", the "Cube" child and the limit values. NewParent arrives by message
 * and detaches the "fx_body" and "fy_body" children. It gives each a light Rigidbody and a
 * motorised HingeJoint, chaining them root body, then fx, then fy. The turn and go handlers change
 * only the stored motor structs, and Update copies those structs onto the joints each frame,
 * because JointMotor is a struct. Update destroys the part once either body or the recorded parent
 * is gone.
 */
using UnityEngine;

public class for_axis : MonoBehaviour {

	Transform fx_shtok;
	Transform  fy_shtok;

	Rigidbody fx_body;
	Rigidbody fy_body;

	public Vector3 fy_body_axies;
	public Vector3 fx_body_axies;

	HingeJoint fx_joint;
	HingeJoint fy_joint;

	public bool use_limits;
	public float min_limit;
	public float max_limit;
	JointLimits limits;

	Transform root_transform;

	bool game;
	Rigidbody root_body;

	Transform tbody;

	JointMotor fx_mot;
	JointMotor fy_mot;

	Transform real_parent;


	void Awake()
	{
		root_transform = GameObject.FindGameObjectWithTag ("Player").transform;
		tbody = transform.Find ("Cube");
		// limits is a struct filled once here; NewParent copies it onto both joints, so later
		// edits to min_limit or max_limit do not reach them.
		limits.min = min_limit;
		limits.max = max_limit;

		}
	void Update()
	{
		// game becomes true only at the end of NewParent, so the joints are not touched before
		// they exist.
		if (game) {
			if (fx_body != null) {
				fx_joint.motor = fx_mot;
			} else {
				Destroy (gameObject);
				}
			if (fy_body != null) {
				fy_joint.motor = fy_mot;
				}else{
				Destroy (gameObject);
				}


			if (real_parent == null) {
				print ("Detroy real parent");
				Destroy (fx_joint);
				Destroy (fy_joint);
				Destroy (gameObject);
				}
			}
		}

	void NewParent()
	{
		real_parent = transform.parent;
		print (real_parent.name);

		// Read before the SetParent below moves this object under the Player transform, so it
		// still finds the vehicle's own root body.
		root_body = transform.root.GetComponent<Rigidbody> ();

		transform.SetParent (root_transform);

		fx_shtok = transform.Find ("fx_body");
		fy_shtok = transform.Find ("fy_body");

		tbody.SetParent (root_body.transform);

		fx_shtok.transform.SetParent (null);
		fy_shtok.transform.SetParent (null);

		fx_shtok.transform.rotation = transform.rotation;
		fy_shtok.transform.rotation = transform.rotation;

		fx_body = fx_shtok.gameObject.AddComponent<Rigidbody> ();
		fy_body = fy_shtok.gameObject.AddComponent<Rigidbody> ();

		fx_body.interpolation = RigidbodyInterpolation.Interpolate;
		fy_body.interpolation = RigidbodyInterpolation.Interpolate;

		fx_body.mass = 0.1f;
		fy_body.mass = 0.1f;

		// Sent after fy has its Rigidbody, so parts nested under it can connect to that body.
		fy_body.BroadcastMessage ("NewParent", SendMessageOptions.DontRequireReceiver);

		fx_joint = fx_shtok.gameObject.AddComponent<HingeJoint> ();
		fy_joint = fy_shtok.gameObject.AddComponent<HingeJoint>();

		fx_joint.connectedBody = root_body;
		// fy hangs on fx, so fy's rotation adds to fx's: go and go_back drive fx, turnleft and
		// turnright drive fy.
		fy_joint.connectedBody = fx_body;

		fx_joint.anchor = Vector3.zero;
		fy_joint.anchor = Vector3.zero;

		fx_joint.axis = fx_body_axies;
		fy_joint.axis = fy_body_axies;

		fx_joint.useLimits = use_limits;
		fy_joint.useLimits = use_limits;

		fx_joint.limits = limits;
		fy_joint.limits = limits;


		fx_joint.useMotor = true;
		fy_joint.useMotor = true;


		// Only force is set; targetVelocity starts at 0, so both joints hold still until a handler
		// changes it.
		fx_mot.force = 20000f;
		fy_mot.force = 20000f;

		fx_joint.motor = fx_mot;
		fy_joint.motor = fy_mot;

		fy_body.SendMessage ("GetBody", SendMessageOptions.DontRequireReceiver);

		game = true;
	}

	void turnleft(bool l)
	{
		if (l) {
			fy_mot.targetVelocity = -50f;
			} else {
			fy_mot.targetVelocity = 0f;
			}
	}
	void turnright(bool r)
	{
		if (r) {
			fy_mot.targetVelocity = 50f;
			} else {
			fy_mot.targetVelocity = 0f;
			}
	}
	void go(bool r)
	{
		print (r);
		if (r) {
			fx_mot.targetVelocity = 50f;
			} else {
			fx_mot.targetVelocity = 0f;
			}
	}

	void go_back(bool r)
	{
		print (r);
		if (r) {
			fx_mot.targetVelocity = -50f;
			} else {
			fx_mot.targetVelocity = 0f;
			}
	}
}
