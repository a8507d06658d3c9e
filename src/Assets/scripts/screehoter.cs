using UnityEngine;

public class screehoter : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if (Input.GetKeyDown (KeyCode.Q)) 
		{
		
			Application.CaptureScreenshot ("screen" + Random.Range (1, 999).ToString () + ".png" , 3);

		}

	}
}
