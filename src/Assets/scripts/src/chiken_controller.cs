/*
 * Keeps a flock of chickens topped up while the player is far away, and hides the flock then.
 * Spawned chickens are parented under chikens and given this object and the spawn points. They
 * report deaths back through ChikenDead so the count can refill.
 */
using UnityEngine;
using System.Collections;

public class chiken_controller : MonoBehaviour {

    public Transform[] points;
    private Transform player;
    private float dist;
    public GameObject chiken;
	public GameObject gold_chiken;
    public int max_chikens;
    private int chiken_count;
    private GameObject temp;
    public GameObject chikens;

    private bool can_check = true;

    // Use this for initialization
    void Awake () {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        // This includes this object's own transform as well as its children's, so it is also a
        // spawn point.
        points = GetComponentsInChildren<Transform>();


    }
	
	// Update is called once per frame
	void Update () {
        dist = Vector3.Distance(player.position, transform.position);
        // can_check keeps a single refill coroutine running. It stays cleared until the loop
        // reaches max_chikens.
        if(dist > 100f && can_check)
        {
            chikens.SetActive(false);
            can_check = false;
            StartCoroutine(InstChiken());
        }
        if (dist < 100f)
        {
            chikens.SetActive(true);
        }
    }

    void ChikenDead()
    {
        chiken_count--;
    }

    IEnumerator InstChiken()
    {
        while(chiken_count < max_chikens)
        {
	        // The int overload excludes 20, so a gold chicken appears with a 1 in 20 chance.
	        if(Random.Range(0,20) != 10)
			{
	            temp = Instantiate(chiken, points[Random.Range(0,points.Length)].position,Quaternion.identity) as GameObject;
	        }
	        else
	        {
	        	temp = Instantiate(gold_chiken, points[Random.Range(0,points.Length)].position,Quaternion.identity) as GameObject;
	        }
            temp.SendMessage("GetMama", gameObject, SendMessageOptions.DontRequireReceiver);
            temp.SendMessage("GetPoints", points, SendMessageOptions.DontRequireReceiver);
			temp.transform.SetParent(chikens.transform);
            chiken_count++;
            yield return new WaitForSeconds(2f);
        }
        can_check = true;
    }
}
