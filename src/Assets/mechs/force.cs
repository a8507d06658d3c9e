/*
 * Pushes the vehicle's root Rigidbody from a "turbina" child while thrust is on. NewParent records
 * the root and its body, moves the turbine under that root and moves this object under the Player
 * transform. Update sets can_fire from this object's height against the object tagged "water".
 * FixedUpdate pushes only when fly and can_fire both hold. fire and fireEnd set fly unless custom
 * mode is on, and custom_go sets it directly.
 */
using UnityEngine;

public class force : MonoBehaviour {

	public Rigidbody body;

	public float fly_force = 20f;
	public float underwater_force = 10f;

	ParticleEmitter part;
	Transform turbina;
	Transform root_transform;
	bool fly;

	Transform real_parent;

	Transform water;

	bool can_fire;
	public bool water_motor;


	bool custon_control;

	void Awake()
	{
		water = GameObject.FindGameObjectWithTag ("water").transform;
		root_transform = GameObject.FindGameObjectWithTag ("Player").transform;
		turbina = transform.Find ("turbina");
		part = turbina.Find ("part").GetComponent<ParticleEmitter> ();
	}

	void NewParent()
	{
		real_parent = transform.root;
		body = transform.root.GetComponent<Rigidbody> ();
		turbina.SetParent (transform.root);

		transform.SetParent(root_transform);
		turbina.SendMessage("NewParent", SendMessageOptions.DontRequireReceiver);
	}

	void FixedUpdate () {

		// real_parent stays null until NewParent runs, and reads as null once the root is
		// destroyed, so no force is applied then.
		if (real_parent != null) {
			if (fly) {
				if (can_fire) {
					if (!water_motor) {
						// The force acts at the particle emitter's position, so a motor placed
						// off-centre also turns the body.
						body.AddForceAtPosition (turbina.TransformDirection (Vector3.back) * fly_force,
						part.transform.position, ForceMode.Force);
						} else {
						
						body.AddForceAtPosition (turbina.TransformDirection (Vector3.right) * underwater_force,
						part.transform.position, ForceMode.Force);
						}
					part.emit = true;
					} else {
					part.emit = false;
					}
				} else {
				part.emit = false;
				}
			}
		}
	void Update()
	{
		if (!water_motor) {
			// An air motor works only at or above the water level, and a water motor only at or
			// below it.
			if (transform.position.y < water.position.y) {
				can_fire = false;
				} else {
				can_fire = true;
				}
		} else {
			if (transform.position.y > water.position.y) {
				can_fire = false;
				} else {
				can_fire = true;
				}
			}

		if (turbina == null) {
			Destroy (gameObject);
			}
		}

		void custom(bool b)
		{
		custon_control = b;
		}

		void fire(bool s)
		{
		if (custon_control == false) {
			fly = s;
			}
		}

		void fireEnd(bool s)
		{
		if (custon_control == false) {
			fly = s;
			}
		}

		void custom_go (int b)
		{
		// Any nonzero value, such as 1 or -1, switches thrust on.
		if (b == 0) {
			fly = false;
			} else {
			fly = true;
			}
		}
	}
