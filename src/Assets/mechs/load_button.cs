/*
 * A save-list button. SendLoad opens target_file from folder through the camera's constructor, or
 * for user mechs asks the object tagged "firebase" to load the mech named by this button's "name"
 * label. SendRemove asks the camera to remove the file and then deletes the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class load_button : MonoBehaviour {

	public bool user_mechs;
	GameObject firebase_manager;

	public string folder = "/saves1/";
	public string target_file;

	GameObject cam;

	void Awake () {
		cam = GameObject.FindGameObjectWithTag ("MainCamera");

		if (user_mechs) {
			firebase_manager = GameObject.FindGameObjectWithTag ("firebase");
			}
		}

	/// <summary>
	/// target_file is filled by a "TakeTarget" message, so it must arrive before SendLoad or
	/// SendRemove.
	/// </summary>
	void TakeTarget(string s)
	{
		print (s);
		target_file = s;
	}


	public void SendRemove()
	{
		cam.SendMessage("Remove", target_file, SendMessageOptions.DontRequireReceiver);

		Destroy (gameObject);
		}

	void OnDestroy()
	{
		
	}

	public void SendLoad()
	{
		if (!user_mechs) {	
			cam.GetComponent<constructor> ().LoadTranslator (target_file, folder);
			}else
			{
			firebase_manager.SendMessage ("LoadApparat", transform.Find ("name").GetComponent<Text> ().text, SendMessageOptions.DontRequireReceiver);
			}
	}
}
