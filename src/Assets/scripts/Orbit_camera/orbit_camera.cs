/*
 * Keeps a pivot following a target (normally the object tagged Player) and turns mouse or touch
 * input into pitch, yaw and zoom for a child named camera. Each Update moves the pivot to the
 * target and applies input, unless can is false or the constructor object's click_tester reports
 * down. It then eases pitch away from upward-facing surfaces the camera is moving into, clamps
 * pitch and the camera's local z, and writes both. can_orbit switches can from outside, and losing
 * the target calls StartGame to find the Player again.
 */
using UnityEngine;
using UnityEngine.UI;
public class orbit_camera : MonoBehaviour {
public Transform target;
private Transform cam;
public float speed = 20f;
private float cursor_value;
public Vector3 dist;
public Vector3 angle;
public float speed_rot;
public float min_dist = 3f;
public float max_dist = 20f;
public float max_angle = 80f;
public float min_angle = -40f;
private float first_dist;
public float zoom_speed = 1f;
private GameObject constructor_gui;
private bool can_down = true;
public bool can = true;

void Awake()
{
  	constructor_gui = GameObject.FindGameObjectWithTag ("constructor");
	target = GameObject.FindGameObjectWithTag ("Player").transform;
	cam = transform.Find ("camera");
}
void NewTarget(Transform t)
{
  target = t;
}
void StartGame()
{
  speed = 1f;
  target = GameObject.FindGameObjectWithTag ("Player").transform;
}
void Update()
{
  if(target != null)
  {
	// Vector3.Lerp clamps its factor to 0..1, so the default speed of 20 and the 1 set in
	// StartGame both snap the pivot onto the target every frame.
	transform.position = Vector3.Lerp (transform.position,target.transform.position,speed);
	// Camera velocity since last frame; its direction aims the obstacle raycast below.
	move_dir = (cam.position - prev_pos)/Time.deltaTime;
    prev_pos = cam.position;
    if(Application.isEditor)
    {
		if(can)
		if(!constructor_gui.GetComponent<click_tester>().down)
		{
	    if(Input.GetMouseButton(1))
	    {
	        cursor_value = Input.GetAxis ("Mouse Y")*speed_rot;
	        // can_down gates only mouse pitch; the touch path below ignores it.
	        if(can_down)
	        angle.x += cursor_value;
	        angle.y += Input.GetAxis ("Mouse X")*speed_rot;
	    }
	    dist.z-=Input.mouseScrollDelta.y;
		}
    }
	else
	{
		if(can)
		if(!constructor_gui.GetComponent<click_tester>().down)
		{
		if(Input.touchCount == 1)
		{
			angle.x += Input.GetTouch(0).deltaPosition.y*speed_rot/2;
	        angle.y += Input.GetTouch(0).deltaPosition.x*speed_rot/2;
		}
		if(Input.touchCount == 2)
		{
		  // Pinch zoom compares this frame's finger spacing with the previous one: fingers closing
		  // raise dist.z, spreading lowers it, at zoom_speed per second.
		  if(first_dist > Vector2.Distance(Input.GetTouch(0).position,Input.GetTouch(1).position))
		      dist.z += Time.deltaTime * zoom_speed;
		  if(first_dist < Vector2.Distance(Input.GetTouch(0).position,Input.GetTouch(1).position))
		      dist.z -= Time.deltaTime * zoom_speed;
		  first_dist = Vector2.Distance(Input.GetTouch(0).position,Input.GetTouch(1).position);
		}
	    }
	}
    // A surface within 3 units along the camera's motion with normal.y above 0.1 lowers angle.x by
    // one degree per frame and blocks mouse pitch until nothing such is hit.
    if(Physics.Raycast (cam.position,move_dir.normalized ,out hit,3f))
    {
        if(hit.normal.y > 0.1f)
        {
          angle.x -= 1f;
          can_down = false;
        }
        else
          can_down = true;
    }
    else
        can_down = true;
	if(angle.x > max_angle)
      angle.x = max_angle; 
	if(angle.x < min_angle)
      angle.x = min_angle;
	transform.eulerAngles = angle;
	if(dist.z > max_dist)
      dist.z = max_dist;
	if(dist.z < min_dist)
      dist.z = min_dist;
	cam.localPosition = dist;
  }
  else
  {
	  StartGame();
  }
}
  private int fingers_num;
  /// <summary>
  /// Counts calls: false decrements and disables orbiting at once, true increments and re-enables
  /// only at a count of 0; e.g. false, false, true, true gives -1, -2, -1, 0, so can turns true on
  /// the last call.
  /// </summary>
  public void can_orbit(bool c)
  {
	  if(c)
	  fingers_num++;
	  else
	  fingers_num--;
	  if(fingers_num > 2)
	  fingers_num = 1;
	  if(fingers_num < -2)
	  fingers_num = -1;
	  if(c && fingers_num == 0)
	  can = true;
	  if(!c)
	  can = false;
  }
  private RaycastHit hit;
       private Vector3 move_dir;
       private Vector3 cur_pos;
       private Vector3 prev_pos;
}
