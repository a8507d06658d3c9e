/*
 * Effect flashes the text from white to red in 20 steps of 0.05, then back to white, waiting 0.01
 * seconds per step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class text_effect : MonoBehaviour {

	Text text;
	Color col = Color.white;

	void Awake()
	{

		text = GetComponent<Text> ();

	}

	IEnumerator Effect()
	{
		for (int i = 0 ; i < 20 ; i ++)
		{
			col.g -= 0.05f;
			col.b -= 0.05f;
			text.color = col;
			yield return new WaitForSeconds (0.01f);
		}
		for (int i = 0 ; i < 20 ; i ++)
		{
			col.g += 0.05f;
			col.b += 0.05f;
			text.color = col;
			yield return new WaitForSeconds (0.01f);
		}
	}



	void Update () {
	
	}
}
