/*
 * Lets a piece in a hierarchy break apart and reattach. At zero energy, CheckDamage detaches each
 * child not named joint, sends it YouOldParent, and destroys this object. A detached piece briefly
 * makes its colliders triggers, gains a kinematic Rigidbody, broadcasts NewParent, then turns
 * dynamic. Touching anything under a root named root attaches its own root there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class obj_tupe : MonoBehaviour {
public el_tupe tupe;
public bool is_root;
public int energy = 1;
public float newMass = 0.01f;
public string build_name;
private Rigidbody rb;
private int demage;
private Collider[] colliders;
private Transform par;
public GameObject dust;
private bool unparented;

public void Damage(int d)
{
    // Objects named root take no damage.
    if(gameObject.name != "root")
    {
      energy -= d;
      Instantiate (dust,transform.position,Quaternion.identity);
      if(energy <= 0)
        StartCoroutine ("CheckDamage");
    }
}
void CheckDamage()
{
	for(int a = 0;a < transform.childCount;a++)
    if(transform.GetChild(a).gameObject.name != "joint")
    {
      GameObject gm = transform.GetChild (a).gameObject;
      par = gm.transform.parent;
      gm.transform.SetParent (null);
      gm.SendMessage ("YouOldParent",par,SendMessageOptions.DontRequireReceiver);
      // SetParent(null) removes the child from this list, so the index steps back to read the next
      // child in the same slot.
      a--;
    }
    Destroy (gameObject);
}
private List<GameObject> objects_wheels = new List<GameObject>();
void HaveWheel(GameObject obj)
{
  objects_wheels.Add (obj);
}
void NewParent()
{
  Rigidbody rb = transform.root.GetComponent<Rigidbody>();
  // Adds newMass to the root body and passes that body to every object registered through
  // HaveWheel.
  rb.mass += newMass;
  foreach(GameObject gm in objects_wheels)
  {
    gm.BroadcastMessage ("NewConnectedBody",transform.root.GetComponent<Rigidbody>(),SendMessageOptions.DontRequireReceiver);
  }

}
    IEnumerator YouOldParent(Transform p)
        {
            par = p;
            colliders = transform.GetComponentsInChildren<Collider>();
            foreach (Collider col in colliders)
            {
                if(col.transform.name != "joint")
                col.isTrigger = true;
            }
            rb = gameObject.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            transform.BroadcastMessage("NewParent", SendMessageOptions.DontRequireReceiver);
            // For 0.05 s the colliders overlap without contact forces before becoming solid again.
            yield return new WaitForSeconds(0.05f);
            foreach (Collider col in colliders)
            {
                if(col.transform.name != "joint")
                col.isTrigger = false;
            }
            if (rb != null)
            {
                rb.isKinematic = false;
                rb.WakeUp();
            }
        }
void OnTriggerEnter(Collider other)
{
	if(other.transform != par)
	if(other.transform.root.name == "root")
	{
		rb = GetComponent<Rigidbody>();
		if(rb != null)
		{
			if(rb.name != "root")
			Destroy (rb);
			Collider[] bb = GetComponentsInChildren<Collider>();
			foreach(Collider coll in bb)
			if(coll.transform.name == "box")
			coll.isTrigger = false;
		}
		// Moves this piece's whole hierarchy under the touched object.
		transform.root.SetParent (other.transform);
	}
}
}
