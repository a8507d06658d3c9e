// The users' builds part of scene 1, as the Unity editor had it: the object tagged firebase with the game's firebase_manager,
// and its view under the GUI (the list of entries, the page, the nick field, the already-taken message).
using UnityEngine;
using UnityEngine.UI;

public static class Users
{
	/// <summary>
	/// Builds the firebase object, active and tagged, inside the GUI, and under it three views that
	/// all start inactive: the list, the nick field and the already-taken message.
	/// </summary>
	public static void Build(Transform gui)
	{
		// global:: is needed because inside Users the name Build means this method, not the Build
		// class.
		GameObject firebase = global::Build.Ui("firebase", gui, true, "firebase");
		firebase_manager manager = firebase.AddComponent<firebase_manager>();

		GameObject view = global::Build.Ui("users_mechs", firebase.transform, false);
		view.AddComponent<Image>().sprite = global::Build.Blank();
		((RectTransform)view.transform).sizeDelta = new Vector2(1280, 720);
		manager.users_gui = view;
		manager.buttons = (RectTransform)global::Build.Ui("list", view.transform).transform;
		// The view is 1280 by 720; the page text sits 320 below its centre, inside the lower half
		// of 360, and starts at 1/1.
		manager.page_text = global::Build.Label("page", view.transform, "1/1");
		manager.page_text.transform.localPosition = new Vector3(0, -320, 0);
		manager.mech_button = Entry();

		GameObject nick = global::Build.Ui("nick", firebase.transform, false);
		nick.transform.localPosition = new Vector3(0, 40, 0);
		nick.AddComponent<Image>().sprite = global::Build.Blank();
		manager.sender_input = nick.AddComponent<InputField>();
		// The field's textComponent is a Text child of its own.
		manager.sender_input.textComponent = global::Build.Label("Text", nick.transform);

		GameObject already = global::Build.Ui("already", firebase.transform, false);
		already.AddComponent<Image>().sprite = global::Build.Blank();
		((RectTransform)already.transform).sizeDelta = new Vector2(600, 300);
		global::Build.Label("Text", already.transform, "This name is already taken by another player. Rename the build and send it again.");
		// The ok button sits 100 below the message's centre; no click handler is added here.
		GameObject ok = global::Build.Ui("ok", already.transform);
		ok.transform.localPosition = new Vector3(0, -100, 0);
		ok.AddComponent<Image>().sprite = global::Build.Blank();
		ok.AddComponent<Button>();
		manager.already_mess = already;
	}

	// one entry of the list: a load button of users' builds with its name, picture, sender, rating and the two vote buttons
	static GameObject Entry()
	{
		// A 360 by 240 entry: picture 300 by 180 at the centre, name 100 above, nick and rating
		// 100 below with rating 120 to the right, and the vote buttons at y 60.
		GameObject mech = global::Build.Ui("mech", null);
		((RectTransform)mech.transform).sizeDelta = new Vector2(360, 240);
		mech.AddComponent<Image>().sprite = global::Build.Blank();
		mech.AddComponent<Button>();
		// This load_button is marked user_mechs and gets no folder, unlike the main menu's.
		mech.AddComponent<load_button>().user_mechs = true;
		GameObject ico = global::Build.Ui("ico", mech.transform);
		((RectTransform)ico.transform).sizeDelta = new Vector2(300, 180);
		ico.AddComponent<Image>().sprite = global::Build.Blank();
		global::Build.Label("name", mech.transform).transform.localPosition = new Vector3(0, 100, 0);
		global::Build.Label("nick", mech.transform).transform.localPosition = new Vector3(0, -100, 0);
		global::Build.Label("rating", mech.transform).transform.localPosition = new Vector3(120, -100, 0);
		Vote(mech.transform, "pluse", true, 150);
		Vote(mech.transform, "minus", false, -150);
		return global::Build.Prefab(mech);
	}

	/// <summary>
	/// pluse is true for the plus button at x 150 and false for minus at -150; each is 50 by 50.
	/// </summary>
	static void Vote(Transform mech, string name, bool pluse, float x)
	{
		GameObject b = global::Build.Ui(name, mech);
		b.transform.localPosition = new Vector3(x, 60, 0);
		((RectTransform)b.transform).sizeDelta = new Vector2(50, 50);
		b.AddComponent<Image>().sprite = global::Build.Blank();
		b.AddComponent<Button>();
		b.AddComponent<rating_change>().rating_pluse = pluse;
	}
}
