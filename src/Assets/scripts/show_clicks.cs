/*
 * Optionally spawns a click_obj marker under this object for each new touch, and for each mouse
 * press in the editor. The setting is saved in PlayerPrefs and shown on a toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class show_clicks : MonoBehaviour {

	private bool enable_clicks;
	public GameObject click_obj;
	private GameObject temp;
	public Toggle tog;

	private void Awake()
	{
		// A missing key reads as 0 and falls to the off branch; any other stored value leaves the
		// toggle and the flag unchanged.
		if(PlayerPrefs.GetInt("ShowTouches") == 1)  
		{
			
				tog.isOn = true;
				enable_clicks = true;
		} 
		else if(PlayerPrefs.GetInt("ShowTouches") == 0)
		{
			tog.isOn = false;
			enable_clicks = false;
		}
	}

	public void en_clics ()
	{
		if (enable_clicks) {
			PlayerPrefs.SetInt ("ShowTouches", 0); 
			enable_clicks = false;
		} else {
			PlayerPrefs.SetInt ("ShowTouches", 1); 
			enable_clicks = true;
		}
		print (enable_clicks);
	}

	void Update () {
	
	    if (enable_clicks)
		{
			
			foreach (Touch t in Input.touches) {

				if(t.phase == TouchPhase.Began)
				{

					temp = Instantiate (click_obj);
					temp.transform.SetParent (transform);
					temp.SendMessage( "enter" , t.fingerId , SendMessageOptions.DontRequireReceiver );
				}

			}

			if (Application.isEditor)
			{

				if (Input.GetMouseButtonDown (0)) {

					temp = Instantiate (click_obj);
					temp.transform.SetParent (transform);
					// Editor mouse presses pass the fixed id 90 instead of a finger id.
					temp.SendMessage( "enter" , 90 , SendMessageOptions.DontRequireReceiver );
				}

			}

		}
	
	}
}
