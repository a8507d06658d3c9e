/*
 * ToDestroy forwards a "destr" message to the object tagged MainCamera, which Awake finds once.
 */
using UnityEngine;

public class helper : MonoBehaviour {

	GameObject cam;

	void Awake()
	{
		cam = GameObject.FindGameObjectWithTag ("MainCamera");
	}

	public void ToDestroy()
	{
		cam.SendMessage ("destr", SendMessageOptions.DontRequireReceiver);
		}

}
