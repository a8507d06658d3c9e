/*
 * Turns a placed wheel part into a motor-driven hinge. NewParent detaches the child named owheel,
 * gives it a rigidbody and a HingeJoint tied to the root body, and picks a direction label from
 * this transform's facing. go and go_back set the motor, and Update copies it onto the joint each
 * frame until the wheel or its first parent is gone.
 */
using UnityEngine;

public enum el_tupe{
	body,
	wheel,
	spusk, UNIT, OBSTACLE, SHOOTER, MOVER,
	liteweapon,
	medweapon,
	specweapon
}

public class wheel : MonoBehaviour {
	public el_tupe		tupe;

	
	private Transform	tr;
	
	public Rigidbody 	owheel;
	private HingeJoint	temp_joint;
	public Rigidbody	root_body;
	
	private JointMotor 	mot;
	
	
	public Vector3 		axis = new Vector3(0,0,1);
	private Transform	root_transform;
	public float 		body_mass = 1f;
	
	private bool 		game;
	
	private Transform	real_parent;
	
	private string  direct = "lockal"; 
	public float speed;
	
	void Awake(){
		root_transform = GameObject.FindGameObjectWithTag("Player").transform;
		tr=transform.Find("owheel");
		}
	/// <summary>
	/// The label sets the sign: fwd spins at -speed, left and lockal at +speed, and go_back
	/// reverses both; false zeroes velocity and force.
	/// </summary>
	void go(bool g){
		if (g){
			if (direct == "fwd") {
				mot.targetVelocity = -speed;
				mot.force = 100;
				}
			if (direct=="left") {
				mot.targetVelocity = speed;
				mot.force = 100;}
			if (direct == "lockal") {
				mot.targetVelocity = speed;
				mot.force = 100;}
			}
		else {mot.targetVelocity = 0;mot.force=0;}
		}
	
	void Stoprot(){
		mot.targetVelocity=0;
		}
	
	void go_back(bool b){
		if (b){
			if (direct == "fwd") {
				mot.targetVelocity = speed;
				mot.force = 100;
				}
			if (direct=="left") {
				mot.targetVelocity = -speed;
				mot.force = 100;}
			if (direct == "lockal") {
				mot.targetVelocity = -speed;
				mot.force = 100;}
			}
		else {mot.targetVelocity = 0;mot.force=0;}
		}
	
	public void NewParent(){
		print("NewParent");
		real_parent = transform.parent;
		// Later checks override earlier ones, so a facing beyond 0.1 on both x and z takes its
		// label from z, and a facing within 0.1 on both keeps the previous label.
		if(transform.forward.x>0.1){direct="left";}
		if(transform.forward.x<-0.1){direct="fwd";}
		if(transform.forward.z>0.1){direct="fwd";}
		if(transform.forward.z<-0.1){direct="left";}
		
		
		
		root_body = transform.root.GetComponent<Rigidbody>();
		print(root_body);
		transform.SetParent(root_transform);
		tr.transform.SetParent(null);
		owheel = tr.gameObject.AddComponent<Rigidbody>();
		owheel.BroadcastMessage("NewParent",SendMessageOptions.DontRequireReceiver);
		temp_joint = owheel.gameObject.AddComponent<HingeJoint>();
		temp_joint.connectedBody = root_body;
		temp_joint.enableCollision = true;
		owheel.interpolation = RigidbodyInterpolation.Interpolate;
		// The body stays kinematic while the joint is configured and GetBody is sent, and is
		// released only after that.
		owheel.isKinematic = true;
		owheel.mass = body_mass;
		temp_joint.axis = axis;
		temp_joint.anchor = Vector3.zero;
		temp_joint.connectedAnchor = transform.position;
		temp_joint.useMotor = true;
		owheel.SendMessage("GetBody",SendMessageOptions.DontRequireReceiver);
		owheel.isKinematic = false;
		owheel.WakeUp();
		game = true;
		
	
	}
	
	void Update(){
		
		if(game){
		// JointMotor is a struct, so changes made by go or go_back reach the joint only through
		// this reassignment.
		if(owheel!=null){temp_joint.motor = mot;}
		else {Destroy(gameObject);}
			if(real_parent==null){print("Detroy real parent");
	
			Destroy(temp_joint);
			Destroy(gameObject);}
				
		
			}
		}
	
	public void awake_body(){
		owheel.SendMessage("GetBody",SendMessageOptions.DontRequireReceiver);
		owheel.isKinematic = false;
		owheel.WakeUp();
		}
	}
