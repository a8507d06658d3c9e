/*
 * Turns a part into a motor-driven hinge or slider attached to the root rigidbody. NewParent
 * detaches the "owheel" child, gives it a kinematic Rigidbody and a ConfigurableJoint to the root
 * body, and sets game; AwakeBody later makes it dynamic. Control messages set the going and
 * going_back flags, gated by is_wheel, is_fun and custon_control. Update advances a target angle
 * or offset from those flags, with a sign chosen by Checkdirection, and clamps it. FixedUpdate
 * then drives the joint toward it, or applies torque instead when torque is set.
 */
using UnityEngine;
using System.Collections;
public class conf_joint_rull : MonoBehaviour {
	Transform shtok;
	Rigidbody body;
	public ConfigurableJoint joint;
	public float new_mass=1f;

	public bool torque;
	public float speed=50f;
	public float ang_speed=7f;
	public bool is_boom;
	Collider[] add_colliders;
	Quaternion rot;
	public bool need_invert;
	float angle;
	float temp_speed;

	public Vector3 axies;

	public bool is_linear;
	public JointDrive linear_drive;
	public float linear_spring=Mathf.Infinity;
	public float linear_dump=Mathf.Infinity;
	public float linear_maxforce=Mathf.Infinity;

	public SoftJointLimit linear_limit_soft;
	public float linear_limit=3.9f;
	public bool use_limit;
	public float min_limit_limit;
	public float min_limit_bounse;
	public float min_limit_distanse=Mathf.Infinity;
	public SoftJointLimit min_limit;
	public float max_limit_limit;
	public float max_limit_bounse;
	public float max_limit_distanse=Mathf.Infinity;
	public SoftJointLimit max_limit;
	public JointDrive drive;
	public float pos_spring=Mathf.Infinity;
	public float pos_damp=Mathf.Infinity;
	public float max_force=Mathf.Infinity;
	SoftJointLimitSpring spring;
	public float inf=Mathf.Infinity;
	public string invert="left";
	Transform root_transform;
	bool game;
	Rigidbody root_body; 
	Transform tbody;
	Transform real_parent;
	bool can_do=true;
	public bool is_fun;
	public bool is_wheel;
	bool custon_control;
	bool going;
	bool going_back;
	bool turning_left;
	bool turning_right;
	Vector3 prev_euler;
	public bool doing;
	bool delay;
	public float doing_time;
	public float delay_time;
	float cur_sec;
	/// <summary>
	/// Copies the inspector floats into the limit and drive structs here, so NewParent can hand
	/// them to the joint as they are.
	/// </summary>
	void Awake () {
		if (is_boom) {
			add_colliders = transform.Find ("Cube").GetComponentsInChildren<Collider> ();
			foreach (Collider col in add_colliders) {
				col.enabled = false;
			}
		}
		root_transform = GameObject.FindGameObjectWithTag ("Player").transform;
		tbody = transform.Find ("Cube");
		min_limit.limit = min_limit_limit;
		min_limit.bounciness = min_limit_bounse;
		min_limit.contactDistance = min_limit_distanse;
		max_limit.limit = max_limit_limit;
		max_limit.bounciness = max_limit_bounse;
		max_limit.contactDistance = max_limit_distanse;
		drive.positionSpring = pos_spring;
		drive.positionDamper = pos_damp;
		drive.maximumForce = max_force;
		StartCoroutine ("Checkdirection");
	
	}
	/// <summary>
	/// The checks run in sequence and a later match overwrites an earlier one, so y beats z and z
	/// beats x. For example, forward (0.7, 0.7, 0) ends as "up". If no component reaches ±0.5,
	/// invert keeps its current value. With need_invert set, each negative direction gets the
	/// positive label, so Update keeps speed positive.
	/// </summary>
	IEnumerator Checkdirection()
	{
		yield return new WaitForSeconds(1);
		
		if (transform.forward.x <=-0.5f) {
			invert = "left";
		}

		if (transform.forward.x >= 0.5f) {
			if (!need_invert) {
				invert = "right";
			} else {
				invert = "left";
			}
		}

		if (transform.forward.z >= 0.5f) {
			invert = "fwd";
		}

		if (transform.forward.z <= -0.5f) {
			if (!need_invert) {
				invert = "back";
			} else {
				invert = "fwd";
			}
		}

		if (transform.forward.y>= 0.5f) {
			invert = "up";
		}

		if(transform.forward.y<=-0.5f) {
			if(!need_invert) {
				invert = "down";
			}else {
				invert = "up";
			}
		}
	}
	/// <summary>
	/// Acts only once a joint exists, so it does nothing before NewParent has run.
	/// </summary>
	void NewConnectedBody(Rigidbody new_body){
		if (joint != null) {
			Destroy (joint);
			Destroy (this.gameObject);
		}
			
	}
	/// <summary>
	/// root_body is read from transform.root before this transform is moved under the Player
	/// object, so it is the body of the assembly the part came from.
	/// </summary>
	public void NewParent(){
		if (is_boom) {
			foreach (Collider col in add_colliders) {
				col.enabled = false;
			}
		}
		shtok = transform.Find ("owheel");
		shtok.transform.SetParent (null);
		real_parent = transform.parent;
		real_parent.SendMessage ("HaveWheel",gameObject,SendMessageOptions.DontRequireReceiver);
		root_body = transform.root.GetComponent<Rigidbody> ();
		transform.SetParent (root_transform);
		prev_euler = shtok.transform.localEulerAngles;
		if (tbody != null) {
			tbody.SetParent (root_body.transform);
		}
		shtok.transform.rotation = transform.rotation;
		if (body == null) {
			body = shtok.gameObject.AddComponent<Rigidbody> ();
		}
		body.interpolation = RigidbodyInterpolation.Interpolate;

		body.isKinematic = true;
		body.maxAngularVelocity = ang_speed; 
		// A newly added Rigidbody starts at mass 1, so new_mass 1 gives 2. Each further call adds
		// new_mass again.
		body.mass += new_mass;
		if (joint == null) {
			joint = shtok.gameObject.AddComponent<ConfigurableJoint> ();
		}
		joint.connectedBody = root_body;
		joint.anchor = Vector3.zero;
		joint.axis = axies;
		joint.enableCollision = true;
		// Rotary mode frees or limits only angular X, and linear mode frees only X translation.
		// Every other axis is locked below.
		if (!is_linear) {

			if (use_limit) {
				joint.angularXMotion = ConfigurableJointMotion.Limited; 
			} else {
				joint.angularXMotion = ConfigurableJointMotion.Free;
			}
			joint.xMotion = ConfigurableJointMotion.Locked;
		} else {
			joint.xMotion = ConfigurableJointMotion.Free;
			joint.angularXMotion = ConfigurableJointMotion.Locked;
		}
		joint.angularYMotion = ConfigurableJointMotion.Locked;
		joint.angularZMotion = ConfigurableJointMotion.Locked;
		spring.spring = inf;
		spring.damper = inf; 
		joint.angularXLimitSpring = spring;
		joint.angularYZLimitSpring = spring;
		joint.yMotion = ConfigurableJointMotion.Locked; 
		joint.zMotion = ConfigurableJointMotion.Locked;
		if (!is_linear) {
			joint.lowAngularXLimit = min_limit;
			joint.highAngularXLimit = max_limit;
			if (!torque) {
				joint.angularXDrive = drive;
			}
		} else {
			linear_drive.positionSpring = linear_spring;
			linear_drive.positionDamper = linear_dump;
			linear_drive.maximumForce = linear_maxforce;
			joint.xDrive = linear_drive;
			linear_limit_soft.limit = linear_limit;
			linear_limit_soft.bounciness = 0f;
			linear_limit_soft.contactDistance = 0f; 
			joint.linearLimit = linear_limit_soft;
		}


		// Until this flag is set, Update does nothing.
		game = true;
	}
	/// <summary>
	/// Must follow NewParent, which is where body is assigned.
	/// </summary>
	public void AwakeBody(){
		body.isKinematic = false;
		body.SendMessage ("GetBody",SendMessageOptions.DontRequireReceiver);
	}
	void Update () {
		
		if (game) {
			
			if (body != null) {
				if (can_do) {
					

					// Picks the sign from the label set by Checkdirection. With speed 50 and
					// "right", holding going for 0.1 s adds -5 to angle.
					if (invert == "left") {
						temp_speed = speed;
					}
					if (invert == "right") {
						temp_speed = -speed;
					}
					if (invert == "fwd") {
						temp_speed = speed;
					}
					if (invert == "back") {
						temp_speed = -speed;
					}
					if (invert == "up") {
						temp_speed = speed;
					}
					if (invert == "down") {
						temp_speed = -speed;
					}
					if (going) {
						angle += temp_speed*Time.deltaTime;
					}
					if (going_back) {
						angle -= temp_speed*Time.deltaTime;
					}
					// Rotary angles reset to 0 past ±360 rather than wrapping, so 361 becomes 0.
					// Linear offsets are clamped to ±linear_limit, for example ±3.9.
					if (!is_linear) {
						if (angle > 360) {
							angle=0; 
						}
						if (angle < -360) {
							angle = 0;
						}
					} else {
						if (angle > linear_limit) {
							angle = linear_limit;
						}
						if (angle < -linear_limit){
							angle = -linear_limit;
						}
					}
					// Uses the same numbers that NewParent passed to the joint's low and high
					// angular limits.
					if (use_limit) {
							
						if (angle < min_limit_limit) {
							angle = min_limit_limit;
						}
						if (angle > max_limit_limit) {
							angle = max_limit_limit;
						}
					}
					if (!is_linear) {
						rot = Quaternion.Euler (angle, 0, 0);
					} else {
						// In linear torque mode no target position is set.
						if (!torque) {
							joint.targetPosition = new Vector3 (angle, 0, 0);
						}
					}
				} 
			} else { 
				Destroy (gameObject);
			}


			// Once the original parent is destroyed, the joint and this part are removed with it.
			if (real_parent == null) {
				print ("Detroy real parent");
				Destroy (joint);
				Destroy (gameObject);
			}
			
			// Alternates between running for doing_time and pausing for delay_time, and can_do
			// blocks angle changes during the pause. With doing_time 0 it never pauses by itself.
			// A pause set by releasing a control still ends after delay_time.
			if (doing) {

				cur_sec+=Time.deltaTime;
				if (delay) {
					if (cur_sec >= delay_time) {
						cur_sec = 0;
						delay = false;
						can_do = true;
					}
				} else {
					if (doing_time != 0f) {
						if (cur_sec >= doing_time) {
							cur_sec = 0;
							delay = true;
							can_do = false;
						}
					}
				
				}
				
				
			}
		}

				
	}

		
	/// <summary>
	/// rot is set only in rotary mode, so a non-torque linear joint keeps its default target
	/// rotation. Torque mode pushes about local z on every physics step while a flag is held.
	/// </summary>
	void FixedUpdate () {
		if (body != null) {
			if (!torque) {
				body.WakeUp ();
				joint.targetRotation = rot;	
				joint.targetAngularVelocity = new Vector3 (1, 0, 0);
			} else {
				if (going) {
					body.AddRelativeTorque (new Vector3 (0f, 0f, -temp_speed), ForceMode.Force);
				}
				if (going_back) {
					body.AddRelativeTorque (new Vector3 (0f, 0f, temp_speed),ForceMode.Force);
				}
			}
		}
	}
	/// <summary>
	/// del.x is the pause length and del.y the active length.
	/// </summary>
	void SendDelay(Vector2 del){
		doing = true;
		delay_time = del.x;
		doing_time = del.y;
	}
	/// <summary>
	/// Only plain wheels move on this message, but it is always relayed to the body's children as
	/// go_fwd.
	/// </summary>
	void go(bool b){
		if (is_wheel && !is_fun && !is_linear && !custon_control) {
			going = b;
			if (!b) {
				delay = true;
			}
		}
		body.BroadcastMessage ("go_fwd", b,SendMessageOptions.DontRequireReceiver);
	}
	void go_back(bool b){
		if (is_wheel && !is_fun && !is_linear && !custon_control) {
			going_back = b;
			if (!b) {
				delay = true;
			}
		}
		body.BroadcastMessage ("going_back", b,SendMessageOptions.DontRequireReceiver);
	}
	/// <summary>
	/// For parts that are not wheels, left drives forward and right drives backward along the joint
	/// axis.
	/// </summary>
	void turnleft(bool l){
		body.BroadcastMessage ("go_left",l,SendMessageOptions.DontRequireReceiver);
		if (!is_wheel && !is_fun && !custon_control) {
			going = l;
			if (!l) {
				delay = true;
			}
		}
	}
	void turnright(bool r){
		body.BroadcastMessage ("go_right",r,SendMessageOptions.DontRequireReceiver);
		if (!is_wheel && !is_fun && !custon_control) {
			going_back = r;
			if (!r) {
				delay = true;
			}
		}
	}
	void fun_up(bool r){
		if (is_fun && !custon_control) {
			going = r;
			if (!r) {
				delay = true;
			}
		}
	}
	void fun_down(bool r){
		if (is_fun && !custon_control) {
			going_back = r;
			if (!r) {
				delay = true;
			}
		}
	}
		

	/// <summary>
	/// While custom control is on, the standard inputs are ignored and custom_go sets the flags
	/// directly.
	/// </summary>
	void custom(bool b){
		custon_control = b;
		if (!b) {
			delay = true;
		}
	}
	/// <summary>
	/// 0 stops both directions, 1 starts forward and -1 starts backward. Neither 1 nor -1 clears
	/// the opposite flag, so both can be held at once.
	/// </summary>
	void custom_go(int b){
		if (b == 0) {
			going = false;
			going_back=false;
			delay=true;
		}
		if (b == 1) {
			going = true;
		}
		if (b == -1) {
			going_back = true;
		}
	}
}
