/*
 * Stretches the "spr" child along z each frame so it spans to the "owheel" child. On NewParent,
 * owheel becomes a free Rigidbody held to the root's Rigidbody by a ConfigurableJoint that allows
 * only sprung, limited movement along z.
 */
using UnityEngine;

public class spring : MonoBehaviour {

	private Transform sprin;
	private Transform body;
	public  Rigidbody rbody;
	private ConfigurableJoint joint;
	private Vector3 lscale = new Vector3(1,1,1);

	void Awake()
	{

		sprin = transform.Find ("spr");

		body = transform.Find ("owheel");

	}

	void Update () {

		if (body == null) {
			Destroy (gameObject);
		} else {

			// For example, a distance of 1.0 gives a z scale of 0.8.
			lscale.z = Vector3.Distance (sprin.position, body.position) - 0.2f ;
			sprin.localScale = lscale;

		}

	}

	void NewParent()
	{
		Rigidbody rb = transform.root.GetComponent<Rigidbody>();

		if (rbody == null)  {

			rbody = body.gameObject.AddComponent<Rigidbody>();
			rbody.transform.SetParent (null);
			// Kept kinematic while the joint is set up, then released and woken at the end.
			rbody.isKinematic = true;
			rbody.interpolation = RigidbodyInterpolation.Extrapolate;


		}

		if (joint == null) {

			joint = rbody.gameObject.AddComponent<ConfigurableJoint>();

		}

			joint.connectedBody = rb;

		if (joint != null)
		{

		ConfigurableJointMotion tmotio = ConfigurableJointMotion.Limited;
		joint.zMotion = tmotio;
		tmotio = ConfigurableJointMotion.Locked;

		joint.xMotion = tmotio;
		joint.yMotion = tmotio;

		joint.angularXMotion = tmotio;
		joint.angularYMotion = tmotio;
		joint.angularZMotion = tmotio;

		SoftJointLimitSpring spring = new SoftJointLimitSpring ();

		spring.damper = 20;
		spring.spring = 1000;
		joint.linearLimitSpring = spring;

		SoftJointLimit limit = new SoftJointLimit ();

		// Allows 0.2 of travel along z, with the spring and damper above acting at that limit.
		limit.limit = 0.2f;
		joint.linearLimit = limit;
		}

		// Lets nested parts set themselves up against the new body.
		rbody.BroadcastMessage ("GetBody" , SendMessageOptions.DontRequireReceiver);
		rbody.BroadcastMessage ("NewParent" , SendMessageOptions.DontRequireReceiver);


		rbody.isKinematic = false;
		rbody.WakeUp ();
	}

}
