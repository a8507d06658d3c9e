/*
 * Fills a UI Text with the string at my_id from a localise component found by the "localize" tag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class getmytext : MonoBehaviour {

	public int my_id;

	Text text;
	localise localize;
	void OnEnable()
	{
		StartCoroutine ("GetText");
	}

	public bool beb;
	void Awake()
	{
		StartCoroutine ("GetText");
	}

	/// <summary>
	/// Started from both Awake and OnEnable, so on first activation it can run twice, and each run
	/// writes the same text.
	/// </summary>
	IEnumerator GetText()
	{
		if (beb) {
			print ("111111111111111");
			}
		// Waits 0.1 seconds before looking up the tagged localise object, which gives it frames to
		// set up.
		yield return new WaitForSeconds (0.1f);
		localize = GameObject.FindGameObjectWithTag ("localize").GetComponent<localise> ();
		text = GetComponent<Text> ();
		string str = localize.language[my_id];
		// Double underscores in stored strings become line breaks.
		str = str.Replace ("__", "\n");
		text.text = str;

	}

	string ManageText(string InText)
	{
		// Replaces only the first literal backslash-n pair with a real newline.
		int index = InText.IndexOf("\\n");
		InText = InText.Remove(index, 2);
		InText = InText.Insert(index, "\n");
		return InText;
	}


	void Update () {
	
	}
}
