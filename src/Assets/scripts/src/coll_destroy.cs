/*
 * On Awake it detaches from its parent, launches its rigidbody forward and upward with an impulse
 * of 10, and destroys itself after five seconds.
 */
using UnityEngine;
using System.Collections;

public class coll_destroy : MonoBehaviour {

	void Awake () 
    {
        transform.SetParent(null);
        GetComponent<Rigidbody>().AddForce((transform.forward+transform.up)*10f,ForceMode.Impulse);
        StartCoroutine("dest");
	}

    IEnumerator dest()
    {
        yield return new WaitForSeconds(5f);
        Destroy(gameObject);
    }
}
