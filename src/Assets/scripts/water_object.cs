/*
 * Pushes the root rigidbody upward at this object's position while it sits below water_level plus
 * height, damping the push by its own vertical speed.
 */
using UnityEngine;

public class water_object : MonoBehaviour{
	
	[HideInInspector]
	public float		water_level;
	public float		height = 0.5f;
	public float		bounce_dump = 0.2f;
	[HideInInspector]
	public int			objs_num;
	private float		force_factor;
	private Vector3		action_point;
	private Vector3		up_lift;
	
	private Rigidbody	root_body;
	
	//triger vars
	private Vector3 	tr_vel;
	private Vector3		tr_prev_pos;
	
	private Transform	t;
	
	void Awake(){
		water_level = GameObject.FindGameObjectWithTag("water").transform.position.y;
		NewParent();
	}
	
	void NewParent(){
		t = transform;
		root_body = transform.root.GetComponent<Rigidbody>();
	}
	
	void FixedUpdate (){
		if(root_body != null){
			tr_vel = (t.position - tr_prev_pos) / Time.deltaTime;
			tr_prev_pos = t.position;
			
			action_point = t.position;
			
			// The factor is 1 at the water surface, 0 at height above it, and more than 1 when
			// submerged: with height 0.5 and the point 0.25 under water, 1 + 0.25/0.5 = 1.5.
			force_factor = 1f - (action_point.y - water_level)/height;
			if(force_factor > 0f){
				up_lift = -Physics.gravity * ( force_factor - tr_vel.y * bounce_dump ) / objs_num;
				root_body.AddForceAtPosition(up_lift, t.position);
			}
		}
	}
}
