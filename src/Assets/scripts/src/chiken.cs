/*
 * Drives one spawned chicken. It wanders between patrol points handed over by its spawner,
 * animates by speed, and dies once damage drains its energy. The spawner passes itself and the
 * points by SendMessage (GetMama, GetPoints). On death the chicken notifies the spawner, pays
 * money to the main camera, spawns a blood effect, and destroys itself after the death clip.
 */
using UnityEngine;
using System.Collections;

public class chiken : MonoBehaviour {

	private UnityEngine.AI.NavMeshAgent agent;
	public GameObject chiken_manager;
    private Transform[] points;
    public GameObject blood_fontain;

    private Animation anim;
    private AudioSource aud;
    public AudioClip[] ide_souds;
    public AudioClip dead_sound;

    public int energy = 10;
    public int money = 5;
    private bool dead;

    void Awake()
    {
        aud = GetComponent<AudioSource>();
        anim = GetComponent<Animation>();

        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
    }

    void OnEnable()
    {
        // Coroutines stop when the object is deactivated, so the wander loop restarts each time
        // the spawner reactivates the flock.
        StartCoroutine(moving());
    }

    void GetMama(GameObject o)
    {
        chiken_manager = o;
    }

    void GetPoints(Transform[] p)
    {
        points = p;
    }

    void Update()
    {
        if (agent.velocity.magnitude > 0.3f) anim.CrossFade("wak");
        else anim.CrossFade("stay");
    }

    IEnumerator moving()
    {
        while(true)
        {
            yield return new WaitForSeconds(Random.Range(3.1f,6f));
            aud.Stop();
            aud.PlayOneShot(ide_souds[Random.Range(0,ide_souds.Length)]);
            agent.SetDestination(points[Random.Range(0,points.Length)].position);
        }
    }

    void AddDamage(int d)
    {
        energy -= d;

        if(energy <= 0) DeadLite();
    }

    void DeadLite()
    {
        Dead();
    }
  
    void DeadOnHalfs()
    {
        Dead();
    }

    void DeadOnParts()
    {
        Dead();
    }

    void Dead()
    {
        // Guards against repeated death calls, so the sound, the spawner message, the blood effect
        // and the money run only once.
        if (dead) return;
        dead = true;
        StartCoroutine("DeadSound");
        print("chiken dead");
        chiken_manager.SendMessage("ChikenDead", SendMessageOptions.DontRequireReceiver);
        Instantiate(blood_fontain,transform.position,Quaternion.identity);
        GameObject.FindGameObjectWithTag("MainCamera").SendMessage("AddMoney", money, SendMessageOptions.DontRequireReceiver);
    }

    IEnumerator DeadSound()
    {
        aud.Stop();
        aud.PlayOneShot(dead_sound);
        yield return new WaitForSeconds(dead_sound.length);
        Destroy(gameObject);
    }
}
