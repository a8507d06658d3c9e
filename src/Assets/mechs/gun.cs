/*
 * Fires bullets or a one-shot rocket, either by itself when a ray from the "gun" child hits an
 * object tagged "enemy" or on command in custom mode. Each shot clears can and starts waiting,
 * which restores it after range seconds, so range is the reload delay and not a distance. A
 * one-shot gun sends "Lunch" to its "rocket" child and sets launched, which stops all further
 * shots.
 */
using UnityEngine;
using System.Collections;

public class gun : MonoBehaviour {

	public GameObject bullet;
	Transform gun_inst;
	AudioSource aud;
	public AudioClip shot_sound;

	bool custom_control;
	bool fire_c;

	public bool need_fire;

	ParticleEmitter emiter;

	public bool onse_shoot;
	bool launched;
	GameObject rocket;

    bool can = true;

    public float range = 3f;


	void Awake()
	{
		// The flags are read once here, so onse_shoot and need_fire must be set before the object
		// wakes.
		if (onse_shoot) {
			rocket = transform.Find ("rocket").gameObject;
			}
		if(need_fire)
		{
		emiter = transform.Find ("fire").GetComponent<ParticleEmitter> ();
		}
		gun_inst = transform.Find ("gun");
		aud = GetComponent<AudioSource>();

	}

	/// <summary>
	/// hit is a field reused by every raycast.
	/// </summary>
	RaycastHit hit;

	// Update is called once per frame
	void Update () {

		if (!custom_control) {
			// Automatic aiming looks only 10 units along this object's forward, starting from the
			// gun child's position.
			if (Physics.Raycast (gun_inst.position, transform.forward, out hit, 10f)) {
				if (hit.collider.tag == "enemy") {

                    if (!launched)
                    {
                        if (can)
                        {
                            can = false;
                            StartCoroutine ("waiting");
								aud.PlayOneShot (shot_sound);
                            if (need_fire)
                            {
                                emiter.Emit();
                            }
                            if (!onse_shoot)
                            {
                                Instantiate(bullet, gun_inst.position, gun_inst.rotation);
                               
                            }
                            else
                            {
                                launched = true;
                                rocket.SendMessage("Lunch", SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
				}
			}
		}


		// In custom mode fire_c, set by custom_go, acts as the trigger, with the same reload and
		// launch rules as above.
		if (!launched && fire_c && custom_control)
        {
            if (can)
            {
                can = false;
                StartCoroutine("waiting");
					aud.PlayOneShot (shot_sound);
                if (need_fire)
                {
                    emiter.Emit();
                }
                if (!onse_shoot)
                {
                    Instantiate(bullet, gun_inst.position, gun_inst.rotation);
                }
                else
                {
                    launched = true;
                    rocket.SendMessage("Lunch", SendMessageOptions.DontRequireReceiver);
                }
            }
		}
	}


	void custom(bool b)
	{
		custom_control = b;
	}

	void custom_go(int i)
	{
		// 1 and -1 both press the trigger and 0 releases it; other values leave it unchanged.
		if (i == 1 || i == -1) {
			fire_c = true;
			}
		if (i == 0) {
			fire_c = false;
			}
	}


    IEnumerator waiting()
    {
        yield return new WaitForSeconds(range);
        can = true;
    }
}
