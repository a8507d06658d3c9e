/*
 * Breakable target: the first AddDamage awards one money to the MainCamera object, removes its own
 * collider and frees each child rigidbody with a small explosion force.
 */
using UnityEngine;

public class mishen : MonoBehaviour {
  private Rigidbody[] bodies;
  private Collider coll;
  private bool des;
  private int money = 1;
  void Awake()
  {
    bodies = GetComponentsInChildren<Rigidbody>();
    coll = GetComponent<Collider>();
  }
  void AddDamage (int i) 
  {
    // des makes later hits do nothing, so money is paid once.
    if(!des)
    {
    des = true;
    GameObject.FindGameObjectWithTag ("MainCamera").SendMessage ("AddMoney",money,SendMessageOptions.DontRequireReceiver);
    Destroy (coll);
    foreach(Rigidbody r in bodies)
    {
     r.isKinematic = false;
	 r.AddExplosionForce (1f,transform.position,1f);
    }
    }
  }
  void OnCillisionEnter()
  {
	  print ("coll");
  }
}
