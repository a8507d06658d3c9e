/*
 * Pickup that sends AddMoney with 1 to the MainCamera object on any trigger entry, then destroys
 * itself.
 */
using UnityEngine;

public class moneta : MonoBehaviour {
  private GameObject cam;
  void Awake()
  {
    cam = GameObject.FindGameObjectWithTag ("MainCamera");
  }
  void OnTriggerEnter()
  {
    cam.SendMessage ("AddMoney",1,SendMessageOptions.DontRequireReceiver);
    Destroy (gameObject);
  }
}
