/*
 * Puts the English text or sprite into this object's Text or Image, then switches to the Russian
 * one when the system language is Russian or force_ru is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class help_localise : MonoBehaviour {
	public string txt_ru;
	public Sprite spr_ru;
	public string txt_en;
	public Sprite spr_en;

	public bool force_ru;
	public bool force_en;


	Text text;
	Image img;

	public bool force_cz;
	void Awake () {

		text = GetComponent<Text> ();
		img = GetComponent<Image> ();

		if (text) {
			text.text = txt_en;
		}
		if (img) {
			img.sprite = spr_en;
		}

		if (Application.systemLanguage == SystemLanguage.Russian || force_ru) {
			if (text) {
				text.text = txt_ru;
				}
			if (img)
			{
			// A missing Russian sprite keeps the English one, but the Russian text replaces the
			// English text even if it is empty.
			if (spr_ru != null) {
				img.sprite = spr_ru;
			}
			}
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
