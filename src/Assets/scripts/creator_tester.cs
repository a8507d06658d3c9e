/*
 * Checks whether a part being placed overlaps anything and reports the result to the MainCamera
 * object through CanCreate. Each time the part moves or turns, collided is reset to false and Wait
 * starts. For the next 0.1 s OnTriggerStay sets collided again for any overlap with an object not
 * named "joint". The first Update after the wait sends the verdict and tints the renderer red, or
 * restores its cached color.
 */
using UnityEngine;
using System.Collections;

public class creator_tester : MonoBehaviour {

    GameObject main_constructor;
    bool collided = true;
    Color col;
    Renderer rend;

    Vector3 old_pos;
    bool waiting;
    Quaternion old_rot;

    void Awake() {
        main_constructor = GameObject.FindGameObjectWithTag("MainCamera");
        rend = gameObject.GetComponentInChildren<Renderer>();
        // Cached once so the original tint can be restored after the red warning.
        col = rend.material.color;
    }

	// Update is called once per frame
	void Update () {
        if(waiting)
        {
            waiting = false;
            if (collided == false)
            {
                main_constructor.SendMessage("CanCreate", true, SendMessageOptions.DontRequireReceiver);
                rend.material.color = col;
            }
            else 
            {
                rend.material.color = Color.red;
                main_constructor.SendMessage("CanCreate", false, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (old_pos != transform.position ||  old_rot != transform.rotation)
        {
            old_pos = transform.position;
            old_rot = transform.rotation;
            collided = false;
            StartCoroutine("Wait");
        }
	}

    void OnTriggerStay(Collider other)
    {
        if(other.gameObject.name != "joint")
        {
            collided = true;
        }
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.1f);
        waiting = true;
    }
}
