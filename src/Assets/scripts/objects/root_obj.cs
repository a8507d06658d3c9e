/*
 * Physics root of an assembled object that decides how enemies it touches die. On each collision
 * it walks the contact points, and for colliders tagged enemy it looks up the obj_tupe of the part
 * that hit and sends a Dead message chosen by part type and by impact or body speed. Parts named
 * joint only kill lightly on a hard impact. NewParent can spawn a marker at the rigidbody's centre
 * of mass.
 */
using UnityEngine;

public class root_obj : MonoBehaviour {
  private Rigidbody body;
  public GameObject center_mass;
  public bool drawcenter;
  

  void Awake()
  {
    body = GetComponent<Rigidbody>();
  }

  void NewParent()
  {
      // The marker goes at centerOfMass converted to world space and is parented here so it moves
      // with the body.
      body = GetComponent<Rigidbody>();
      if (drawcenter)
      {
          center_mass = Instantiate(center_mass, transform.TransformPoint(body.centerOfMass), Quaternion.identity);
          center_mass.transform.SetParent(transform);
      }
  }
  /// <summary>
  /// Fetches the rigidbody only when none is cached.
  /// </summary>
  void GetBody()
  {
    if(body == null)
    body = GetComponent<Rigidbody>();
  }
  void OnCollisionEnter(Collision other)
  {
      foreach (ContactPoint contact in other.contacts)
      {
          if (contact.otherCollider.tag == "enemy")
          {
              if (contact.thisCollider.name != "joint")
              {
                  
                  // spusk parts kill lightly only when the relative impact speed exceeds 3.
                  if (contact.thisCollider.gameObject.GetComponentInParent<obj_tupe>().tupe == el_tupe.spusk)
                      if (other.relativeVelocity.magnitude > 3f)
                          contact.otherCollider.gameObject.SendMessage("DeadLite", SendMessageOptions.DontRequireReceiver);
                  // For medweapon, angular speed of 3 or more breaks the enemy into parts;
                  // otherwise an impact slower than 2 kills lightly.
                  if (contact.thisCollider.gameObject.GetComponentInParent<obj_tupe>().tupe == el_tupe.medweapon)
                      if (body.angularVelocity.magnitude < 3f)
                          if (other.relativeVelocity.magnitude < 2f)
                              contact.otherCollider.gameObject.SendMessage("DeadLite", SendMessageOptions.DontRequireReceiver);
                          else
                          { }
                      else
                          contact.otherCollider.gameObject.SendMessage("DeadOnParts", SendMessageOptions.DontRequireReceiver);
                  // This second medweapon check uses the body's own speed: under 2 kills lightly,
                  // faster halves the enemy, fast spin breaks it into parts; both checks run, so
                  // one contact can send two messages.
                  if (contact.thisCollider.gameObject.GetComponentInParent<obj_tupe>().tupe == el_tupe.medweapon)
                      if (body.angularVelocity.magnitude < 3f)
                          if (body.velocity.magnitude < 2f)
                              contact.otherCollider.gameObject.SendMessage("DeadLite", SendMessageOptions.DontRequireReceiver);
                          else
                              contact.otherCollider.gameObject.SendMessage("DeadOnHalfs", SendMessageOptions.DontRequireReceiver);
                      else
                          contact.otherCollider.gameObject.SendMessage("DeadOnParts", SendMessageOptions.DontRequireReceiver);
                  // DeadSpec carries the hitting part's GameObject as its argument.
                  if (contact.thisCollider.gameObject.GetComponentInParent<obj_tupe>().tupe == el_tupe.specweapon)
                      contact.otherCollider.gameObject.SendMessage("DeadSpec", contact.thisCollider.gameObject, SendMessageOptions.DontRequireReceiver);
              }
              else
              {
                  // Joint contacts kill lightly only when the relative impact speed is above 4.
                  if (other.relativeVelocity.magnitude > 4f)
                      if (contact.otherCollider.tag == "enemy")
                          contact.otherCollider.gameObject.SendMessage("DeadLite", SendMessageOptions.DontRequireReceiver);
              }
          }
      }
  }
}
