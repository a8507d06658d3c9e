/*
 * Drives a turret enemy through the medium, litle and big flags. The flags are checked
 * independently, medium is on by default, and each mode acts only while the player is within 50
 * units. Medium turns a head and gun toward the player and fires when a forward raycast hits the
 * player, or an object whose root is named owheel. Litle fires along its fixed point's forward
 * using the same raycast test, and big fires without aiming. can_shot is cleared before the Shot
 * coroutine starts and set again when it ends, so only one volley runs at a time.
 */
using UnityEngine;
using System.Collections;

public class cannon_enemy : MonoBehaviour {

    private GameObject player;
	private Vector3 rel_dir;
	private Transform head;
	private Transform gun;
	private Vector3 gun_euler;
    private Transform gun_point;
    private RaycastHit hit;
    public GameObject bullet;
    public GameObject fire;
    private bool can_shot = true;
    private AudioSource aud;
    public AudioClip shoot_sound;
    private float dist;
    /// <summary>
    /// Pause after each medium or litle shot before can_shot is restored; big volleys use 0.2 s per
    /// gun instead.
    /// </summary>
    public float shot_time = 1f;

    public bool medium = true;
    public bool litle;
    public bool big;
    public Transform[] guns;

    void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        aud = GetComponent<AudioSource>();
        // Each flag finds its own transforms: medium needs head, gun and point, litle needs only
        // point, and big uses the guns array set in the inspector.
        if (medium)
        {
            head = transform.Find("head");
            gun = head.Find("gun");
            gun_point = gun.Find("point");
        }
        if(litle)
        {
            gun_point = transform.Find("point");
        }
        if(big)
        {
        }
    }
	
	void Update () 
    {
		if(medium)
        {
            dist = Vector3.Distance(transform.position, player.transform.position);
            if(dist < 50f)
            {
                // Direction from the gun to the player, normalized before the rotations are built
                // from it.
                rel_dir = (player.transform.position - gun.position);
                rel_dir = rel_dir.normalized;

                Debug.DrawRay(gun_point.position,gun.forward*50f,Color.green);
                // The head only yaws: its full look rotation is reduced to the Y angle on the next
                // line.
                head.rotation = Quaternion.LookRotation(rel_dir,Vector3.up);
                head.eulerAngles = new Vector3(0f,head.eulerAngles.y,0f);
                // The gun aims straight at the player and drops roll. Its pitch, reported in
                // 0..360, is clamped to 0..3 or 340..360 with 100 as the split, so a downward 20
                // becomes 3 and an upward 300 becomes 340.
                gun.rotation = Quaternion.LookRotation(rel_dir);
                gun_euler = new Vector3(gun.eulerAngles.x,gun.eulerAngles.y,0f);
                if(gun_euler.x > 3f && gun_euler.x < 100f)
                {
                    gun_euler.x = 3f; 
                }
                if(gun_euler.x < 340f && gun_euler.x > 100f)
                {
                    gun_euler.x = 340f;
                }
                gun.eulerAngles = gun_euler;

                if(can_shot)
                {
                    // The ray follows gun.forward after clamping, so a player outside the allowed
                    // pitch band is not hit and no shot starts.
                    Physics.Raycast(gun_point.position,gun.forward,out hit,50f);
                    if(hit.collider != null)
                    {
                        // Checks the root of the hit collider so that hits on any child of the
                        // player count.
                        if(hit.collider.transform.root.tag == "Player" || hit.collider.transform.root.name == "owheel")
                        {
                            can_shot = false;
                            StartCoroutine("Shot");
                        }
                    }
                }
            }
        }
        if(litle)
        {
            dist = Vector3.Distance(transform.position, player.transform.position);
            if(dist < 50f && can_shot)
            {
                Debug.DrawRay(gun_point.position, gun_point.forward*50f,Color.green);
                Physics.Raycast(gun_point.position, gun_point.forward,out hit, 50f);
                if(hit.collider != null)
                {
                    if(hit.collider.transform.root.tag == "Player" || hit.collider.transform.root.name == "owheel")
                    {
                        can_shot = false;
                        StartCoroutine("Shot");
                    }
                }
            }
        }
        if(big)
        {
            dist = Vector3.Distance(transform.position, player.transform.position);
            // Big fires with no raycast, as soon as the player is in range and the previous volley
            // has finished.
            if(dist < 50f && can_shot)
            {

                can_shot = false;
                StartCoroutine("Shot");
            }
        }
	}

    /// <summary>
    /// A non-big turret spawns fire and bullet once at gun_point and waits shot_time. A big turret
    /// fires each entry of guns in turn, 0.2 s apart, so three guns take 0.6 s before can_shot
    /// returns.
    /// </summary>
    IEnumerator Shot()
    {
        if(!can_shot && !big)
        {
            aud.PlayOneShot(shoot_sound);

            Instantiate(fire,gun_point.position,gun_point.rotation);
            Instantiate(bullet,gun_point.position,gun_point.rotation);

            yield return new WaitForSeconds(shot_time);

            can_shot = true;
        }
        if(!can_shot && big)
        {
            foreach(Transform t in guns)
            {
                aud.PlayOneShot(shoot_sound);

                Instantiate(fire,t.position,t.rotation);
                Instantiate(bullet,t.position,t.rotation);
                yield return new WaitForSeconds(0.2f);
            }
            can_shot = true;
        }

    }
}
