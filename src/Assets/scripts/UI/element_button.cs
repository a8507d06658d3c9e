/*
 * Block menu button: keeps an index, is named after that constructor block, and passes the index
 * to Changeobj.
 */
using UnityEngine;

public class element_button : MonoBehaviour {

	public int index;
	GameObject cam;

	void Awake () {
		cam = GameObject.FindGameObjectWithTag ("MainCamera");
	}

	void SetIndex (int i) {
		index = i;
		name = cam.GetComponent<constructor> ().objs [i].name;
	}

	public void SendChange () {
		cam.GetComponent<constructor> ().Changeobj (index);
	}
}
