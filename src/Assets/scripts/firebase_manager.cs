/*
 * Lists shared builds, either from the Firebase Realtime Database "mechs" node or from .gn files
 * saved locally in saves_from_base, and pages them into buttons. It can also load one build into
 * the constructor, change a build's rating, check the device against "ban_list", and upload a
 * local save. Every list query goes through Ask, which keeps a single ValueChanged subscription in
 * `asked`. The fields mechs, page and from_saves hold the current list, and paging, rating and
 * loading all read them. TakeApparat, TakeBan and TakeSendName each remove their own subscription
 * on their first call, so each of those reads happens once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;
using Firebase;
using Firebase.Database;

public class firebase_manager : MonoBehaviour {

	public GameObject users_gui;
	public RectTransform buttons;
	public GameObject mech_button;
	public Text page_text;
	public InputField sender_input;
	public GameObject already_mess;
	public int page_size = 6;

	private DatabaseReference mechs_ref;
	private DatabaseReference ban_ref;
	private Query asked;

	private GameObject cam;
	private GameObject root_gui;
	private string device_id;
	private string sender_name = "";

	/// <summary>
	/// One list entry: name is the database key or the file name without its extension. ico holds
	/// encoded image bytes, and nick and rating keep their defaults for local saves.
	/// </summary>
	private class user_mech {
		public string name;
		public string nick = "";
		public long rating;
		public byte[] ico;
	}
	private List<user_mech> mechs = new List<user_mech>();
	private bool from_saves;
	/// <summary>
	/// Set by Ask. OrderByChild returns ascending order, so the date and rating lists are flipped
	/// to put the largest values first; the device_id list keeps its order.
	/// </summary>
	private bool reverse;
	private int page;

	void Awake () {
		cam = GameObject.FindGameObjectWithTag ("MainCamera");
		root_gui = GameObject.FindGameObjectWithTag ("GUI");
		device_id = SystemInfo.deviceUniqueIdentifier;

		DatabaseReference reference = FirebaseDatabase.GetInstance (FirebaseApp.DefaultInstance).RootReference;
		mechs_ref = reference.Child ("mechs");
		ban_ref = reference.Child ("ban_list");
	}

	void OnDestroy(){
		StopAsk ();
	}

	////////////
	//LISTS
	////////////

	void GetMechs(){
		users_gui.SetActive (true);
		GetMecsNames ();
	}

	void GetMecsNames(){
		Ask (mechs_ref.OrderByChild ("date"), true);
	}

	void GetMecsNamesForRating(){
		Ask (mechs_ref.OrderByChild ("rating"), true);
	}

	void GetBuildingsByID(string id){
		Ask (mechs_ref.OrderByChild ("device_id").EqualTo (id), false);
	}

	/// <summary>
	/// StopAsk runs first so only one query is subscribed; an answer for a query replaced here is
	/// no longer handled.
	/// </summary>
	private void Ask(Query q, bool rev){
		StopAsk ();
		reverse = rev;
		asked = q;
		asked.ValueChanged += TakeMechs;
	}

	private void StopAsk(){
		if (asked != null) {
			asked.ValueChanged -= TakeMechs;
			asked = null;
		}
	}

	/// <summary>
	/// Unsubscribing first makes the list a one-time read rather than one that redraws on every
	/// database change. On an error the old list and buttons stay as they were.
	/// </summary>
	private void TakeMechs(object sender, ValueChangedEventArgs args){
		StopAsk ();
		if (args.DatabaseError != null) {
			Debug.Log (args.DatabaseError.Message);
			return;
		}
		mechs.Clear ();
		foreach (DataSnapshot s in args.Snapshot.Children) {
			user_mech m = new user_mech ();
			m.name = s.Key;
			if (s.Child ("nick").Exists) {
				m.nick = s.Child ("nick").Value.ToString ();
			}
			if (s.Child ("rating").Exists) {
				m.rating = Convert.ToInt64 (s.Child ("rating").Value);
			}
			if (s.Child ("jpg").Exists) {
				m.ico = Convert.FromBase64String (s.Child ("jpg").Value.ToString ());
			}
			mechs.Add (m);
		}
		if (reverse) {
			mechs.Reverse ();
		}
		from_saves = false;
		page = 0;
		ShowPage ();
	}

	void LoadSaves(){
		StopAsk ();
		mechs.Clear ();
		string folder = Application.persistentDataPath + "/saves_from_base/";
		if (Directory.Exists (folder)) {
			DirectoryInfo dir = new DirectoryInfo (folder);
			foreach (FileInfo f in dir.GetFiles ()) {
				// Only .gn files become entries, and a same-named .jpg is their icon.
				// tempory_user_mech.gn, written by TakeApparat, sits in this folder and is listed
				// while it exists.
				if (f.Extension == ".gn") {
					user_mech m = new user_mech ();
					m.name = Path.GetFileNameWithoutExtension (f.Name);
					if (File.Exists (folder + m.name + ".jpg")) {
						m.ico = File.ReadAllBytes (folder + m.name + ".jpg");
					}
					mechs.Add (m);
				}
			}
		}
		from_saves = true;
		page = 0;
		ShowPage ();
	}

	void LeftPage(){
		if (page > 0) {
			page--;
			ShowPage ();
		}
	}

	void RightPage(){
		// With page_size 6 and 13 entries there are pages 0 to 2; at page 2, 3 × 6 = 18 is not
		// below 13, so the page stays.
		if ((page + 1) * page_size < mechs.Count) {
			page++;
			ShowPage ();
		}
	}

	private void ShowPage(){
		// Sprites made by ShowPage own their textures and are destroyed with them, while the
		// prefab's sprite is shared and must be kept. Comparing against it tells the two apart.
		Sprite prefab_ico = mech_button.transform.Find ("ico").GetComponent<Image> ().sprite;
		for (int i = 0; i < buttons.childCount; i++) {
			Sprite ico = buttons.GetChild (i).Find ("ico").GetComponent<Image> ().sprite;
			if (ico != prefab_ico) {
				Destroy (ico.texture);
				Destroy (ico);
			}
			// Destroy takes effect at the end of the frame, so childCount does not shrink while
			// this loop runs.
			Destroy (buttons.GetChild (i).gameObject);
		}
		// This is ceiling division: 13 entries give (13 + 5) / 6 = 3 pages, and an empty list
		// still shows "1/1". The clamp keeps page valid after the list shrinks.
		int pages = Mathf.Max (1, (mechs.Count + page_size - 1) / page_size);
		page = Mathf.Clamp (page, 0, pages - 1);
		for (int i = page * page_size; i < mechs.Count && i < (page + 1) * page_size; i++) {
			user_mech m = mechs [i];
			int n = i - page * page_size;
			GameObject b = Instantiate (mech_button) as GameObject;
			b.name = "mech" + n;
			b.transform.SetParent (buttons, false);
			// Three columns 400 apart and rows 260 apart: n = 4 is column 1, row 1, giving (0,
			// -130).
			b.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-400f + (n % 3) * 400f, 130f - (n / 3) * 260f);
			b.transform.Find ("name").GetComponent<Text> ().text = m.name;
			b.transform.Find ("nick").GetComponent<Text> ().text = m.nick;
			b.transform.Find ("rating").GetComponent<Text> ().text = from_saves ? "" : m.rating.ToString ();
			if (m.ico != null) {
				// LoadImage replaces the 2×2 placeholder size with the image's own size.
				Texture2D tex = new Texture2D (2, 2);
				tex.LoadImage (m.ico);
				b.transform.Find ("ico").GetComponent<Image> ().sprite = Sprite.Create (tex, new Rect (0f, 0f, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
			}
		}
		page_text.text = (page + 1).ToString () + "/" + pages.ToString ();
	}

	void BackToUsetMechs(){
		users_gui.SetActive (true);
		// The database list is fetched again only when it is empty; a list of local saves is
		// redrawn even when empty.
		if (mechs.Count == 0 && !from_saves) {
			GetMecsNames ();
		} else {
			ShowPage ();
		}
	}

	void DisableGui(){
		users_gui.SetActive (false);
	}

	void ClearData(){
		StopAsk ();
		mechs.Clear ();
		from_saves = false;
		page = 0;
		for (int i = 0; i < buttons.childCount; i++) {
			Destroy (buttons.GetChild (i).gameObject);
		}
		users_gui.SetActive (false);
	}

	////////////
	//LOAD
	////////////

	void LoadApparat(string name){
		if (from_saves) {
			LoadFromFolder (name, name);
		} else {
			mechs_ref.Child (name).ValueChanged += TakeApparat;
		}
	}

	/// <summary>
	/// Unsubscribes through the sender, since LoadApparat subscribed on the child reference
	/// directly.
	/// </summary>
	private void TakeApparat(object sender, ValueChangedEventArgs args){
		((Query)sender).ValueChanged -= TakeApparat;
		if (args.DatabaseError != null || !args.Snapshot.Exists) {
			return;
		}
		string name = args.Snapshot.Key;
		string folder = Application.persistentDataPath + "/saves_from_base/";
		if (!Directory.Exists (folder)) {
			Directory.CreateDirectory (folder);
		}
		// a build to try goes to the temporary file that the constructor deletes once loaded
		File.WriteAllBytes (folder + "tempory_user_mech.gn", Convert.FromBase64String (args.Snapshot.Child ("gn").Value.ToString ()));
		// The constructor reads the temporary file, while SetLoadedApparatName receives the
		// build's database key.
		LoadFromFolder (name, "tempory_user_mech");
	}

	private void LoadFromFolder(string name, string file){
		cam.SendMessage ("SetLoadedApparatName", name, SendMessageOptions.DontRequireReceiver);
		cam.GetComponent<constructor> ().LoadTranslator (file, "/saves_from_base/");
	}

	////////////
	//RATING
	////////////

	void RatingPluse(string name){
		ChangeRating (name, 1);
	}

	void RatingMinus(string name){
		ChangeRating (name, -1);
	}

	private void ChangeRating(string name, long d){
		if (string.IsNullOrEmpty (name)) {
			return;
		}
		// The transaction applies d to the server's current value. A missing rating returns Abort,
		// so no rating node is created for an absent build.
		mechs_ref.Child (name).Child ("rating").RunTransaction (data => {
			if (data.Value == null) {
				return TransactionResult.Abort ();
			}
			data.Value = Convert.ToInt64 (data.Value) + d;
			return TransactionResult.Success (data);
		});
		// The shown rating changes at once, whatever the transaction's result.
		if (!from_saves) {
			foreach (user_mech m in mechs) {
				if (m.name == name) {
					m.rating += d;
					ShowPage ();
					break;
				}
			}
		}
	}

	////////////
	//SEND
	////////////

	void CheckBanList(string id){
		ban_ref.Child (id).ValueChanged += TakeBan;
	}

	private void TakeBan(object sender, ValueChangedEventArgs args){
		((Query)sender).ValueChanged -= TakeBan;
		if (args.DatabaseError != null) {
			Debug.Log (args.DatabaseError.Message);
			return;
		}
		// BanControl receives true when this device id has no entry in ban_list.
		cam.SendMessage ("BanControl", !args.Snapshot.Exists, SendMessageOptions.DontRequireReceiver);
	}

	void FocusInput(){
		sender_input.gameObject.SetActive (true);
		sender_input.ActivateInputField ();
	}

	void SetSenderName(){
		sender_name = sender_input.text;
		sender_input.gameObject.SetActive (false);
		root_gui.transform.Find ("sender_nick").gameObject.SetActive (false);
	}

	void SetMech(string name){
		mechs_ref.Child (name).ValueChanged += TakeSendName;
	}

	private void TakeSendName(object sender, ValueChangedEventArgs args){
		((Query)sender).ValueChanged -= TakeSendName;
		if (args.DatabaseError != null) {
			Debug.Log (args.DatabaseError.Message);
			return;
		}
		string name = args.Snapshot.Key;
		// An upload is refused when the key exists under another device_id, and a missing
		// device_id also counts as another device. The same device overwrites its own entry.
		if (args.Snapshot.Exists && args.Snapshot.Child ("device_id").Value as string != device_id) {
			already_mess.SetActive (true);
			return;
		}
		string folder = Application.persistentDataPath + "/saves1/";
		Dictionary<string, object> mech = new Dictionary<string, object> ();
		mech ["nick"] = sender_name;
		mech ["device_id"] = device_id;
		// Round-trip ISO 8601 strings sort alphabetically in time order, which the date ordering
		// in GetMecsNames relies on.
		mech ["date"] = DateTime.UtcNow.ToString ("o");
		mech ["rating"] = 0;
		mech ["gn"] = Convert.ToBase64String (File.ReadAllBytes (folder + name + ".gn"));
		if (File.Exists (folder + name + ".jpg")) {
			mech ["jpg"] = Convert.ToBase64String (File.ReadAllBytes (folder + name + ".jpg"));
		}
		// SetValueAsync replaces the whole node, so a re-upload by the same device also resets its
		// rating to 0.
		mechs_ref.Child (name).SetValueAsync (mech);
		Debug.Log ("SendMech " + name);
	}

	void CloseAlreadyMess(){
		already_mess.SetActive (false);
	}
}
