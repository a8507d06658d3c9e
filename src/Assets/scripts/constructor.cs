/*
 * A single scene controller for a block-building vehicle game that uses a string field, state, as
 * its mode switch: UI handlers change mode only from the expected state, and Update reads mouse or
 * touch input per mode. Tapping a joint places a preview, Create swaps it for the real block under
 * the hit block, and destroy mode paints and deletes blocks. Saves are flattened into parallel
 * arrays, written with BinaryFormatter as .gn files plus a .jpg thumbnail, and rebuilt block by
 * block by Loading. Money, purchases, save slots and resume data live in PlayerPrefs, while
 * billing, the Firebase manager, analytics and the orbit camera are reached by SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using Firebase;
using Firebase.Database;

/// <summary>
/// Must sit on the GameObject that also carries the Camera used for every raycast and the
/// AudioSource for the start sound, since Awake fetches both with GetComponent; the scene must also
/// hold objects tagged localize, GUI, Player, firebase, orbit_cam and Respawn.
/// </summary>
public class constructor : MonoBehaviour {
	/// <summary>
	/// Number of transforms captured by the last SaveCar call; each per-block array below is sized
	/// to it, with joints included.
	/// </summary>
	private int obj_count;
	/// <summary>
	/// Saved type name for each transform of the build, in GetComponentsInChildren order; joint
	/// slots stay null, and Loading skips them because no palette prefab name matches null.
	/// </summary>
	public string[] object_tupe;
	private float[] obj_pos_x;
	private float[] obj_pos_y;
	private float[] obj_pos_z;
	private float[] obj_rot_x;
	private float[] obj_rot_y;
	private float[] obj_rot_z;
	/// <summary>
	/// Owner id per saved block, copied from menu_image.block_id; a block without one is stamped
	/// with a fixed placeholder before saving.
	/// </summary>
	private String[] blocks_ids;
	/// <summary>
	/// Set by SetLoadedApparatName so that the next Loading marks each created block as coming from
	/// the shared base; Loading clears it when it ends.
	/// </summary>
	private bool is_from_base;
	private GameObject save_chanes_q;
	public Transform[] all_transforms;
	/// <summary>
	/// Running write index for SaveCar's loop. Because it is a field, SaveCar resets it to zero
	/// after the loop; without that reset the next save would start past the end of the freshly
	/// sized arrays.
	/// </summary>
	public int id;
	public int[] ids;
	/// <summary>
	/// For each saved transform, the slot of its parent within the same saved list; the root's slot
	/// and joint slots keep the default 0.
	/// </summary>
	public int[] chaild_of;
	private GameObject user_mechs_play_gui;
	private bool magnet_en;
	/// <summary>
	/// Magnet scripts collected from the build when play starts, so SwitchMagnet can flip them all
	/// in one pass.
	/// </summary>
	List<magnet> magnets = new List<magnet>(0);
	private GameObject magnet_button;
	public Color magnet_on_color;
	public Color magnet_off_color;
	public GameObject bolt;
	/// <summary>
	/// Point and axis used by the rotate buttons, by the bolt in Create and by ChangeHole: the
	/// preview's own transform after CreatePrewiev, or the chosen hole after ChangeHole.
	/// </summary>
	private Transform rotate_anhor;
	private Delay[] del;
	public string device_id;
	/// <summary>
	/// True when the build holds a block whose block_id differs from this device's id; Create then
	/// raises the build notice, and BanControl refuses to send the build.
	/// </summary>
	private bool can_build_ban;
	private GameObject build_natification;
	private GameObject ban_send_mess;
	private GameObject ban_twenty_window;
	/// <summary>
	/// Current mode as a plain string. Nearly every handler checks it before acting, and Update
	/// branches on it each frame, so an unexpected value leaves input with no effect. Values
	/// include main_menu, constructor, destroy, recenter, hole_changer, game, user_mechs and the
	/// dialog modes.
	/// </summary>
	private string state = "null";

	/// <summary>
	/// Chooses what SaveCar does once the file is written: play, loading, users_mech_test or
	/// users_mech_test_const. SaveCar resets it to null afterwards.
	/// </summary>
	private string after_save_state = "play";
	
	private Vector3 touch_pos;
	private Camera cam;
	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// Palette prefab that Create instantiates; Changeobj sets it only for bought items.
	/// </summary>
	private GameObject obj;
	/// <summary>
	/// Preview prefab taken from the selected item's menu_image and placed by CreatePrewiev.
	/// </summary>
	private GameObject obj_priwiev;
	/// <summary>
	/// Palette of placeable prefabs. Its index is shared with all_buttons and with the SetIndex
	/// value sent to each palette button, and the prefab names double as PlayerPrefs purchase keys
	/// and as saved type names.
	/// </summary>
	public GameObject[] objs;
	
	private bool can_build;
	private GameObject root_obj;
	private Rigidbody root_body;
	
	/// <summary>
	/// Object whose collider was last hit in build or destroy mode; in build mode its parent
	/// becomes the parent of the new block.
	/// </summary>
	private GameObject temp_hit_obj;
	
	/// <summary>
	/// Multi-purpose handle whose meaning depends on state: the placement preview in constructor
	/// mode, the block marked for deletion in destroy mode, the custom button being created, or the
	/// wheel chosen for a delay. Many transitions destroy or null it so that one mode does not act
	/// on another mode's object.
	/// </summary>
	private GameObject temp_obj;
	private Rigidbody temp_body;
	private HingeJoint temp_joint;
	
	/// <summary>
	/// Set through the public CanCreate and cleared after each placement and at play start; Create
	/// places nothing while it is false.
	/// </summary>
	private bool can_create;
	private Quaternion inst_rotation;
	
	private GameObject root_gui;
	private Image obj_image;
	private RectTransform constructor_gui;
	private Text build_del_text;
	private Text button_state_text;
	private RectTransform game_gui;
	private RectTransform mes;
	
	private bool rool_wheel;
	private bool rool_back;
	private bool t_left;
	private bool t_right;
	
	/// <summary>
	/// Renderers of the block currently painted red in destroy mode, kept so that ClearPaint can
	/// restore them.
	/// </summary>
	private Renderer[] renders;
	
	/// <summary>
	/// Color of the first renderer of the painted block; ClearPaint puts this one color back on
	/// every renderer.
	/// </summary>
	private Color startColor;
	
	private GameObject respawner;
	//My GUI
	public GameObject button_example;
	
	//Defoult catigories
	private RectTransform buttons_lines;
	private RectTransform buttons_angles;
	private RectTransform buttons_planes;
	private RectTransform buttons_customs;
	private RectTransform buttons_motors;
	private RectTransform buttons_knifes;
	private RectTransform buttons_guns;
	/// <summary>
	/// Palette button for each objs index, built by CreateButtons; the slot of an entry named bolt
	/// stays null because no button is made for it.
	/// </summary>
	private GameObject[] all_buttons;
	/// <summary>
	/// The seven palette category containers, indexed by menu_image.category_index.
	/// </summary>
	private RectTransform[] all_catigories;
	private int area_size;
	private Vector2 temp_size;
	private float temp_button_size;
	private GameObject scroll;
	
	//SAVE PART //
	private RectTransform save_gui;
	private RectTransform save_new;
	private string car_name;
	private InputField input;
	private InputField save_new_input;
	
	//LOAD PART //
	private RectTransform load_gui;
	public GameObject load_button;
	private RectTransform buttons_scroll;
	/// <summary>
	/// Folder passed to Loading when the scene restarts into the constructor; CreateButtons
	/// switches it to the base folder for user builds.
	/// </summary>
	public string folder_for_load = "saves1/";
	private string file_for_load;
	private GameObject load_temp_button;
	
	//ORBIT CAMERA //
	private GameObject orbit_cam;
	
	//RECENTER BUTTON//
	private GameObject recenter_button;
	private Text recenter_button_text;
	private GameObject recenter_help;
	
	//HELP //
	private GameObject help_q_winndow;
	private GameObject help_cursor;
	private GameObject all_helps;
	private GameObject help_scrool_window;
	private GameObject help_build_window;
	private GameObject help_destroy_window;
	
	///Error///
	private GameObject load_mech_error;
	
	///SHOP//
	private int gold;
	private int deleted_gold;
	private int temp_cost;
	private int temp_bay_item_index;
	private Color gold_vis_stat_color;
	private Text gold_vis;
	private GameObject bay_item_window;
	
	///True bay silver///
	private GameObject true_bay_silver_skin;
	private GameObject no_silver_skin;
	/// <summary>
	/// Name of a save whose load found a silver item the player has not bought; CanselNoSilverLoad
	/// deletes that save.
	/// </summary>
	private string temp_load_mech_with_silver;
	private GameObject no_money_window;

	private GameObject shop_window;

	///Billing///
	private GameObject billing;
	private GameObject share_button;
	private GameObject license_message;
	private bool timer_ends = false;
	private float end_time;
	private float temp_time;
	private AudioSource aud;
	public AudioClip start_sound;

	///Localization///
	private localise local;
	private string share_text;
	public int share_text_id = 3;
	private string build_text;
	public int build_text_id = 1;
	private string destroy_text;
	public int destroy_text_id = 2;
	private string building_text;
	public int building_text_id = 24;
	private string destroing_text;
	public int destroing_text_id = 25;
	private string zooming_text;
	public int zooming_id = 26;
	private string back_text;
	public int back_text_id = 27;
	
	///Custom Buttons
	private GameObject controls_q;
	public GameObject custom_button;
	private Vector2 temp_button_pos;
	private GameObject create_button_menu;
	private GameObject create_button_ready;
	private GameObject create_button_select_obj;
	private int custom_buttons_count = 0;
	private GameObject change_obj_rot_help;
	private GameObject select_ico_window;
	private GameObject delete_button_help;

	private GameObject delay_select_obj_menu;
	private GameObject delay_control;
	private Text delay_text;
	private Scrollbar delay_scroll;
	private Text doing_text;
	private Scrollbar doing_scroll;
	
	///Right buttons//
	private GameObject menu;
	private GameObject play_button;
	private GameObject rot_button;
	private GameObject rot_ten_button;
	private GameObject cos_conrol_button;
	private GameObject menu_button;
	private GameObject del_help;
	private GameObject change_hole_button;
	private GameObject accurate_button;

	///Share menu///
	private GameObject share_menu;
	private GameObject record_video_button;
	private GameObject stop_record_button;

	///Firebase
	private GameObject firebase_manager;
	/// <summary>
	/// Set by Save(true) and consumed by SaveCar, which then asks the Firebase manager to upload
	/// the build it just wrote.
	/// </summary>
	private bool send_to_base = false;

	///Slow control//
	private Slider time_slider;

	//NEW HELPS
	private GameObject new_help_window;
	
	private GameObject money_effect;

	/// <summary>
	/// Fills the localized UI strings from local.language using their configured ids, waiting 0.1 s
	/// after Awake instead of reading at once.
	/// </summary>
	private IEnumerator GetText(){
		yield return new WaitForSeconds (0.1f);
		share_text = local.language [share_text_id];
		build_text = local.language [build_text_id];
		destroy_text = local.language [destroy_text_id];
		building_text = local.language [building_text_id];
		destroing_text = local.language [destroing_text_id];
		zooming_text = local.language [zooming_id];
		back_text = local.language [back_text_id];
	}

	private void LicenseError(){
	}

	private void LicenseValid(){
	}

	/// <summary>
	/// Opens the store page in the system browser, then quits the application.
	/// </summary>
	public void BuyGame(){
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.ixvitor.gk");
		
		Application.Quit();
	}
	
	public void QuitGame(){
		Application.Quit();
	}

	//ANALIT
	GameObject analit;

	///OFFER
	private GameObject offer_window;
	private Text offet_cost;
	private string offer_cost_string;

	//BAY SEND
	private GameObject bay_send_window;
	private GameObject sender_input_window;

	//WATS NEW
	private GameObject wats_new;

	//RATE
	private GameObject rate_q;

	//Loaded Apparat name
	private string loaded_mesch_name;

	private GameObject destroy_all_window;
	private GameObject destroy_all_button;

	private GameObject voite_window;
	private GameObject moution_time_control_window;
	private InputField moution_time_control_field;
	private Slider moution_time_control_slider;

	//Accurate move
	private GameObject accurate_editing_window;
	/// <summary>
	/// Direction for each axis, with every component at -1, 0 or 1; the acc_* handlers set it, and
	/// Update applies it during accurate editing.
	/// </summary>
	private Vector3 accurate_moving_vector;
	public float accurate_move_speed = 2.0f;

	private GameObject rename_window;
	private InputField rename_input;

	private GameObject add_save_slot_window;
	private GameObject bay_bolts_window;
	private Image splash_sceen;

	// Use this for initialization
	void Awake () {

		// Caches scene objects and UI elements by tag or child path before any Update runs. If a
		// child under the GUI root is renamed, Find returns null and the following .gameObject or
		// GetComponent call throws, which stops the rest of Awake.
		analit= GameObject.FindGameObjectWithTag("analit");

		local = GameObject.FindGameObjectWithTag("localize").GetComponent<localise>();
		StartCoroutine("GetText");

		aud = GetComponent<AudioSource>();

		orbit_cam = GameObject.FindGameObjectWithTag("orbit_cam");

		respawner =	GameObject.FindGameObjectWithTag("Respawn");

		cam = GetComponent<Camera>();
		
		this.billing = GameObject.FindGameObjectWithTag("billing");
		
		root_gui = GameObject.FindGameObjectWithTag ("GUI");

		firebase_manager = GameObject.FindGameObjectWithTag("firebase");

		help_q_winndow = root_gui.transform.Find ("help_q").gameObject;
		help_cursor = root_gui.transform.Find ("help_cursor").gameObject;
		all_helps = root_gui.transform.Find ("helps").gameObject;
		help_scrool_window = root_gui.transform.Find ("helps/scrool_help").gameObject;
		help_build_window = root_gui.transform.Find ("helps/build_help").gameObject;
		help_destroy_window = root_gui.transform.Find ("helps/destroy_help").gameObject;

		recenter_button = root_gui.transform.Find ("recenter").gameObject;
		recenter_button_text = root_gui.transform.Find ("recenter/Text").GetComponent<Text> ();
		recenter_help = root_gui.transform.Find ("recenter_help").gameObject;

		share_button = root_gui.transform.Find ("camera").gameObject;

		obj_image = root_gui.transform.Find("constructor/obj_img").GetComponent<Image>();
		constructor_gui = root_gui.transform.Find ("constructor").GetComponent<RectTransform> ();
		build_del_text = constructor_gui.Find ("build/Text").GetComponent<Text> ();
		button_state_text = constructor_gui.Find ("destroy/Text").GetComponent<Text> ();
		mes = root_gui.transform.Find ("mes").GetComponent<RectTransform> ();

		buttons_lines = root_gui.transform.Find("constructor/elements/bodies/buttons").GetComponent<RectTransform>();
		buttons_angles = root_gui.transform.Find("constructor/elements/wheels/buttons").GetComponent<RectTransform>();
		buttons_planes = root_gui.transform.Find("constructor/elements/mechs/buttons").GetComponent<RectTransform>();
		buttons_customs = root_gui.transform.Find("constructor/elements/waters/buttons").GetComponent<RectTransform>();
		buttons_motors = root_gui.transform.Find("constructor/elements/flyes/buttons").GetComponent<RectTransform>();
		buttons_knifes = root_gui.transform.Find("constructor/elements/knifes/buttons").GetComponent<RectTransform>();
		buttons_guns = root_gui.transform.Find("constructor/elements/guns/buttons").GetComponent<RectTransform>();
		// The order here must match the menu_image.category_index values used by CreateButtons:
		// index 0 is the bodies container bound above and 6 the guns one.
		all_catigories = new RectTransform[7];
		all_catigories [0] = buttons_lines;
		all_catigories [1] = buttons_angles;
		all_catigories [2] = buttons_planes;
		all_catigories [3] = buttons_customs;
		all_catigories [4] = buttons_motors;
		all_catigories [5] = buttons_knifes;
		all_catigories [6] = buttons_guns;
		scroll = root_gui.transform.Find ("constructor/elements").gameObject;
		
		game_gui = root_gui.transform.Find ("controls").GetComponent<RectTransform> ();
		
		save_gui = root_gui.transform.Find ("save_gui").GetComponent<RectTransform> ();

		save_new = root_gui.transform.Find ("save_new").GetComponent<RectTransform> ();
		load_gui = root_gui.transform.Find ("main_menu").GetComponent<RectTransform> ();
		buttons_scroll = load_gui.transform.Find("back/load_scroll/buttons").GetComponent<RectTransform>();

		load_mech_error = root_gui.transform.Find ("mech_load_error").gameObject;

		menu = root_gui.transform.Find ("menu_window").gameObject;
		play_button = root_gui.transform.Find("constructor/play").gameObject;
		rot_ten_button = root_gui.transform.Find("constructor/rot_ten").gameObject;
		rot_button = root_gui.transform.Find ("constructor/rot").gameObject;
		cos_conrol_button = root_gui.transform.Find ("constructor/cos_control").gameObject;
		menu_button = root_gui.transform.Find ("constructor/menu").gameObject;
		accurate_button = root_gui.transform.Find ("constructor/accurate").gameObject;

		change_hole_button = root_gui.transform.Find ("constructor/hole_change").gameObject;

	    del_help = root_gui.transform.Find ("constructor/del_help").gameObject;
		
		controls_q = root_gui.transform.Find ("controls_q").gameObject;
		
		create_button_menu = root_gui.transform.Find ("create_button").gameObject;
		create_button_ready = create_button_menu.transform.Find ("ready").gameObject;
		create_button_select_obj = root_gui.transform.Find ("create_button_select_obj").gameObject;
		change_obj_rot_help = root_gui.transform.Find ("create_button_rot_obj").gameObject;
		delete_button_help = root_gui.transform.Find ("destroy_button_help").gameObject;
		select_ico_window = root_gui.transform.Find ("create_button_ico").gameObject;
		
		delay_select_obj_menu = root_gui.transform.Find ("delay_select_obj_help").gameObject;
		delay_control = root_gui.transform.Find ("delay_controler").gameObject;
		delay_text = delay_control.transform.Find ("Panel/delay_text").GetComponent<Text> ();
		delay_scroll = delay_control.transform.Find ("Panel/delay_scroll").GetComponent<Scrollbar> ();
		doing_text = delay_control.transform.Find ("Panel/doing_text").GetComponent<Text> ();
		doing_scroll = delay_control.transform.Find ("Panel/doing_scroll").GetComponent<Scrollbar> ();

		gold_vis = constructor_gui.Find ("money/Text").GetComponent<Text> ();
		gold_vis_stat_color = gold_vis.color;
		bay_item_window = constructor_gui.Find ("true_bay_element").gameObject;
		true_bay_silver_skin= constructor_gui.Find ("true_bay_silver_skin").gameObject;
		no_silver_skin = constructor_gui.Find ("no_silver_skin").gameObject;
		no_money_window = constructor_gui.Find ("no_money").gameObject;

		shop_window = constructor_gui.Find ("shop").gameObject;

		share_menu = root_gui.transform.Find ("share_menu").gameObject;
		record_video_button = share_menu.transform.Find ("record").gameObject;
		stop_record_button = share_menu.transform.Find ("stop").gameObject;

		time_slider = root_gui.transform.Find ("controls/time").GetComponent<Slider> ();
		new_help_window = root_gui.transform.Find ("new_helps").gameObject;

		money_effect = root_gui.transform.Find ("controls/money").gameObject;

		offer_window = root_gui.transform.Find ("offer").gameObject;
		offet_cost =offer_window.transform.Find ("cost").GetComponent<Text> ();

		bay_send_window = root_gui.transform.Find ("send_cost").gameObject;
		sender_input_window = root_gui.transform.Find ("sender_nick").gameObject;

		wats_new = root_gui.transform.Find ("wats_new").gameObject;

		rate_q = root_gui.transform.Find ("constructor/rate_q").gameObject;

		destroy_all_window = root_gui.transform.Find ("constructor/destroy_all").gameObject;
		destroy_all_button = root_gui.transform.Find ("constructor/destroy_all_button").gameObject;

		voite_window = root_gui.transform.Find ("load_users_mech/voite").gameObject;
		build_natification = root_gui.transform.Find ("constructor/build_1").gameObject;
		ban_send_mess = root_gui.transform.Find ("constructor/send_ban").gameObject;
		ban_twenty_window = root_gui.transform.Find ("constructor/send_ban_20").gameObject;

		accurate_editing_window = root_gui.transform.Find ("accurate_editing").gameObject;

		magnet_button = root_gui.transform.Find ("controls/magnet").gameObject;

		save_chanes_q = root_gui.transform.Find ("constructor/save_changes_q").gameObject;

		user_mechs_play_gui = root_gui.transform.Find ("load_users_mech").gameObject;

		rename_window = root_gui.transform.Find ("rename").gameObject;
		rename_input = root_gui.transform.Find ("rename/Panel/name").GetComponent<InputField>();

		add_save_slot_window = root_gui.transform.Find ("main_menu/save_slot").gameObject;
		bay_bolts_window = root_gui.transform.Find ("main_menu/no_money").gameObject;

		splash_sceen = root_gui.transform.Find ("splash").GetComponent<Image>();

		// Identifies this device as the owner of every block it places; saved block ids are
		// compared with it to raise can_build_ban.
		device_id= SystemInfo.deviceUniqueIdentifier;
		
		input = save_gui.Find("Panel/name").GetComponent<InputField>();
		save_new_input = save_new.Find ("Panel/name").GetComponent<InputField>();
		
		this.root_obj = GameObject.FindGameObjectWithTag ("Player");
		
		root_body = root_obj.GetComponent<Rigidbody> ();
		
		// First-run reset: if the marker key is absent, all PlayerPrefs are wiped, the marker is
		// written and the balance starts at 100. This branch therefore runs once per install
		// unless prefs are cleared.
		if (!PlayerPrefs.HasKey ("delete")) {
			PlayerPrefs.DeleteAll ();
			PlayerPrefs.SetInt ("delete", 1);
			PlayerPrefs.SetInt ("money", 100);
		}

		// A stored TempName means the scene was reloaded to resume a build, so the main menu is
		// hidden here and CreateButtons later reloads that build.
		if (PlayerPrefs.HasKey ("TempName")) {
			load_gui.gameObject.SetActive (false);
		}
		// Both coroutines start now but run after Awake; CreateButtons waits 0.2 s before it
		// builds the palette and picks the start screen.
		StartCoroutine("SplashOut");
		StartCoroutine ("CreateButtons");

		if (analit != null) {
		}

		// Fallback balance for the case where the marker exists but the money key does not.
		if (!PlayerPrefs.HasKey ("money")) {
			PlayerPrefs.SetInt ("money", 19);
		}

		UpdateMoney ();

		// New installs get three save slots; BaySaveSlot adds more.
		if (!PlayerPrefs.HasKey ("SaveSlots")) {
			PlayerPrefs.SetInt ("SaveSlots", 3);
		}

		// Counts scene loads. The rating prompt shows only on the load where the count is exactly
		// 15 and not again as the count keeps rising.
		PlayerPrefs.SetInt ("Rate", PlayerPrefs.GetInt ("Rate") + 1);
		if (PlayerPrefs.GetInt ("Rate") == 15) {
			rate_q.SetActive (true);
		}

	}

	/// <summary>
	/// Lowers the splash image's alpha by 0.05 in 20 steps 0.05 s apart, about one second in all;
	/// an opaque image ends fully transparent.
	/// </summary>
	private IEnumerator SplashOut(){
		Color start_col = splash_sceen.color;
		for (int i = 0; i < 20; i++) {
			yield return new WaitForSeconds (0.05f);
			start_col.a -= 0.05f;
			splash_sceen.color = start_col;
		}
	}

	/// <summary>
	/// Raises alpha by 0.05 in 20 steps 0.01 s apart, then reloads the current scene, so Awake and
	/// CreateButtons run again and pick up TempName if it is set.
	/// </summary>
	private IEnumerator SplashIn(){
		Debug.Log ("SplashIN");
		Color start_col = splash_sceen.color;
		for (int i = 0; i < 20; i++) {
			yield return new WaitForSeconds (0.01f);
			start_col.a += 0.05f;
			splash_sceen.color = start_col;
		}
		Application.LoadLevel (Application.loadedLevel);
	}

	public void RateGame(){
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.ixvitor.gkcn");
	}

	/// <summary>
	/// Rewrites every .gn save so that all its block ids equal this device's id, creating the id
	/// array when a file lacks one, then records in PlayerPrefs that the update ran.
	/// </summary>
	private void UpdateSaves(){
		Debug.Log ("update");
		machine data = new machine ();
		if (!Directory.Exists (Application.persistentDataPath + "/saves1")) {
			Directory.CreateDirectory (Application.persistentDataPath + "/saves1");
		}
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/saves1/");
		FileInfo[] info = dir.GetFiles();
		foreach(FileInfo f in info)
		{
			if(f.Extension == ".gn"){
				BinaryFormatter bf = new BinaryFormatter();
				Debug.Log(f.FullName);
				FileStream file = File.Open(f.FullName,FileMode.Open);
				// A file that fails to deserialize is deleted together with its thumbnail. The
				// method then returns at once, so the remaining files are not processed in this
				// call and the completion flag is not written.
				try{
					data = (machine)bf.Deserialize(file);
				}catch (Exception){
					file.Close();
					File.Delete (f.FullName);
					File.Delete (Application.persistentDataPath + "/saves1/" + Path.GetFileNameWithoutExtension (f.Name) + ".jpg");

					return;
				}
				file.Close();
				if(data.block_id == null){
					Debug.Log("block id null");
					data.block_id = new string[data.obj_count];
				}
				for(int i = 0; i < data.block_id.Length; i++){
					data.block_id[i] = device_id;
				}
				Debug.Log(data.block_id[0]);
				Debug.Log(device_id);
				BinaryFormatter newbf = new BinaryFormatter();
				// The file is deleted and recreated rather than written over, so the new stream
				// starts empty.
				File.Delete(f.FullName);
				FileStream fil = File.Create(f.FullName);
				newbf.Serialize(fil,data);
				fil.Close();
			}
		}
		PlayerPrefs.SetInt ("SavesUpdatedForId2",1);
	}

	private void OfferCurensyCode(string code){
		
	}

	/// <summary>
	/// Receives the offer price as text and shows it unchanged in the offer window.
	/// </summary>
	private void OfferCost(string cost){
		offer_cost_string = cost;
		offet_cost.text = offer_cost_string;
	}

	private void GoToOffer(){
		state = "offer";
		offer_window.SetActive (true);
	}

	/// <summary>
	/// The purchase goes through the billing object; GetOffer performs the unlock.
	/// </summary>
	public void TrueGetOffer(){
		this.billing.SendMessage ("TrueBay", "offer", SendMessageOptions.DontRequireReceiver);
	}

	public void CanselOffer(){
		state = "constructor";
		offer_window.SetActive (false);
	}

	/// <summary>
	/// Unlocks the fixed palette entries 1, 3, 5 and 9: each is marked bought, its lock is hidden
	/// and its name is stored in PlayerPrefs, so CreateButtons keeps it unlocked on later loads.
	/// The Offer key is then set.
	/// </summary>
	private void GetOffer() {
		objs [1].GetComponent<menu_image> ().bayed = true;
		all_buttons [1].transform.Find ("lock").gameObject.SetActive (false);
		PlayerPrefs.SetInt (objs [1].name, 1);

		objs [3].GetComponent<menu_image> ().bayed = true;
		all_buttons [3].transform.Find ("lock").gameObject.SetActive (false);
		PlayerPrefs.SetInt (objs [3].name, 1);

		objs [5].GetComponent<menu_image> ().bayed = true;
		all_buttons [5].transform.Find ("lock").gameObject.SetActive (false);
		PlayerPrefs.SetInt (objs [5].name, 1);

		objs [9].GetComponent<menu_image> ().bayed = true;
		all_buttons [9].transform.Find ("lock").gameObject.SetActive (false);
		PlayerPrefs.SetInt (objs [9].name, 1);

		PlayerPrefs.SetInt ("Offer", 100);

		CanselOffer ();
	}

	/// <summary>
	/// Credits money only during play, and outside the game state the amount is dropped. The effect
	/// object is told first, then PlayerPrefs and the counter are updated.
	/// </summary>
	private void AddMoney(int m){
		if (state == "game") {
			money_effect.SendMessage ("AddMoney", m, SendMessageOptions.DontRequireReceiver);
			PlayerPrefs.SetInt ("money", PlayerPrefs.GetInt ("money") + m);
			UpdateMoney ();
		}
	}

	public void GetMoneyBack(){
		this.billing.SendMessage ("TrueGetMoneyBack", SendMessageOptions.DontRequireReceiver);
	}

	////////////////
	//USER_MECHS
	///////////////

	public void OpenUsersMechs(){
		// Acts only from the main menu: it logs analytics, clears any pending vote target, hides
		// the constructor and menu UI, and asks the Firebase manager to fetch the shared builds.
		if (state == "main_menu") {
			if (analit != null) {
				analit.SendMessage("SetCat", "Base", SendMessageOptions.DontRequireReceiver);
				analit.SendMessage("SendEvent", "OPenBase", SendMessageOptions.DontRequireReceiver);
			}

			voite_window.SetActive(false);

			loaded_mesch_name = null;
			
			menu.SetActive (false);
			recenter_button.SetActive (false);
			constructor_gui.gameObject.SetActive (false);
			load_gui.gameObject.SetActive (false);
			firebase_manager.SendMessage("GetMechs",SendMessageOptions.DontRequireReceiver);
			state = "user_mechs";
		}
	}

	/// <summary>
	/// Performs the same UI reset as OpenUsersMechs but without the state check. It also hides the
	/// play HUD for user builds and asks the manager to return to its list instead of fetching
	/// anew.
	/// </summary>
	public void BackToUserMechs(){
		voite_window.SetActive(false);

		loaded_mesch_name = null;
		
		menu.SetActive (false);
		recenter_button.SetActive (false);
		constructor_gui.gameObject.SetActive (false);
		load_gui.gameObject.SetActive (false);
		user_mechs_play_gui.gameObject.SetActive (false);
		firebase_manager.SendMessage("BackToUsetMechs",SendMessageOptions.DontRequireReceiver);
		state = "user_mechs";
	}

	/// <summary>
	/// Paging, sorting and filtering requests are forwarded to the Firebase manager only while the
	/// shared-build browser is open.
	/// </summary>
	public void OpenSavedUserMechs(){
		if (state == "user_mechs") {
			firebase_manager.SendMessage ("LoadSaves", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void LeftPage(){
		if (state == "user_mechs") {
			firebase_manager.SendMessage("LeftPage",SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void RightPage(){
		if (state == "user_mechs") {
			firebase_manager.SendMessage("RightPage",SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SortByRating(){
		if (state == "user_mechs") {
			firebase_manager.SendMessage("GetMecsNamesForRating",SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SortByDate(){
		if (state == "user_mechs") {
			firebase_manager.SendMessage("GetMecsNames",SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Filters the shared list by this device's id.
	/// </summary>
	public void GetMyApparats(){
		if (state == "user_mechs") {
			firebase_manager.SendMessage("GetBuildingsByID",device_id,SendMessageOptions.DontRequireReceiver);
		}
	}

	public void GetAllApprats(){
		if (state == "user_mechs") {
			firebase_manager.SendMessage("GetMecsNames",SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Remembers the shared build about to be loaded, both in memory and in PlayerPrefs so that it
	/// survives a scene reload; Loading uses it to show the vote window.
	/// </summary>
	private void SetLoadedApparatName(string s){
		is_from_base = true;
		loaded_mesch_name = s;
		PlayerPrefs.SetString ("loaded_apparat", s);
	}

	/// <summary>
	/// Voting sends the remembered name to the Firebase manager and then forgets it in memory and
	/// in PlayerPrefs, so one load allows one vote.
	/// </summary>
	public void VoitePluse(){
		if (state == "constructor") {
			firebase_manager.SendMessage ("RatingPluse", loaded_mesch_name, SendMessageOptions.DontRequireReceiver);
			voite_window.SetActive (false);
			PlayerPrefs.DeleteKey ("loaded_apparat");
			loaded_mesch_name = null;
		}
	}

	public void VoiteMinus(){
		if (state == "constructor") {
			firebase_manager.SendMessage ("RatingMinus", loaded_mesch_name, SendMessageOptions.DontRequireReceiver);
			voite_window.SetActive(false);
			PlayerPrefs.DeleteKey ("loaded_apparat");
			loaded_mesch_name = null;
		}
	}

	/// <summary>
	/// Leaves the browser: the manager is told to drop its data, then state is set to main_menu
	/// before Load, because Load rebuilds the save list only in that state.
	/// </summary>
	public void CloseUserMecs(){
		if (state == "user_mechs") {
			Debug.Log ("close_mechs");
			firebase_manager.SendMessage ("ClearData", SendMessageOptions.DontRequireReceiver);

			state = "main_menu";
			Load ();
		}
	}

	/////////////
	///SEND PART//
	/////////////

	public void SendApparatButton(){
		// Sending needs a positive balance, and otherwise the no-money dialog opens. With money, a
		// ban check for this device is requested from the Firebase manager.
		if (gold > 0) {
			CheckBan ();
		} else {
			state="no_money";
			menu.SetActive(false);
			save_chanes_q.SetActive(false);
			no_money_window.SetActive(true);
		}
	}

	private void CheckBan(){
		firebase_manager.SendMessage ("CheckBanList", device_id, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Handles a ban check result: false does nothing, and true lets the send proceed. A build with
	/// foreign blocks is refused with a message, while an own build needs at least 20 counted
	/// blocks before the paid send dialog opens; for example, 15 blocks opens the under-twenty
	/// window and sets state ban_20.
	/// </summary>
	private void BanControl(bool b){
		if (b) {
			//Can build
			if (!can_build_ban) {
				if (ApparatBlocksCount () >= 20) {
					//send apparat
					state = "send_q";
					menu.SetActive(false);
					bay_send_window.SetActive(true);
				} else {
					//dont send
					menu.SetActive(false);
					ban_twenty_window.SetActive(true);
					state = "ban_20";
				}
			} else {
				menu.SetActive(false);
				bay_send_window.SetActive(false);
				ban_send_mess.SetActive(true);
			}
		}
		else {
		}
	}

	/// <summary>
	/// Counts every transform under root_obj, root_obj's own included, except those named joint,
	/// owheel or body. Inactive objects are not returned by GetComponentsInChildren and so are not
	/// counted.
	/// </summary>
	private int ApparatBlocksCount(){
		Transform[] blocks = root_obj.GetComponentsInChildren<Transform> ();
		int k = 0;
		foreach (Transform t in blocks) {
			if (t.name != "joint" && t.name != "owheel" && t.name != "body") {
				k++;
			}
		}

		return k;
	}

	public void CloseTwentyBan(){
		ban_twenty_window.SetActive (false);
		state = "constructor";
	}

	public void BanSendOk(){
		ban_send_mess.SetActive (false);
		state = "constructor";
	}

	/// <summary>
	/// Empties the build: every direct child of root_obj except joints is destroyed, along with
	/// every custom button including inactive ones, then the ban flag drops. Destroy takes effect
	/// at the end of the frame, so childCount does not shrink during this loop.
	/// </summary>
	public void BanSendRemove(){
		for (int i = 0; i < root_obj.transform.childCount; i++) {
			if (root_obj.transform.GetChild(i).name != "joint") {
				Destroy(root_obj.transform.GetChild(i).gameObject);
			}
		}
		
		custom_button[] b_btns = game_gui.GetComponentsInChildren<custom_button> (true);
		foreach (custom_button btn in b_btns) {
			Destroy(btn.gameObject);
		}
		can_build_ban = false;
		ban_send_mess.SetActive (false);
		
		state = "constructor";
	}

	/// <summary>
	/// Sending costs 10. With at least 10 the fee is taken at once and the sender name input opens;
	/// with less, for example a balance of 9, the no-money dialog opens.
	/// </summary>
	public void BaySendApparat(){
		bay_send_window.SetActive (false);
		if (gold >= 10) {
			
			PlayerPrefs.SetInt ("money", PlayerPrefs.GetInt ("money") - 10);
			UpdateMoney ();
			
			sender_input_window.SetActive(true);
			StateInput();
		} else {
			state = "no_money";
			no_money_window.SetActive(true);
		}
	}

	public void CanselSendApparat(){
		bay_send_window.SetActive (false);
		state = "constructor";
	}

	/// <summary>
	/// Focuses the name field through the Firebase manager; SendMech acts only in the state set
	/// here.
	/// </summary>
	public void StateInput(){
		firebase_manager.SendMessage ("FocusInput", SendMessageOptions.DontRequireReceiver);
		state = "input_constructor_name";
	}

	/// <summary>
	/// Sets the sender name, then saves with send set to true so that SaveCar uploads the build
	/// after writing it; state stays menu until SaveCar sets constructor.
	/// </summary>
	public void SendMech(){
		if (state == "input_constructor_name") {

			if (analit != null) {
				analit.SendMessage("SetCat", "Base", SendMessageOptions.DontRequireReceiver);
				analit.SendMessage("SendEvent", "SendMech", SendMessageOptions.DontRequireReceiver);
			}

			firebase_manager.SendMessage ("SetSenderName", SendMessageOptions.DontRequireReceiver);
			state = "menu";
			Save(true);
		}
	}
	public void AlreadyCloseMess(){
		firebase_manager.SendMessage ("CloseAlreadyMess", SendMessageOptions.DontRequireReceiver);
		}

	/////////////
	///////SHOP//
	/////////////
	
	private void UpdateMoney(){
		// Reloads gold from PlayerPrefs, the only stored balance, and shows it. Zero or a negative
		// value is drawn in red, and any other value in the color read from the label in Awake.
		gold = PlayerPrefs.GetInt ("money");
		gold_vis.text = gold.ToString();
		if (gold > 0) {
			gold_vis.color = gold_vis_stat_color;
		} else {
			gold_vis.color = Color.red;
		}

		}

	public void OpenSite(){
		Application.OpenURL("mailto:support@studio.example?subject=Genius%20Killer");
	}

	public void OpenVK(){
		Application.OpenURL("https://community.example/group");
	}

	public void OpemMenu(){
		if (state == "constructor") {
			menu.SetActive(true);
			state = "menu";
		}
	}

	public void CloseMenu(){
		if (state == "menu") {
			menu.SetActive (false);
			state = "constructor";
		}
	}

	public void Help_q_Yes(){
		if (state == "main_menu") {
			new_help_window.SetActive(true);
			state = "help";
		}
	}

	/// <summary>
	/// Skips the tutorial: enters the constructor, selects palette item 0 and records first_load.
	/// </summary>
	public void Help_q_No(){
		help_q_winndow.SetActive(false);
		recenter_button.SetActive(true);
		state = "constructor";
		Changeobj(0);
		
		PlayerPrefs.SetInt("first_load",1);

		Debug.Log ("no help");

	}

	public void CloseNewHelps(){
		new_help_window.SetActive(false);
		state = "main_menu";
	}

	/// <summary>
	/// Tutorial steps advance in the order scroll, build, destroy, and each step switches the
	/// cursor animation through an Animator bool.
	/// </summary>
	public void SroolHelpNext(){
		help_scrool_window.SetActive(false);
		help_cursor.GetComponent<Animator>().SetBool("build",true);
		help_build_window.SetActive(true);
	}

	public void BuildHelpNext(){
		help_build_window.SetActive(false);
		help_destroy_window.SetActive(true);
		help_cursor.GetComponent<Animator>().SetBool("destroy",true);
	}

	/// <summary>
	/// Ends the tutorial, restores the build and destroy button labels and selects palette item 0.
	/// </summary>
	public void DestroyHelpNext(){
		help_destroy_window.SetActive(false);
		help_cursor.SetActive(false);
		root_gui.transform.Find("helps").gameObject.SetActive(false);
		
		button_state_text.text = destroy_text;
		build_del_text.text = build_text;
		
		recenter_button.SetActive(true);
		state = "constructor";
		Changeobj(0);
	}

	void OnGUI(){
	}

	public void Controlsq(){
		if (state == "constructor") {
			controls_q.SetActive(true);
			state = "controls_q";
		}
	}

	/// <summary>
	/// Starts custom button creation from the controls question. Any leftover preview in temp_obj
	/// is destroyed so that the next tap in Update can use temp_obj for the new button.
	/// </summary>
	public void CreateButton(){
		if (state == "controls_q") {
			if (temp_obj != null) {
				Destroy (temp_obj);
			}
			controls_q.SetActive (false);
			constructor_gui.gameObject.SetActive (false);
			create_button_menu.SetActive (true);
			game_gui.gameObject.SetActive (true);
			state = "create_button";
		}
	}

	public void CloseButtonsMenu(){
		controls_q.SetActive (false); 
		state = "constructor";
	}

	/// <summary>
	/// Abandons custom button creation at any step. A button already placed is told to cancel
	/// itself and the controls HUD stays visible; otherwise the HUD is hidden.
	/// </summary>
	public void CanselCreateButton(){
		controls_q.SetActive (false);
		create_button_menu.SetActive (false);
		create_button_select_obj.SetActive (false);
		change_obj_rot_help.SetActive (false);
		select_ico_window.SetActive (false);
		if (temp_obj != null) {
			game_gui.gameObject.SetActive (true);
			temp_obj.SendMessage("CancelCreate",SendMessageOptions.DontRequireReceiver);
		} else {
			game_gui.gameObject.SetActive (false);
		}
		constructor_gui.gameObject.SetActive (true);
		
		state = "constructor";
	}

	/// <summary>
	/// Puts every active custom button into delete mode until DeletButtonReady switches them back.
	/// </summary>
	public void DeleteButton(){
		if (state == "controls_q") {
			controls_q.SetActive (false);
			constructor_gui.gameObject.SetActive (false);
			game_gui.gameObject.SetActive (true);
			delete_button_help.gameObject.SetActive(true);
			state = "delete_button";
			custom_button[] btns = game_gui.GetComponentsInChildren<custom_button> ();
			foreach (custom_button btn in btns) {
				btn.gameObject.SendMessage("DeleteMode",true,SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void DeletButtonReady(){
		custom_button[] btns = game_gui.GetComponentsInChildren<custom_button> ();
		foreach (custom_button btn in btns) {
			btn.gameObject.SendMessage("DeleteMode",false,SendMessageOptions.DontRequireReceiver);
		}
		delete_button_help.gameObject.SetActive(false);
		game_gui.gameObject.SetActive (false);
		constructor_gui.gameObject.SetActive (true);
		state = "constructor";
	}

	/// <summary>
	/// Needs a placed button, which gets the sequential name cbuttonN before the flow moves on to
	/// picking controlled parts; with none placed, the menu plays its Effect instead. The counter
	/// only increases in this class, so the names keep rising within a session.
	/// </summary>
	public void CreateButtonReady(){
		if (temp_obj != null) {
			custom_buttons_count++;
			temp_obj.name = "cbutton" + custom_buttons_count;
			create_button_menu.SetActive (false);
			game_gui.gameObject.SetActive (false);
			create_button_select_obj.SetActive (true);
			state = "add_objs_to_button";
		} else {
			create_button_menu.BroadcastMessage("Effect", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Moves on only after at least one part was added (objs_count &gt; 0); otherwise the selection
	/// hint plays its Effect.
	/// </summary>
	public void SelectObjsReady(){
		if (temp_obj.GetComponent<custom_button> ().objs_count > 0) {
			game_gui.gameObject.SetActive (true);
			create_button_select_obj.SetActive (false);
			change_obj_rot_help.SetActive(true);
			temp_obj.SendMessage("RotIndicator", SendMessageOptions.DontRequireReceiver);
			state = "change_objs_rotation";
		} else {
			create_button_select_obj.BroadcastMessage("Effect", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void ChangeObjRotReady(){
		change_obj_rot_help.SetActive (false);
		select_ico_window.SetActive (true);
		state = "select_ico";
	}

	/// <summary>
	/// Final step: applies the chosen icon, tells the button that creation is done, and releases
	/// temp_obj so that later modes do not touch the finished button.
	/// </summary>
	public void SelectIcoReady(int ico_index){
		game_gui.gameObject.SetActive (true);
		select_ico_window.SetActive (false);
		constructor_gui.gameObject.SetActive (true);
		temp_obj.SendMessage ("SetIco", ico_index, SendMessageOptions.DontRequireReceiver);
		temp_obj.SendMessage ("CreateEnd", SendMessageOptions.DontRequireReceiver);
		temp_obj = null;
		state = "constructor";
	}

	private void DisableGameGui(){
		game_gui.gameObject.SetActive (false);
	}

	/// <summary>
	/// Hides both recording buttons when recording is reported as unavailable.
	/// </summary>
	private void EveryplayCheckBack(bool e){
		if (!e) {
			record_video_button.SetActive (false);
			stop_record_button.SetActive (false);
		}
	}

	private void Everyplay_Recording(bool e){
		if (e) {
			record_video_button.SetActive(false);
			stop_record_button.SetActive (true);
		}
	}
	/////////DELAYS/////

	public void OpenDelayDialog(){
		// Starts the delay setup: any preview is destroyed, the constructor UI is hidden, and
		// Update waits in delay_select_obj for a tap on a wheel.
		if (state == "controls_q") {
			if (temp_obj != null) {
				Destroy (temp_obj);
			}
			controls_q.SetActive (false);
			constructor_gui.gameObject.SetActive (false);
			recenter_button.SetActive (false);
			delay_select_obj_menu.SetActive (true);
			state = "delay_select_obj";
		}
	}

	/// <summary>
	/// Opens the delay sliders only when reached from wheel selection.
	/// </summary>
	private void OpenDelayControl(){
		if (state == "delay_select_obj") {
			state = "delay_control";
			delay_select_obj_menu.SetActive (false);
			delay_control.SetActive (true);
		}
	}

	/// <summary>
	/// Sends both slider values, scaled to 0–10, to the parent of the chosen wheel. For example, a
	/// delay slider at 0.347 shows 3.5 from the rounded value in Update but sends the unrounded
	/// 3.47.
	/// </summary>
	public void DelayControlReady(){
		if (state == "delay_control") {
			temp_obj.transform.parent.SendMessage("SendDelay", new Vector2(delay_scroll.value*10, doing_scroll.value*10),SendMessageOptions.DontRequireReceiver);
			delay_control.SetActive (false);
			recenter_button.SetActive (true);
			constructor_gui.gameObject.SetActive (true);
			temp_obj = null;
			state = "constructor";
		}
	}

	public void CanselDelay(){
		delay_select_obj_menu.SetActive (false);
		constructor_gui.gameObject.SetActive (true);
		recenter_button.SetActive (true);
		temp_obj = null;
		state = "constructor";
	}

	public void OpenRulezz(){
		Application.OpenURL ("https://community.example/rules");
	}

	public void MoneyChet(){
	}

	public void OpenAccurateEditing(){
		if (state == "constructor") {
			state = "accurate_editing";
			constructor_gui.gameObject.SetActive(false);
			accurate_editing_window.SetActive(true);
		}
	}

	public void CloseAccurateEditing(){
		if (state == "accurate_editing") {
			state = "constructor";
			constructor_gui.gameObject.SetActive(true);
			accurate_editing_window.SetActive(false);
		}
	}

	/// <summary>
	/// Each acc_* handler is a press/release pair for one direction: a press sets that axis to ±1
	/// and a release sets it to 0, so releasing one direction also stops the opposite one if both
	/// were held.
	/// </summary>
	public void acc_x_pluse(bool b){
		if (b) {
			accurate_moving_vector.x = 1;
		} else {
			accurate_moving_vector.x = 0;
		}
	}

	public void acc_x_minus(bool	b){
		if (b) {
			accurate_moving_vector.x = -1;
		} else {
			accurate_moving_vector.x = 0;
		}
	}

	public void acc_z_pluse(bool b){
		if (b) {
			accurate_moving_vector.z = 1;
		} else {
			accurate_moving_vector.z = 0;
		}
	}

	public void acc_z_minus(bool b){
		if (b) {
			accurate_moving_vector.z = -1;
		} else {
			accurate_moving_vector.z = 0;
		}
	}

	public void acc_y_pluse(bool b){
		if (b) {
			accurate_moving_vector.y =1;
		} else {
			accurate_moving_vector.y=0;
		}
	}

	public void acc_y_minus(bool b){
		if (b) {
			accurate_moving_vector.y=-1;
		} else {
			accurate_moving_vector.y=0;
		}
	}
	
	//Update
	
	void Update () {

		// Per-frame input dispatcher: each block below checks state, and the editor uses the mouse
		// while devices read every touch. Q saves a screenshot whose name carries a random number
		// from 1 to 998.
		if (Input.GetKeyDown(KeyCode.Q)) {
			Application.CaptureScreenshot("screen"+UnityEngine.Random.Range(1, 999).ToString()+".png");
		}
		
		// Moves the selected object along the held axes at accurate_move_speed units per second,
		// but only if it carries creator_tester; with speed 2 and +x held, it moves 2 units per
		// second along world x.
		if (state == "accurate_editing") {
			if(temp_obj != null && temp_obj.GetComponent<creator_tester>() != null){
				temp_obj.transform.position += accurate_moving_vector * Time.deltaTime * accurate_move_speed;
			}
		}
		if (state == "help_q") {
		}
		if (state == "help") {
		}
		// Shows each slider value rounded to two places and scaled by ten; a doing value of
		// exactly 0 is shown as infinity.
		if (state == "delay_control") {
			delay_text.text = (System.Math.Round(delay_scroll.value,2)*10).ToString() ;
			if(doing_scroll.value == 0){
				doing_text.text = "∞";
			}
			else {
				doing_text.text = (System.Math.Round(doing_scroll.value,2)*10).ToString();
			}
		}
		if (state == "delay_select_obj") {
			if(Application.isEditor){
				// Clicks are ignored while the constructor GUI's click_tester reports down.
				if(Input.GetMouseButtonDown(0) && ! constructor_gui.GetComponent<click_tester>().down){
					ray = cam.ScreenPointToRay(new Vector3 (Input.mousePosition.x, Input.mousePosition.y,5));
					Physics.Raycast(ray, out hit);
					// Only a hit on a collider object named owheel selects it for delay setup.
					if(hit.collider != null && hit.collider.transform.name == "owheel"){
						temp_obj = hit.collider.gameObject;
						OpenDelayControl();
					}
					
				}
			}
			else {
				foreach(Touch touch in Input.touches){
					if(touch.phase == TouchPhase.Began && !touch.phase.Equals(TouchPhase.Moved)){
						ray = cam.ScreenPointToRay(new Vector3 (touch.position.x, touch.position.y,5));
						Physics.Raycast(ray, out hit);
						if(hit.collider != null && hit.collider.transform.name == "owheel"){
							temp_obj = hit.collider.gameObject;
							OpenDelayControl();
						}
					}
				}
			}
		}

		// Each new tap replaces the button being placed: the old one is destroyed and a fresh one
		// is put under the tap point inside the controls HUD. The null camera argument matches a
		// screen-space overlay canvas.
		if (state == "create_button") {
			if(Application.isEditor){
				if(Input.GetMouseButtonDown(0) && ! constructor_gui.GetComponent<click_tester>().down){
					if(temp_obj != null){
						Destroy(temp_obj);
					}
					temp_obj = Instantiate(custom_button) as GameObject;
					temp_obj.transform.SetParent(game_gui.transform);
					RectTransformUtility.ScreenPointToLocalPointInRectangle(game_gui,new Vector2(Input.mousePosition.x,
					                                                                            Input.mousePosition.y),
					                                                        null,out temp_button_pos);
					temp_obj.GetComponent<RectTransform>().anchoredPosition= temp_button_pos;
					temp_obj.GetComponent<RectTransform>().localScale= new Vector3(1f,1f,1f);
				}
			}
			else{
				foreach(Touch touch in Input.touches){
					if(touch.phase == TouchPhase.Began && !constructor_gui.GetComponent<click_tester>().down){
						if(temp_obj != null){
							Destroy(temp_obj);
						}
						temp_obj = Instantiate(custom_button) as GameObject;
						temp_obj.transform.SetParent(game_gui.transform);
						RectTransformUtility.ScreenPointToLocalPointInRectangle(game_gui,new Vector2(touch.position.x,
						                                                                            touch.position.y),
						                                                        null,out temp_button_pos);
						temp_obj.GetComponent<RectTransform>().anchoredPosition= temp_button_pos;
						temp_obj.GetComponent<RectTransform>().localScale= new Vector3(1f,1f,1f);
					}
				}
			}
		}
		// Adds the tapped part to the button. A wheel or turbine collider is added itself, a child
		// of a wheel is added through its parent, and a Cube whose parent has conf_joint_rull is
		// added through that parent; only hits inside a hierarchy whose root is named root count.
		if (state == "add_objs_to_button") {
			if(Application.isEditor){
				if(Input.GetMouseButtonDown(0) && !constructor_gui.GetComponent<click_tester>().down){
					ray = cam.ScreenPointToRay(new Vector3 (Input.mousePosition.x, Input.mousePosition.y,5));
					Physics.Raycast(ray, out hit);
					if(hit.collider != null && hit.collider.transform.root .name == "root"){
						Debug.Log(hit.collider.name);
						if(hit.collider.transform.name == "owheel" || hit.collider.transform.name == "turbina"){
							game_gui.gameObject.SetActive (true);
							temp_obj.SendMessage("AddObj", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
						}
						if(hit.collider.transform.parent .name == "owheel"){
							game_gui.gameObject.SetActive (true);
							temp_obj.SendMessage("AddObj", hit.collider.transform.parent.gameObject, SendMessageOptions.DontRequireReceiver);
						}
						if(hit.collider.name=="Cube" && hit.collider.transform.parent.GetComponent<conf_joint_rull>() != null){
							Debug.Log("Cube selected");
							game_gui.gameObject.SetActive (true);
							temp_obj.SendMessage("AddObj", hit.collider.transform.parent.gameObject, SendMessageOptions.DontRequireReceiver);
						}
					}
					
				}
			}
			else {
				foreach(Touch touch in Input.touches){
					if(touch.phase == TouchPhase.Began && !constructor_gui.GetComponent<click_tester>().down){
						ray = cam.ScreenPointToRay(new Vector3 (touch.position.x, touch.position.y,5));
						Physics.Raycast(ray, out hit);
						if(hit.collider != null && hit.collider.transform.root .name == "root"){
							if(hit.collider.transform.name == "owheel" || hit.collider.transform.name == "turbina"){
								game_gui.gameObject.SetActive (true);
								temp_obj.SendMessage("AddObj", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
							}
							if(hit.collider.transform.parent .name == "owheel"){
								game_gui.gameObject.SetActive (true);
								temp_obj.SendMessage("AddObj", hit.collider.transform.parent.gameObject, SendMessageOptions.DontRequireReceiver);
							}
							if(hit.collider.name=="Cube" && hit.collider.transform.parent.GetComponent<conf_joint_rull>() != null){
								game_gui.gameObject.SetActive (true);
								temp_obj.SendMessage("AddObj", hit.collider.transform.parent.gameObject, SendMessageOptions.DontRequireReceiver);
							}
						}
					}
				}
			}
		}
		// Uses the same hit rules as part selection, without turbines, but the tapped part is sent
		// ChangeRot instead of AddObj.
		if (state == "change_objs_rotation") {
			if(Application.isEditor){
				if(Input.GetMouseButtonDown(0) && ! constructor_gui.GetComponent<click_tester>().down){
					ray = cam.ScreenPointToRay(new Vector3 (Input.mousePosition.x, Input.mousePosition.y,5));
					Physics.Raycast(ray, out hit);
					if(hit.collider != null && hit.collider.transform.root .name == "root"){
						if(hit.collider.transform.name == "owheel"){
							game_gui.gameObject.SetActive (true);
							temp_obj.SendMessage("ChangeRot", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
						}
						if(hit.collider.transform.parent .name == "owheel"){
							game_gui.gameObject.SetActive (true);
							temp_obj.SendMessage("ChangeRot", hit.collider.transform.parent.gameObject, SendMessageOptions.DontRequireReceiver);
						}
						if(hit.collider.name=="Cube" && hit.collider.transform.parent.GetComponent<conf_joint_rull>() != null){
							game_gui.gameObject.SetActive (true);
							temp_obj.SendMessage("ChangeRot", hit.collider.transform.parent.gameObject, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			else {
				if(!constructor_gui.GetComponent<click_tester>().down){
					foreach(Touch touch in Input.touches){
						if(touch.phase == TouchPhase.Began){
							ray = cam.ScreenPointToRay(new Vector3 (touch.position.x, touch.position.y,5));
							Physics.Raycast(ray, out hit);
							if(hit.collider != null && hit.collider.transform.root .name == "root"){
								if(hit.collider.transform.name == "owheel"){
									game_gui.gameObject.SetActive (true);
									temp_obj.SendMessage("ChangeRot", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
								}
								if(hit.collider.transform.parent .name == "owheel"){
									game_gui.gameObject.SetActive (true);
									temp_obj.SendMessage("ChangeRot", hit.collider.transform.parent.gameObject, SendMessageOptions.DontRequireReceiver);
								}
								if(hit.collider.name=="Cube" && hit.collider.transform.parent.GetComponent<conf_joint_rull>() != null){
									game_gui.gameObject.SetActive (true);
									temp_obj.SendMessage("ChangeRot", hit.collider.transform.parent.gameObject, SendMessageOptions.DontRequireReceiver);
								}
							}
						}
					}
				}
			}
		}
		if (state == "delete_button") {
		}
		// Build mode: a click, or a tap while exactly one finger is down, on a joint collider
		// places or moves the preview there through CreatePrewiev.
		if (state == "constructor") {
			//Reconizer
			if(Application.isEditor){
				ray = cam.ScreenPointToRay(new Vector3 (Input.mousePosition.x, Input.mousePosition.y,5));
				Physics.Raycast(ray, out hit);
				if(Input.GetMouseButtonDown(0) && ! constructor_gui.GetComponent<click_tester>().down){
					if(hit.collider != null && hit.collider.gameObject.name == "joint"){
						CreatePrewiev(hit);
					}
				}
			}
			else{
				foreach(Touch touch in Input.touches){
					if(Input.touchCount == 1){
						if(touch.phase == TouchPhase.Began){
							can_build = true;
						}
						if(touch.phase == TouchPhase.Began && can_build && ! constructor_gui.GetComponent<click_tester>().down){
							ray = cam.ScreenPointToRay(new Vector3 (touch.position.x, touch.position.y,5));
							Physics.Raycast(ray, out hit);
							if(hit.collider != null && hit.collider.gameObject.name == "joint"){
								CreatePrewiev(hit);
							}
						}
					}
				}
			}
		}
		// Hole-change mode: while SetHoleState leaves only the preview's joints active, a tap on
		// one of them re-anchors the preview on that hole.
		if (state == "hole_changer") {
			//Reconizer
			if(Application.isEditor){
				ray = cam.ScreenPointToRay(new Vector3 (Input.mousePosition.x, Input.mousePosition.y,5));
				Physics.Raycast(ray, out hit);
				if(Input.GetMouseButtonDown(0) && ! constructor_gui.GetComponent<click_tester>().down){
					if(hit.collider != null && hit.collider.gameObject.name == "joint"){
						ChangeHole(hit.collider.transform);
					}
				}
			}
			else{
				foreach(Touch touch in Input.touches){
					if(Input.touchCount == 1){
						if(touch.phase == TouchPhase.Began){
							can_build = true;
						}
						if(touch.phase == TouchPhase.Began && ! constructor_gui.GetComponent<click_tester>().down){
							ray = cam.ScreenPointToRay(new Vector3 (touch.position.x, touch.position.y,5));
							Physics.Raycast(ray, out hit);
							if(hit.collider != null && hit.collider.gameObject.name == "joint"){
								ChangeHole(hit.collider.transform);
							}
						}
					}
				}
			}
		}
		/////////////////
		//Editor//////
		////////////////
		if (state == "destroy") {
			// Destroy mode picks what a tapped collider deletes. Hits on the root object itself
			// and on joints directly under the root are ignored.
			if(Application.isEditor){
				ray = cam.ScreenPointToRay(new Vector3 (Input.mousePosition.x, Input.mousePosition.y,5));
				Physics.Raycast(ray, out hit);
				if((hit.collider != null) && (hit.collider.transform.root .name == "root") && Input.GetMouseButtonDown(0) && ! constructor_gui.GetComponent<click_tester>().down){
					if((hit.collider.gameObject.name != "root" &&hit.collider.transform.parent.gameObject.name!= "root")  ||
					   (hit.collider.transform.parent.gameObject.name == "root" && hit.collider.gameObject.name != "joint")){
						temp_hit_obj = hit.collider.transform.gameObject;
						// A joint resolves to its owning block, or to the block above when the
						// joint sits under a wheel. A Cube or owheel resolves to its parent, and
						// anything else is deleted itself.
						if(hit.collider.gameObject.name == "joint"){
							if(hit.collider.transform.parent.gameObject.name == "owheel"){
								temp_obj = hit.collider.transform.parent.parent.gameObject;
							}
							else{
								temp_obj = hit.collider.transform.parent.gameObject;
							}
						}
						else if(hit.collider.gameObject.name == "Cube"){
							temp_obj = hit.collider.transform.parent.gameObject;
						}
						else if(hit.collider.gameObject.name == "owheel"){
							temp_obj = hit.collider.transform.parent.gameObject;
						}
						else {
							temp_obj = hit.collider.transform.gameObject;
						}
						// The previous selection's colors are restored before the new one is
						// painted red.
						if(temp_obj != null){
							ClearPaint();
						}
						PaintForDestroy();
					}
				}
			}
		////////////////
		//Phone mode//
		/////////////////
			else{
				foreach(Touch touch in Input.touches){
					if(Input.touchCount == 1){
						if(touch.phase == TouchPhase.Began){
							can_build = true;
						}
						if(touch.deltaPosition.magnitude > 0.8){
							can_build = false;
						}
						if(touch.phase == TouchPhase.Began && ! constructor_gui.GetComponent<click_tester>().down){
							ray = cam.ScreenPointToRay(new Vector3 (touch.position.x, touch.position.y,5));
							Physics.Raycast(ray, out hit);
							if((hit.collider != null) && (hit.collider.transform.root .name == "root") && ! constructor_gui.GetComponent<click_tester>().down){
								if((hit.collider.gameObject.name != "root" &&hit.collider.transform.parent.gameObject.name!= "root")  ||
								   (hit.collider.transform.parent.gameObject.name == "root" && hit.collider.gameObject.name != "joint")){
									temp_hit_obj = hit.collider.transform.gameObject;
									if(hit.collider.gameObject.name == "joint"){
										if(hit.collider.transform.parent.gameObject.name == "owheel"){
											temp_obj = hit.collider.transform.parent.parent.gameObject;
										}
										else{
											temp_obj = hit.collider.transform.parent.gameObject;
										}
									}
									else if(hit.collider.gameObject.name == "Cube"){
										temp_obj = hit.collider.transform.parent.gameObject;
									}
									else if(hit.collider.gameObject.name == "owheel"){
										temp_obj = hit.collider.transform.parent.gameObject;
									}
									else {
										temp_obj = hit.collider.transform.gameObject;
									}
									if(temp_obj != null){
										ClearPaint();
									}
									PaintForDestroy();
								}
							}
						}
					}
				}
			}
		}
		//Recentering
		if (state == "recenter") {
			if(Application.isEditor){

				if (!constructor_gui.GetComponent<click_tester> ().down && Input.GetMouseButtonDown (0)) {
					ray = cam.ScreenPointToRay(new Vector3 (Input.mousePosition.x, Input.mousePosition.y,5));
					Physics.Raycast(ray, out hit);
					// && binds tighter than ||, so this reads (hit and its root is named root) or
					// (hit and it is itself named root). A joint hands its parent to the orbit
					// camera instead of itself.
					if (hit.collider != null && hit.transform.root .name == "root" || hit.collider != null && hit.transform.name == "root") {
						if(hit.collider.transform.name == "joint"){
							orbit_cam.SendMessage("NewTarget",hit.collider.transform.parent,SendMessageOptions.DontRequireReceiver);
						}
						else {
							orbit_cam.SendMessage("NewTarget",hit.collider.transform,SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}else{
				// On touch, only the first finger counts, and only while exactly one finger is
				// down.
				if(Input.touchCount == 1){
					if(Input.GetTouch(0).phase == TouchPhase.Began){
						ray = cam.ScreenPointToRay(new Vector3 (Input.GetTouch(0).position.x, Input.GetTouch(0).position.y,5));
						Physics.Raycast(ray, out hit);
						if (hit.collider != null && hit.transform.root .name == "root" || hit.collider != null && hit.transform.name == "root") {
							if(hit.collider.transform.name == "joint"){
								orbit_cam.SendMessage("NewTarget",hit.collider.transform.parent,SendMessageOptions.DontRequireReceiver);
							}
							else {
								orbit_cam.SendMessage("NewTarget",hit.collider.transform,SendMessageOptions.DontRequireReceiver);
							}
						}
					}
				}
			}
		}
		// During play the slow-motion slider drives Time.timeScale every frame. Arrow keys and
		// space broadcast press and release to every component under root_obj, with the down arrow
		// sending go and the up arrow go_back.
		if (state == "game") {
			Time.timeScale = time_slider.value;
			if (Input.GetKeyDown ("down")) {
				root_obj.BroadcastMessage("go",true,SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetKeyUp ("down")) {
				root_obj.BroadcastMessage("go",false,SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetKeyDown ("up")) {
				root_obj.BroadcastMessage("go_back",true,SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetKeyUp ("up")) {
				root_obj.BroadcastMessage("go_back",false,SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetKeyDown ("left")) {
				root_obj.BroadcastMessage("turnleft",true,SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetKeyUp ("left")) {
				root_obj.BroadcastMessage("turnleft",false,SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetKeyDown ("right")) {
				root_obj.BroadcastMessage("turnright",true,SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetKeyUp ("right")) {
				root_obj.BroadcastMessage("turnright",false,SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetKeyDown ("space")) {
				root_obj.BroadcastMessage("fireEnd",true,SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetKeyUp ("space")) {
				root_obj.BroadcastMessage("fireEnd",false,SendMessageOptions.DontRequireReceiver);
			}
		}
		if (Input.GetKey (KeyCode.Space)) {
		}
	}
	/// <summary>
	/// Turns the preview 90° around the anchor's forward axis through the anchor's position, so
	/// four presses bring it back; rotate_ten does the same in 10° steps.
	/// </summary>
	public void rotate(){
		if (state == "constructor") {
			if(temp_obj != null){
				temp_obj.transform.RotateAround(rotate_anhor.position,rotate_anhor.forward,90);
			}
		}
	}
	public void rotate_ten(){
		if (state == "constructor") {
			if(temp_obj != null){
				temp_obj.transform.RotateAround(rotate_anhor.position,rotate_anhor.forward,10);
			}
		}
	}

	/// <summary>
	/// Opens rename from the menu and pre-fills both the field and its txt child with the current
	/// build name.
	/// </summary>
	public void RenameBuild(){
		if (state == "menu") {
			state = "rename_build";
			menu.SetActive(false);
			rename_window.SetActive(true);
			rename_input.transform.Find("txt").GetComponent<Text>().text = root_body.GetComponent<obj_tupe>().build_name;
			rename_input.text = root_body.GetComponent<obj_tupe>().build_name;
		}
	}

	/// <summary>
	/// An empty field keeps the old name. Existing files are moved to the new name, the thumbnail
	/// first if it is present, then Save goes through EnterEnded, which deletes the moved pair and
	/// writes a fresh capture and file. For example, renaming car to tank moves car.gn to tank.gn,
	/// which is then replaced.
	/// </summary>
	public void RenameEnd(){
		if (state == "rename_build") {
			state = "constructor";
			string old_file = root_body.GetComponent<obj_tupe>().build_name;
			string new_file = rename_input.text;
			if(new_file == string.Empty){
				Debug.Log("11111111");
				new_file = old_file;
			}
			rename_window.SetActive(false);
				if(File.Exists(Application.persistentDataPath + "/saves1/" + old_file + ".gn")){
				if(File.Exists(Application.persistentDataPath + "/saves1/" + old_file + ".jpg"))
				System.IO.File.Move(Application.persistentDataPath + "/saves1/" + old_file + ".jpg",
								    Application.persistentDataPath + "/saves1/" + new_file + ".jpg");
				System.IO.File.Move(Application.persistentDataPath + "/saves1/" + old_file + ".gn",
									Application.persistentDataPath + "/saves1/" + new_file + ".gn");
				}
			root_body.GetComponent<obj_tupe>().build_name = new_file;
			Save(false);
		}
	}
	/// <summary>
	/// Toggles between constructor and recenter mode and swaps the button label between the back
	/// and zoom texts.
	/// </summary>
	public void RecenterCamera(){
		if (state == "constructor") {
			state = "recenter";
			recenter_button_text.text = back_text;
			constructor_gui.gameObject.SetActive(false);
			recenter_help.SetActive(true);
		}
		else if (state == "recenter") {
			state = "constructor";
			recenter_button_text.text = zooming_text;
			constructor_gui.gameObject.SetActive(true);
			recenter_help.SetActive(false);
			
		}
	}
	public void OpenShareMenu(){
		share_menu.SetActive(true);
	}

	public void CloseShareMenu(){
		share_menu.SetActive(false);
	}

	public void StartRecordVideo(){

	}
	public void StopRecordVideo(){
	}
	
	private void RecordStarted(){
		record_video_button.SetActive (false);
		stop_record_button.SetActive (true);
	}
	private void RecordStopped(){
		record_video_button.SetActive (true);
		stop_record_button.SetActive (false);
	}
	
	/// <summary>
	/// Runs only while the GUI root is visible, because CaptureAndShare hides it for one frame.
	/// </summary>
	public void ShareImage(){
		if (root_gui.gameObject.activeInHierarchy) {
			StartCoroutine("CaptureAndShare");
		}
	}
	
	/// <summary>
	/// Hides the GUI and waits until the frame has rendered, because ReadPixels reads the finished
	/// back buffer; it then copies the screen, frees the texture and shows the GUI again.
	/// </summary>
	private IEnumerator CaptureAndShare(){
		root_gui.gameObject.SetActive (false);
		yield return new WaitForEndOfFrame ();
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		tex.ReadPixels( new Rect(0f, 0f, width, height ), 0, 0 );
		tex.Apply ();
		Destroy (tex);
		root_gui.gameObject.SetActive (true);

	}

	/// <summary>
	/// Builds the palette 0.2 s after Awake, then picks the start screen.
	/// </summary>
	private IEnumerator CreateButtons(){
		yield return  new WaitForSeconds(0.2f);
		if (temp_obj != null) {
			Destroy(temp_obj);
		}
		all_buttons = new GameObject[objs.Length];
		// Makes one button per prefab except the bolt and places it in its category container. A
		// prefab not marked bought becomes bought if its name is stored in PlayerPrefs with value
		// 1; otherwise the lock shows the cost, or $$$ for silver items.
		for (int i = 0; i < objs.Length; i++) {
			if(objs[i].name != "bolt"){
				temp_obj = Instantiate(button_example) as GameObject;
				all_buttons[i] = temp_obj;
				temp_obj.transform.SetParent(all_catigories[objs[i].GetComponent<menu_image>().category_index]);
				temp_obj.GetComponent<RectTransform>().localScale = new Vector3(1f,1f,1f);
				if(!objs[i].GetComponent<menu_image>().bayed){
					if(PlayerPrefs.GetInt(objs[i].name) == 1){
						objs[i].GetComponent<menu_image>().bayed = true;
					}
					else {
						temp_obj.transform.Find("lock").gameObject.SetActive(true);
						if(!objs[i].GetComponent<menu_image>().silver){
							temp_obj.transform.Find("lock/cost").GetComponent<Text>().text = objs[i].GetComponent<menu_image>().cost.ToString();
						}
					else{
							temp_obj.transform.Find("lock/cost").GetComponent<Text>().text = "$$$";
						}
					}
				}
				temp_obj.transform.Find("Image").GetComponent<Image>().sprite = objs[i].GetComponent<menu_image>().img;
				temp_obj.transform.Find("Text").GetComponent<Text>().text = local.units_names[objs[i].GetComponent<menu_image>().my_id];
				// Passes the objs index to the button; Changeobj and the purchase code work with
				// that same index.
				temp_obj.SendMessage("SetIndex",i,SendMessageOptions.DontRequireReceiver);
				temp_obj = null;
			}
		}

		if (!Directory.Exists (Application.persistentDataPath + "/saves1")) {
			Directory.CreateDirectory (Application.persistentDataPath + "/saves1");
		}

		StartCoroutine ("mov");

		// Without TempName the main menu opens. With it, ConsState decides how to resume: cons
		// reloads from folder_for_load, while users switches folder_for_load to the base folder
		// and opens the user-build HUD.
		if (! PlayerPrefs.HasKey ("TempName")) {
			state = "main_menu";
			Load ();
		} else {
			string loaded = PlayerPrefs.GetString ("ConsState");
			if (loaded == "cons") {
				load_gui.gameObject.SetActive (false);
				StartCoroutine (Loading (PlayerPrefs.GetString ("TempName"), folder_for_load));
			}
			if (loaded == "users") {
				folder_for_load = "/saves_from_base/";
				load_gui.gameObject.SetActive (false);
				constructor_gui.gameObject.SetActive (false);
				user_mechs_play_gui.gameObject.SetActive (true);
				StartCoroutine (Loading (PlayerPrefs.GetString ("TempName"), folder_for_load));
			}
		}
	}

	/// <summary>
	/// Scrolls every category list to its top after a 0.1 s wait.
	/// </summary>
	private IEnumerator mov(){
		yield return new WaitForSeconds (0.1f);
		buttons_lines.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		buttons_angles.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		buttons_planes.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		buttons_customs.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		buttons_motors.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		buttons_knifes.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		buttons_guns.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
	}

	/// <summary>
	/// Fades the splash in and reloads the scene; a TempName set earlier by StartGame makes the
	/// reload resume the same build.
	/// </summary>
	public void ReloadLevel(){
		StartCoroutine("SplashIn");
		if (state == "game") {
		}
	}

	/// <summary>
	/// Flips the shared flag, recolors the button and pushes the new value to every collected
	/// magnet.
	/// </summary>
	public void SwitchMagnet(){
		if (magnet_en) {
			magnet_en = false;
			magnet_button.GetComponent<Image> ().color = magnet_off_color;
		} else {
			magnet_en = true;
			magnet_button.GetComponent<Image>().color = magnet_on_color;
		}
		foreach (magnet magnet_script in magnets) {
			magnet_script.magnet_en = magnet_en;
		}
	}

	public void PlayButton(bool b){
		StartCoroutine (StartGame(b));
	}
	
	/// <summary>
	/// Acts only from constructor or user_mechs. It stores ConsState and TempName so that a scene
	/// reload resumes this build, chooses the own-saves or base folder, and saves through
	/// EnterEnded with after_save_state set to play or users_mech_test.
	/// </summary>
	private IEnumerator StartGame(bool users){
		if (state == "constructor" || state == "user_mechs") {
			string folder_name = "/saves1/";
			if (users == false) {
				if (Directory.Exists (Application.persistentDataPath + "/saves1/")) {
					Directory.CreateDirectory (Application.persistentDataPath + "/saves1/");
				}
				folder_name = "/saves1/";
				after_save_state = "play";
				PlayerPrefs.SetString ("ConsState", "cons");
			} else {
				after_save_state = "users_mech_test";
				folder_name = "/saves_from_base/";
				PlayerPrefs.SetString ("ConsState", "users");
			}
			car_name = root_obj.GetComponent<obj_tupe> ().build_name;
			PlayerPrefs.SetString ("TempName", car_name);
			EnterEnded (folder_name);
			
			
			// The save's capture coroutine resumes at the end of this frame and writes the file,
			// so after 0.3 s the build is on disk before its joints are destroyed.
			yield return new WaitForSeconds (0.3f);
			// Joints are removed for play, and each magnet found joins the magnets list and
			// reveals the magnet button.
			Transform[] temp_t = root_body.GetComponentsInChildren<Transform> ();
			foreach (Transform t in temp_t) {
				if (t.name == "joint") {
					Destroy (t.gameObject);
				}
				if (t.GetComponent<magnet> () != null) {
					magnet_button.SetActive(true);
					magnets.Add(t.GetComponent<magnet>());
				}
			}
			
			if (users == false) {
				aud.PlayOneShot(start_sound,0.7f);
				constructor_gui.gameObject.SetActive (false);
				game_gui.gameObject.SetActive (true);
				recenter_button.SetActive (false);
			}
			else {
				load_gui.gameObject.SetActive (false);
				constructor_gui.gameObject.SetActive (false);
				recenter_button.SetActive (false);
				user_mechs_play_gui.gameObject.SetActive (false);
				game_gui.gameObject.SetActive (true);
			}
			
			orbit_cam.SendMessage ("StartGame", SendMessageOptions.DontRequireReceiver);
			// Physics starts in InitBuild while the game HUD is already shown.
			StartCoroutine ("InitBuild");
			can_create = false;
			
			if (temp_obj != null) {
				Destroy (temp_obj);
			}
			// Set last so that it wins over the state SaveCar set after writing.
			state = "game";
		}
	}

	/// <summary>
	/// Activates physics in a fixed order, one call per 0.01 s: NewParent on each rull with an
	/// owheel child, then NewParent on every conf_joint_rull, then AwakeBody on each; after 0.2 s
	/// more, root_body stops being kinematic. With 5 wheels and 3 joints this takes at least 0.31
	/// s.
	/// </summary>
	private IEnumerator InitBuild(){
		rull[] rulls = root_obj.GetComponentsInChildren<rull> ();
		for (int i = 0; i < rulls.Length; i++) {
			if (rulls[i].transform.Find ("owheel") != null) {
				rulls[i].SendMessage ("NewParent");
				yield return new WaitForSeconds(0.01f);
			}
		}
		conf_joint_rull[] cons = root_obj.GetComponentsInChildren<conf_joint_rull> ();
		for (int i = 0; i < cons.Length; i++) {
			cons[i].NewParent();
			yield return new WaitForSeconds(0.01f);
		}
		for (int i = 0; i < cons.Length; i++) {
			cons[i].AwakeBody();
			yield return new WaitForSeconds(0.01f);
		}
		yield return new WaitForSeconds (0.2f);
		root_body.isKinematic = false;
	}

	/// <summary>
	/// These control handlers broadcast a press (true) or release (false) to every component under
	/// root_obj; components without the method are skipped.
	/// </summary>
	public void TFire(bool s){
		root_obj.BroadcastMessage("fire",s,SendMessageOptions.DontRequireReceiver);
	}
	public void FireEnd(bool s){
		root_obj.BroadcastMessage("fireEnd",s,SendMessageOptions.DontRequireReceiver);
	}
	public void Rool(bool r){
		root_obj.BroadcastMessage("go",r,SendMessageOptions.DontRequireReceiver);
	}
	public void RoolBack(bool b){
		root_obj.BroadcastMessage("go_back",b,SendMessageOptions.DontRequireReceiver);
	}
	public void TurnLeft(bool l){
		root_obj.BroadcastMessage("turnleft",l,SendMessageOptions.DontRequireReceiver);
	}
	public void TurnRight(bool r){
		root_obj.BroadcastMessage("turnright",r,SendMessageOptions.DontRequireReceiver);
	}
	public void FunUp(bool r){
		root_obj.BroadcastMessage("fun_up",r,SendMessageOptions.DontRequireReceiver);
	}
	public void FunDowm(bool b){
		root_obj.BroadcastMessage("fun_down",b,SendMessageOptions.DontRequireReceiver);
	}

	public void CanCreate(bool c){
		can_create = c;
	}

	/// <summary>
	/// Acts in constructor mode only. A bought item becomes the current prefab and preview and
	/// replaces any preview on screen; an unbought normal item opens the purchase dialog with its
	/// cost, and an unbought silver item opens the silver dialog.
	/// </summary>
	public void Changeobj(int index){
		if (state == "constructor") {
			if(objs[index].GetComponent<menu_image>().bayed){
				if(temp_obj != null){
					Destroy (temp_obj);
				}
				obj = objs[index];
				obj_priwiev = obj.GetComponent<menu_image>().obj_prewiev;
				obj_image.sprite = obj.GetComponent<menu_image>().img;
			}
			else {
				if(! objs[index].GetComponent<menu_image>().silver){
					state = "true_bai_item";
					temp_bay_item_index = index;
					temp_cost = objs[index].GetComponent<menu_image>().cost;
					Debug.Log(obj.GetComponent<menu_image>());
					bay_item_window.SetActive(true);
				}
				else{
					state = "true_bay_silver_skin";
					true_bay_silver_skin.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// The silver purchase is handed to billing; UnlockSilverSkin performs the unlock.
	/// </summary>
	public void TrueBaySilverSkin(){
		this.billing.SendMessage ("BaySilver", SendMessageOptions.DontRequireReceiver);
		state = "constructor";
		true_bay_silver_skin.SetActive (false);
	}

	public void CanselBaySilverSkin(){
		state = "constructor";
		true_bay_silver_skin.SetActive (false);
		PlayerPrefs.DeleteKey ("loaded_apparat");
		loaded_mesch_name = null;
	}

	/// <summary>
	/// Unlocks every silver palette item at once and stores each one in PlayerPrefs.
	/// </summary>
	private void UnlockSilverSkin(){
		for (int i = 0; i < objs.Length; i++) {
			if(objs[i].GetComponent<menu_image>().silver){
				objs[i].GetComponent<menu_image>().bayed = true;
				all_buttons[i].transform.Find("lock").gameObject.SetActive(false);
				PlayerPrefs.SetInt(objs[i].name,1);
			}
		}
		if (temp_load_mech_with_silver != null) {
		}
	}

	public void BayNoSilverOnLoad(){
		no_silver_skin.SetActive (false);
		state = "true_bay_silver_skin";
		true_bay_silver_skin.SetActive (true);
	}

	/// <summary>
	/// Declining the silver purchase after a load deletes that save from the own-saves folder and
	/// clears the vote target.
	/// </summary>
	public void CanselNoSilverLoad(){
		if (temp_load_mech_with_silver != null) {
			File.Delete(Application.persistentDataPath + "/saves1/" + temp_load_mech_with_silver + ".gn");
		}
		PlayerPrefs.DeleteKey ("loaded_apparat");
		loaded_mesch_name = null;
		temp_load_mech_with_silver = null;
		no_silver_skin.SetActive (false);
		state = "constructor";
	}

	/// <summary>
	/// Charges temp_cost when the balance covers it (a balance of 30 and a cost of 25 leaves 5),
	/// then unlocks and stores the item and closes the dialog; otherwise it switches to the
	/// no-money dialog. Analytics events are sent for the attempt and its outcome.
	/// </summary>
	public void TrueBayItem(){
		if (state == "true_bai_item") {
			
			if (analit != null) {
				analit.SendMessage("SetCat", "Items", SendMessageOptions.DontRequireReceiver);
				analit.SendMessage("SendEvent", "TryeGet:" + objs[temp_bay_item_index].name, SendMessageOptions.DontRequireReceiver);
			}
			
			if (gold >= temp_cost) {
				if (analit != null) {
					analit.SendMessage("SetCat", "Items", SendMessageOptions.DontRequireReceiver);
					analit.SendMessage("SendEvent", "GetIt:" + objs[temp_bay_item_index].name, SendMessageOptions.DontRequireReceiver);
				}
				objs [temp_bay_item_index].GetComponent<menu_image> ().bayed = true;
				all_buttons [temp_bay_item_index].transform.Find ("lock").gameObject.SetActive (false);
				PlayerPrefs.SetInt (objs [temp_bay_item_index].name, 1);
				PlayerPrefs.SetInt ("money", PlayerPrefs.GetInt ("money") - temp_cost);
				UpdateMoney ();
				Changeobj (temp_bay_item_index);
				CanselTrueBayItem ();
			} else {
				if (analit != null) {
					analit.SendMessage("SetCat", "Items", SendMessageOptions.DontRequireReceiver);
					analit.SendMessage("SendEvent", "NoMoneyFor:" + objs[temp_bay_item_index].name, SendMessageOptions.DontRequireReceiver);
				}
				bay_item_window.SetActive (false);
				temp_cost = 0;
				temp_bay_item_index = 0;
				state = "no_money";
				no_money_window.SetActive (true);
			}
		}
	}

	public void CanselNoMoney(){
		if (state == "no_money") {
			state = "constructor";
			no_money_window.SetActive(false);
		}
	}

	/// <summary>
	/// Reachable from the constructor or directly from the no-money dialog, which it closes.
	/// </summary>
	public void OpenShop(){
		
		if (state == "constructor" || state == "no_money" ) {
			if (analit != null) {
				analit.SendMessage("SetCat", "money", SendMessageOptions.DontRequireReceiver);
				analit.SendMessage("SendEvent", "OpenShop", SendMessageOptions.DontRequireReceiver);
			}
			no_money_window.SetActive(false);
			state = "shop";
			shop_window.SetActive(true);
		}
	}

	public void CloseShop(){
		if (state == "shop") {
			shop_window.SetActive(false);
			state = "constructor";
		}
	}

	/// <summary>
	/// Gold purchases are delegated to billing by product id.
	/// </summary>
	public void TrueBayGold(string sku){
		this.billing.SendMessage ("TrueBay", sku,SendMessageOptions.DontRequireReceiver);
	}
	public void TrueGetFreeGold(){
		this.billing.SendMessage ("GetFreeMoney",SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Adds to the stored balance in any state, unlike AddMoney.
	/// </summary>
	private void TakeMoney(int m){
		PlayerPrefs.SetInt ("money", PlayerPrefs.GetInt ("money") + m);
		UpdateMoney ();
	}

	public void CanselTrueBayItem(){
		if (state == "true_bai_item") {
			bay_item_window.SetActive(false);
			temp_cost = 0;
			temp_bay_item_index = 0;
			state = "constructor";
		}
	}

	/// <summary>
	/// Places the preview on the tapped joint. If the hit normal points along the joint's local -z,
	/// the back face was hit, so the preview faces backward and sits 0.1 behind the joint instead
	/// of 0.1 in front. An existing preview is moved rather than recreated, and its transform
	/// becomes the rotation anchor.
	/// </summary>
	public void CreatePrewiev(RaycastHit joint){
		if (state == "constructor") {
			float addition = 0.1f;
			Vector3 forward = joint.collider.transform.forward;
			Vector3 up = joint.collider.transform.up;
			if(joint.collider.transform.InverseTransformDirection(joint.normal).z < 0){
				Debug.Log ("back");
				forward = joint.collider.transform.TransformDirection(Vector3.back);
				addition = -0.1f;
			}
			Quaternion hit_rotation = Quaternion.LookRotation(forward,up);
			if( temp_obj == null){
				temp_hit_obj = joint.collider.gameObject;
				temp_obj = Instantiate(obj_priwiev,joint.collider.transform.position + (joint.collider.transform.forward * addition),hit_rotation);
				rotate_anhor = temp_obj.transform;
			}else{
				temp_hit_obj = joint.collider.gameObject;
				temp_obj.transform.position = joint.collider.transform.position + (joint.collider.transform.forward * addition);
				temp_obj.transform.rotation = hit_rotation;
				rotate_anhor = temp_obj.transform;
			}
		}
	}

	/// <summary>
	/// Only logs on which side of the preview, along its local z, the hit joint lies.
	/// </summary>
	public void MoveLeftRight(){
		if (state == "constructor") {
			if(temp_obj.transform.InverseTransformPoint(temp_hit_obj.transform.position).z > 0){
				Debug.Log(">0");
			}
			if(temp_obj.transform.InverseTransformPoint(temp_hit_obj.transform.position).z < 0){
				Debug.Log("<0");
			}
		}
	}
	public void MoveRight(){
		if (state == "constructor") {
		}
	}

	/// <summary>
	/// Lets the player choose which hole of the preview attaches. The preview's joints, inactive
	/// ones included, are switched on, and if there is at least one, every active joint of the
	/// build is switched off so that raycasts can hit only the preview's holes; with no joints the
	/// state reverts to constructor.
	/// </summary>
	public void SetHoleState(){
		if(temp_obj != null && state == "constructor"){
			state = "hole_changer";
			Transform[] holes = temp_obj.GetComponentsInChildren<Transform>(true);
			Debug.Log(holes.Length);
			int joints = 0;
			foreach(Transform t in holes){
				if(t.name == "joint"){
					t.gameObject.SetActive(true);
					joints++;
				}
			}
			if(joints>0){
				Transform[] old_holes = root_obj.GetComponentsInChildren<Transform>();
				foreach(Transform t in old_holes){
					if(t.name == "joint"){
						t.gameObject.SetActive(false);
					}
				}
			}else{
				state = "constructor";
			}
		}
	}

	/// <summary>
	/// Moves the preview so that the chosen hole takes the anchor's old place. The anchor's
	/// position is read first because the anchor may be the preview itself, which moves once it
	/// follows the hole. Detaching the hole, parenting the preview to it and posing the hole
	/// carries the preview along; the hierarchy is then restored and the hole becomes the anchor.
	/// </summary>
	private void ChangeHole(Transform hole){
		if(temp_obj != null && state == "hole_changer"){
			state = "constructor";
			Vector3 ps = rotate_anhor.position;
			hole.SetParent(null);
			temp_obj.transform.SetParent(hole);
			
			hole.rotation = rotate_anhor.rotation;
			hole.position = ps;
			temp_obj.transform.SetParent(null);
			hole.SetParent(temp_obj.transform);
			
			rotate_anhor = hole;
			
			Transform[] old_holes = root_obj.GetComponentsInChildren<Transform>(true);
			foreach(Transform t in old_holes){
				if(t.name == "joint"){
					t.gameObject.SetActive(true);
				}
			}
			Transform[] holes = temp_obj.GetComponentsInChildren<Transform>();
			foreach(Transform t in holes){
				if(t.name == "joint"){
					t.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Confirms placement. The preview is destroyed, and the real prefab is instantiated at its
	/// pose, given a bolt at the anchor if it needs one, stamped with this device's id and parented
	/// to the block that owns the hit joint. Destroy is deferred to the end of the frame, so the
	/// anchor, possibly the preview's own transform, can still be read for the bolt.
	/// </summary>
	public void Create(){
		if (state == "constructor") {
			if (temp_obj != null && can_create == true) {
				//Bolt
				if (can_build_ban) {
					BuildNatification();
				}
				inst_rotation = temp_obj.transform.rotation;
				Vector3 ps = temp_obj.transform.position;
				Destroy (temp_obj);
				
				temp_obj = Instantiate (obj, ps, inst_rotation);
				
				if (temp_obj.GetComponent<menu_image> ().need_bolt == true) {
					GameObject tmp = Instantiate (bolt,rotate_anhor.position,rotate_anhor.rotation);
					tmp.GetComponent<menu_image>().block_id = device_id;
					tmp.name = "bolt";
					tmp.transform.SetParent (temp_obj.transform);
				}
				
				temp_obj.GetComponent<menu_image>().block_id = device_id;
				temp_obj.transform.SetParent (temp_hit_obj.transform.parent);
				temp_obj.name = obj.name;
				temp_obj = null;
				// Cleared so that the next placement needs a fresh CanCreate(true).
				can_create = false;

				// Custom buttons recheck their part indexes because the hierarchy changed, and any
				// edit also clears the pending vote.
				custom_button[] bs = game_gui.GetComponentsInChildren<custom_button>(true);
				foreach(custom_button b in bs){
					game_gui.gameObject.SetActive(true);
					b.SendMessage("ReCheckIndexis",SendMessageOptions.DontRequireReceiver);
				}
				voite_window.SetActive(false);
				loaded_mesch_name = null;
				PlayerPrefs.DeleteKey("loaded_apparat");
			}
		} //Create
		// In destroy mode the marked block is detached and destroyed, and the ban flag is
		// recomputed after 0.1 s.
		if (state == "destroy" && temp_obj != null) {
			UpdateMoney();
			temp_obj.transform.SetParent (null);
			Destroy(temp_obj);
			renders = null;
			StartCoroutine("CheckBuildBan");

			custom_button[] bs = game_gui.GetComponentsInChildren<custom_button>(true);
			foreach(custom_button b in bs){
				game_gui.gameObject.SetActive(true);
				b.SendMessage("ReCheckIndexis",SendMessageOptions.DontRequireReceiver);
			}
			voite_window.SetActive(false);
			loaded_mesch_name = null;
			PlayerPrefs.DeleteKey("loaded_apparat");
		}
	}

	public void BuildNatification(){
		if (state == "constructor") {
			build_natification.SetActive (true);
			state = "cant_build";
		}
	}
	public void CloseBuildNatification(){
		build_natification.SetActive (false);
		state = "constructor";
	}

	/// <summary>
	/// Clears the build the same way BanSendRemove does, but for the build notice.
	/// </summary>
	public void RemoveBuildNatification(){
		for (int i = 0; i < root_obj.transform.childCount; i++) {
			if (root_obj.transform.GetChild(i).name != "joint") {
				Destroy(root_obj.transform.GetChild(i).gameObject);
			}
		}
		
		custom_button[] b_btns = game_gui.GetComponentsInChildren<custom_button> (true);
		foreach (custom_button btn in b_btns) {
			Destroy(btn.gameObject);
		}
		can_build_ban = false;
		build_natification.SetActive (false);

		state = "constructor";
	}

	/// <summary>
	/// Waits 0.1 s so that the destroyed block is gone, then checks only the direct children of
	/// root_obj: any non-joint child whose block_id differs from device_id sets the ban flag. Each
	/// such child needs a menu_image.
	/// </summary>
	private IEnumerator CheckBuildBan(){
		yield return new WaitForSeconds (0.1f);
		can_build_ban = false;
		for (int i = 0; i < root_obj.transform.childCount; i++) {
			if (root_obj.transform.GetChild(i).name != "joint") {
				if(root_obj.transform.GetChild(i).GetComponent<menu_image>().block_id != device_id){
					Debug.Log(root_obj.transform.GetChild(i).name);
					can_build_ban = true;
					yield return false;
				}
			}
		}
	}

	/// <summary>
	/// Destroy-all asks first; cancelling returns to destroy mode.
	/// </summary>
	public void DestroyAllQ(){
		destroy_all_window.SetActive (true);
		state = "destroy_ll";
	}

	public void DestroyAllCansel(){
		destroy_all_window.SetActive (false);
		state = "destroy";
	}

	/// <summary>
	/// Clears the build, its custom buttons and any marked block, resets the ban and paint state,
	/// and forgets the vote target while staying in destroy mode.
	/// </summary>
	public void DestroyAll(){
		for (int i = 0; i < root_obj.transform.childCount; i++) {
			if (root_obj.transform.GetChild(i).name != "joint") {
				Destroy(root_obj.transform.GetChild(i).gameObject);
			}
		}
		
		custom_button[] b_btns = game_gui.GetComponentsInChildren<custom_button> (true);
		foreach (custom_button btn in b_btns) {
			Destroy(btn.gameObject);
		}
		
		if (temp_obj != null) {
			Destroy(temp_obj);
		}
		
		destroy_all_window.SetActive (false);
		can_build_ban = false;
		renders = null;
		
		loaded_mesch_name = null;
		PlayerPrefs.DeleteKey ("loaded_apparat");
		state = "destroy";
	}

	/// <summary>
	/// Toggles between build and destroy mode, hiding build-only controls and swapping the labels.
	/// Leaving destroy mode restores the painted block's colors and releases it without deleting
	/// it, and entering it destroys the preview; in the tutorial only the labels swap, based on the
	/// current text.
	/// </summary>
	public void destr(){
		if (state != "help") {
			if (state == "destroy") {
				ClearPaint();
				renders = null;
				if(temp_obj != null){
					temp_obj = null;
				}
				scroll.gameObject.SetActive(true);
				play_button.SetActive(true);
				rot_ten_button.SetActive(true);
				rot_button.SetActive(true);
				cos_conrol_button.SetActive(true);
				change_hole_button.SetActive(true);
				menu_button.SetActive(true);
				obj_image.gameObject.SetActive(true);
				recenter_button.SetActive(true);
				destroy_all_button.SetActive(false);
				del_help.SetActive(false);
				button_state_text.text = destroy_text;
				build_del_text.text = build_text;
				state = "constructor";
			} else if (state == "constructor") {
				scroll.gameObject.SetActive(false);
				play_button.SetActive(false);
				rot_ten_button.SetActive(false);
				rot_button.SetActive(false);
				cos_conrol_button.SetActive(false);
				change_hole_button.SetActive(false);
				menu_button.SetActive(false);
				obj_image.gameObject.SetActive(false);
				recenter_button.SetActive(false);
				destroy_all_button.SetActive(true);
				del_help.SetActive(true);
				button_state_text.text = building_text;
				build_del_text.text = destroing_text;
				state = "destroy";
				if (temp_obj != null) {
					Destroy(temp_obj);
				}
			}
		}
		else {
			if(button_state_text.text == destroy_text){
				button_state_text.text = building_text;
				build_del_text.text = destroing_text;
			}
			else{
				button_state_text.text = destroy_text;
				build_del_text.text = build_text;
			}
		}
	}
	/// <summary>
	/// Puts the saved color back on every painted renderer; nothing happens before a first
	/// selection.
	/// </summary>
	private void ClearPaint(){
		if(renders != null){
		foreach(Renderer r in renders){
			r.material.color = startColor;
		}
		}
	}
	/// <summary>
	/// Records the first renderer's color, then paints every renderer red. Renderer.material
	/// returns a per-renderer instance, so the prefab's shared material is not changed.
	/// </summary>
	private void PaintForDestroy(){
		if (temp_obj != null) {
			renders = temp_obj.GetComponentsInChildren<Renderer>();
			if(renders.Length > 0){
				startColor = renders[0].material.color;
			}
			foreach(Renderer r in renders){
				r.material.color = Color.red;
			}
		}
	}

	/// <summary>
	/// Deletes save t with its thumbnail and refunds one unit per saved entry whose type matches a
	/// palette prefab other than bolt. For example, 12 entries made of 3 joints, 2 bolts and 7
	/// blocks refund 7. A file that fails to deserialize refunds nothing but is still deleted.
	/// </summary>
	public void Remove (string t){

		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file;
		machine data = new machine ();
		
		file = File.Open (Application.persistentDataPath + "/saves1/" + t + ".gn", FileMode.Open);
		try{
		data = (machine)bf.Deserialize (file);
		}catch(Exception){
			data.object_tupe = new string[0];
		}
		
		int counter = 0;
		for (int i = 0; i < data.object_tupe.Length; i++) {
			for (int k = 0; k < objs.Length; k++) {
				if(data.object_tupe[i] == objs[k].name && data.object_tupe[i]!= "bolt"){
					counter++;
				}
			}
		}
		
		file.Close();
		
		TakeMoney (counter);
		

		File.Delete (Application.persistentDataPath + "/saves1/" + t + ".gn");
		File.Delete (Application.persistentDataPath + "/saves1/" + Path.GetFileNameWithoutExtension (t) + ".jpg");

		// Frees the new-save lock when fewer saves remain than slots: with 3 slots and a list
		// holding the new-save button plus three saves, 4 − 2 = 2 < 3, so the lock is lifted.
		int save_slots = PlayerPrefs.GetInt ("SaveSlots");
		if (buttons_scroll.childCount - 2 < save_slots) {
			buttons_scroll.GetChild(0).Find("lock").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Starting a new save empties the current build and its custom buttons and opens the naming
	/// dialog, unless the new-save button is locked, in which case buying a slot is offered.
	/// </summary>
	public void SaveNew(){
		if (! buttons_scroll.GetChild(0).Find("lock").gameObject.activeInHierarchy) {
			load_gui.gameObject.SetActive (false);
			constructor_gui.gameObject.SetActive (false);
			recenter_button.SetActive (false);
			state = "save_new";
			save_new.gameObject.SetActive(true);
			for (int i = 0; i < root_obj.transform.childCount; i++) {
				if (root_obj.transform.GetChild(i).name != "joint") {
					Destroy(root_obj.transform.GetChild(i).gameObject);
				}
			}
			
			custom_button[] b_btns = game_gui.GetComponentsInChildren<custom_button> (true);
			foreach (custom_button btn in b_btns) {
				Destroy(btn.gameObject);
			}
		} else {
			state = "add_save_slot";
			add_save_slot_window.SetActive(true);
		}
	}

	/// <summary>
	/// A slot costs 20 but needs a balance above 20: a balance of 21 buys it and leaves 1, while 20
	/// opens the bolt purchase dialog.
	/// </summary>
	public void BaySaveSlot(){
		if (PlayerPrefs.GetInt ("money") > 20) {
			PlayerPrefs.SetInt ("SaveSlots", PlayerPrefs.GetInt ("SaveSlots") + 1);
			PlayerPrefs.SetInt ("money", PlayerPrefs.GetInt ("money") - 20);
			UpdateMoney();
			buttons_scroll.GetChild(0).Find("lock").gameObject.SetActive(false);
			state = "main_menu";
			add_save_slot_window.SetActive(false);
		} else {
			state = "bay_bolts";
			add_save_slot_window.SetActive(false);
			bay_bolts_window.SetActive(true);
		}
	}

	public void CanselBaySaveSlot(){
		if (state == "add_save_slot") {
			state = "main_menu";
			add_save_slot_window.SetActive(false);
		}
	}

	/// <summary>
	/// Requests product id 20 from billing and returns to the main menu.
	/// </summary>
	public void BayStoBolts(){
		if (state == "bay_bolts") {
			TrueBayGold("20");
			state = "main_menu";
			bay_bolts_window.SetActive(false);
		}
	}

	public void CanselBayStoBolts(){
		if (state == "bay_bolts") {
			state = "main_menu";
			bay_bolts_window.SetActive(false);
		}
	}

	/// <summary>
	/// Names the new build, with an empty name becoming def plus a random number from 0 to 9998,
	/// stores it as TempName and enters the constructor with palette item 0; no file is written
	/// until a save.
	/// </summary>
	public void SavedNew(){
		car_name = save_new_input.text;
		if(car_name == string.Empty){
			car_name = "def" + UnityEngine.Random.Range (0, 9999).ToString ();
		}
		root_obj.GetComponent<obj_tupe> ().build_name = car_name;
		PlayerPrefs.SetString ("TempName", car_name);
		save_new.gameObject.SetActive (false);
		load_gui.gameObject.SetActive (false);
		constructor_gui.gameObject.SetActive (true);
		recenter_button.SetActive (true);
		constructor_gui.GetComponent<click_tester> ().down = false;
		state = "constructor";
		Changeobj (0);
	}
	
	/// <summary>
	/// Saves to the own-saves folder and stays in the constructor, also uploading when send is
	/// true.
	/// </summary>
	public void Save(bool send){
		send_to_base = send;
		after_save_state = "null";
		EnterEnded ("/saves1/");
	}

	/// <summary>
	/// First save step: makes sure both folders exist, removes a same-named file and thumbnail in
	/// the target folder, logs analytics and starts the capture, which then calls SaveCar. An empty
	/// build name gets the random def name for this save only.
	/// </summary>
	public void EnterEnded(string folder_name){
		car_name = root_obj.GetComponent<obj_tupe> ().build_name;
		if(car_name == string.Empty){
			car_name = "def" + UnityEngine.Random.Range (0, 9999).ToString ();
		}
		if (!Directory.Exists (Application.persistentDataPath + "/saves1")) {
			Directory.CreateDirectory (Application.persistentDataPath + "/saves1");
		}
		if (!Directory.Exists (Application.persistentDataPath + folder_name)) {
			Directory.CreateDirectory (Application.persistentDataPath + folder_name);
		}
		DirectoryInfo dir = new DirectoryInfo (Application.persistentDataPath + folder_name);
		FileInfo[] info = dir.GetFiles ();
		foreach (FileInfo f in info) {
			if (f.Name == car_name + ".gn") {
				File.Delete (f.FullName);
				File.Delete (Application.persistentDataPath + folder_name + Path.GetFileNameWithoutExtension (f.Name) + ".jpg");
			}
		}

		if (analit != null) {
			analit.SendMessage("SetCat","Main",SendMessageOptions.DontRequireReceiver);
			analit.SendMessage("SendEvent","C_N" + car_name,SendMessageOptions.DontRequireReceiver);
		}

		StartCoroutine (CaptureScren (folder_name));
	}

	/// <summary>
	/// Hides the GUI for one frame, reads the rendered screen after WaitForEndOfFrame, scales it to
	/// 500×300 and writes it as a quality-30 JPEG thumbnail before SaveCar runs.
	/// </summary>
	public IEnumerator CaptureScren(string folder_name ){
		
		root_gui.gameObject.SetActive (false);
		yield return new WaitForEndOfFrame ();

		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		tex.ReadPixels( new Rect(0f, 0f, width, height ), 0, 0 );
		TextureScale.Bilinear (tex, 500, 300);
		tex.Apply ();
		byte[] byt = tex.EncodeToJPG (30);
		File.WriteAllBytes (Application.persistentDataPath + folder_name + car_name + ".jpg", byt);
		Destroy (tex);

		root_gui.gameObject.SetActive (true);
			SaveCar (folder_name);
	}
	
	/// <summary>
	/// Flattens the build. Every active transform under root_obj, the root included, gets one slot
	/// in GetComponentsInChildren order with its name, world position, Euler angles, owner id and
	/// parent slot. For example, the root, a joint and a block under the root give slots 0, 1 and
	/// 2, with slot 1 left empty and slot 2's parent at 0.
	/// </summary>
	public void SaveCar(string folder_name ){
		
		all_transforms = root_obj.GetComponentsInChildren<Transform> ();
		obj_count = all_transforms.Length;
		object_tupe = new string[obj_count];
		obj_pos_x = new float[obj_count];
		obj_pos_y = new float[obj_count];
		obj_pos_z = new float[obj_count];
		obj_rot_x = new float[obj_count];
		obj_rot_y = new float[obj_count];
		obj_rot_z = new float[obj_count];
		chaild_of = new int[obj_count];
		blocks_ids = new String[obj_count];
		ids = new int[obj_count];
		foreach (Transform t in all_transforms) {
			ids[id] = id;
			if(t.name != "joint"){ 
				object_tupe[id] = t.name;
				obj_pos_x[id] = t.position.x;
				obj_pos_y[id] = t.position.y;
				obj_pos_z[id] = t.position.z;
				obj_rot_x[id] = t.eulerAngles.x;
				obj_rot_y[id] = t.eulerAngles.y;
				obj_rot_z[id] = t.eulerAngles.z;
				if(t.GetComponent<menu_image>() != null){
					if(t.GetComponent<menu_image>().block_id == null){
						t.GetComponent<menu_image>().block_id = "0000000000";
					}
					blocks_ids[id] = t.GetComponent<menu_image>().block_id;
				}
				for(int i = 0; i < obj_count; i++){
					if(t.parent != null && t.parent == all_transforms[i]){
						chaild_of[id] = i;
						break;
					}
				}
			}
			id++;
		}
		id = 0;
		machine data = new machine ();
		data.build_name = car_name;
		data.obj_count = obj_count;
		data.object_tupe = object_tupe;
		data.obj_pos_x = obj_pos_x;
		data.obj_pos_y = obj_pos_y;
		data.obj_pos_z = obj_pos_z;
		data.obj_rot_x = obj_rot_x;
		data.obj_rot_y = obj_rot_y;
		data.obj_rot_z = obj_rot_z;
		data.block_id = blocks_ids;
		data.chaild_of = chaild_of;
		// Custom buttons, inactive ones included, are stored with their anchored position, part
		// indexes, directions and icon.
		custom_button[] btns = game_gui.GetComponentsInChildren<custom_button>(true);
		if (btns.Length > 0) {
			data.custom_buttons_count = btns.Length;
			data.buttons = new CustomButton[data.custom_buttons_count];
			for(int i = 0; i < data.custom_buttons_count; i++){
				data.buttons[i] = new CustomButton();
				data.buttons[i].pos_x = btns[i].GetComponent<RectTransform>().anchoredPosition.x;
				data.buttons[i].pos_y = btns[i].GetComponent<RectTransform>().anchoredPosition.y;
				data.buttons[i].objs_indexies = btns[i].GetComponent<custom_button>().objs_indexis;
				data.buttons[i].directs = btns[i].GetComponent<custom_button>().directs;
				data.buttons[i].ico = btns[i].GetComponent<custom_button>().ico_index;
			}
		}
		BinaryFormatter bf = new BinaryFormatter ();
		if (File.Exists (Application.persistentDataPath + folder_name + car_name + ".gn")) {
			File.Delete(Application.persistentDataPath + folder_name + car_name + ".gn");
		}
		FileStream file = File.Create (Application.persistentDataPath + folder_name + car_name + ".gn");
		bf.Serialize (file, data);
		file.Close ();
		if (send_to_base) {
			send_to_base = false;
			firebase_manager.SendMessage ("SetMech", car_name, SendMessageOptions.DontRequireReceiver);
			after_save_state = "null";
		}
		save_gui.gameObject.SetActive (false);
		menu.SetActive (false);
		constructor_gui.gameObject.SetActive (true);
		recenter_button.SetActive (true);
		orbit_cam.SendMessage ("StartGame", SendMessageOptions.DontRequireReceiver);
		// This is the default end state, and after_save_state overrides it below: loading returns
		// to the main menu list, the two user test values hide the constructor UI (the _const one
		// keeps the user-build HUD), and play enters the game.
		state = "constructor";
		if (after_save_state == "loading") {
			state = "main_menu";
			Load ();
		}
		if (after_save_state == "users_mech_test") {
			recenter_button.SetActive (false);
			state = "constructor";
			save_gui.gameObject.SetActive (false);
			menu.SetActive (false);
			constructor_gui.gameObject.SetActive (false);
			recenter_button.SetActive (false);
			user_mechs_play_gui.gameObject.SetActive (false);
		}
		if (after_save_state == "users_mech_test_const") {
			recenter_button.SetActive (false);
			state = "constructor";
			save_gui.gameObject.SetActive (false);
			menu.SetActive (false);
			constructor_gui.gameObject.SetActive (false);
			recenter_button.SetActive (false);
			user_mechs_play_gui.gameObject.SetActive (true);
		}
		if (after_save_state == "play") {
			save_gui.gameObject.SetActive (false);
			menu.SetActive (false);
			constructor_gui.gameObject.SetActive (false);
			recenter_button.SetActive (false);
			orbit_cam.SendMessage ("StartGame", SendMessageOptions.DontRequireReceiver);
			state = "game";
		}
		after_save_state = "null";
	}
	/// <summary>
	/// Asks whether to keep changes before leaving; after_save_state set to loading makes a
	/// confirmed save end in the main menu.
	/// </summary>
	public void SaveCanges(){
		menu.SetActive (false);
		save_chanes_q.SetActive (true);
		state = "save_changes_q";
		after_save_state = "loading";
	}
	
	public void SaveChangesYes(){
		if (state == "save_changes_q") {
			PlayerPrefs.DeleteKey ("loaded_apparat");
			save_chanes_q.SetActive (false);
			state = "main_menu";
			UpdateMoney ();
			deleted_gold = 0;
			car_name = root_obj.GetComponent<obj_tupe> ().build_name;
			after_save_state = "loading";
			EnterEnded ("/saves1/");
			if (analit != null) {
				analit.SendMessage ("SetCat", "Gold", SendMessageOptions.DontRequireReceiver);
				analit.SendMessage ("SendEvent", "Save:" + gold.ToString (), SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Discards changes and returns to the main menu; a .gn save whose thumbnail is missing is
	/// deleted.
	/// </summary>
	public void SaveChangesNo(){
		if (state == "save_changes_q") {
			save_chanes_q.SetActive (false);
			string temp_shot_name = root_obj.GetComponent<obj_tupe> ().build_name;
			if (!File.Exists (Application.persistentDataPath + "/saves1/" + temp_shot_name + ".jpg")) {
				File.Delete (Application.persistentDataPath + "/saves1/" + temp_shot_name + ".gn");
			}
			if (analit != null) {
				analit.SendMessage ("SetCat", "Gold", SendMessageOptions.DontRequireReceiver);
				analit.SendMessage ("SendEvent", "SaveCh_No", SendMessageOptions.DontRequireReceiver);
			}
			state = "main_menu";
			Load ();
		}
	}

	public void GoToMainMenu(){
		save_chanes_q.SetActive (false);
		user_mechs_play_gui.gameObject.SetActive (false);
		state = "main_menu";
		Load ();
	}

	public void SaveAnotherUserMech(){
		after_save_state = "users_mech_test_const";
		EnterEnded("/saves_from_base/");
	}

	/// <summary>
	/// Rebuilds the main menu save list, only in main_menu state. TempName is cleared so that a
	/// later scene reload opens the menu, and every list child except the first, the new-save
	/// button, is destroyed along with its runtime thumbnail texture and sprite.
	/// </summary>
	public void Load(){
		if (state == "main_menu") {
			int save_slots = PlayerPrefs.GetInt ("SaveSlots");
			
			PlayerPrefs.DeleteKey ("TempName");
			constructor_gui.gameObject.SetActive (false);
			recenter_button.SetActive (false);
			for (int i = 0; i < buttons_scroll.childCount; i++) {
				if (i != 0) {
					Sprite ico = buttons_scroll.GetChild (i).Find ("ico").GetComponent<Image> ().sprite;
					Destroy (ico.texture);
					Destroy (ico);
					Destroy (buttons_scroll.GetChild (i).gameObject);
				}
			}
			
			if (!Directory.Exists (Application.persistentDataPath + "/saves1")) {
				Directory.CreateDirectory (Application.persistentDataPath + "/saves1");
			}

			DirectoryInfo dir = new DirectoryInfo (Application.persistentDataPath + "/saves1/");
			FileInfo[] info = dir.GetFiles ();
			// Makes one button per .gn file until the SaveSlots count runs out, each with its name
			// and thumbnail, and further files are not listed. With 3 slots and 3 files the count
			// reaches 0 and the new-save button is locked.
			foreach (FileInfo f in info) {
				if (f.Extension == ".gn") {
					if(save_slots > 0){
						save_slots--;
						
						load_temp_button = Instantiate (this.load_button) as GameObject;
						load_temp_button.transform.SetParent (buttons_scroll);
						load_temp_button.GetComponent<RectTransform> ().localScale = Vector3.one;
						load_temp_button.transform.Find ("name").GetComponent<Text> ().text = Path.GetFileNameWithoutExtension (f.Name);
						Texture2D tex = new Texture2D (2, 2);
						tex.LoadImage (System.IO.File.ReadAllBytes (Application.persistentDataPath + "/saves1/" + Path.GetFileNameWithoutExtension (f.Name) + ".jpg"));
						Sprite s = Sprite.Create (tex, new Rect (0f, 0f, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
						load_temp_button.transform.Find ("ico").GetComponent<Image> ().sprite = s;
						load_temp_button.GetComponent<load_button> ().target_file = Path.GetFileNameWithoutExtension (f.Name);
					}
				}
				
			}

			if (save_slots <= 0) {
				buttons_scroll.GetChild(0).Find("lock").gameObject.SetActive(true);
			}

			can_build_ban = false;
			
			load_gui.gameObject.SetActive (true);
		}
	}
	public void CenselLoad(){
	}

	public void LoadTranslator(string f, string fo){
		StartCoroutine (Loading (f,fo));
	}

	/// <summary>
	/// Rebuilds a build from folder + file_load + .gn, or from the temp resource when file_load is
	/// temp and no such file exists. The current build is cleared first, and the ban flag is
	/// recomputed from the loaded owner ids.
	/// </summary>
	public IEnumerator Loading (string file_load, string folder){
		if (folder == "/saves1/") {
			constructor_gui.gameObject.SetActive (true);
			recenter_button.SetActive (true);
		} else {
			firebase_manager.SendMessage("DisableGui",SendMessageOptions.DontRequireReceiver);
			user_mechs_play_gui.SetActive(true);
			recenter_button.SetActive (false);
		}
		load_gui.gameObject.SetActive (false);
		
		if (temp_obj != null) {
			Destroy (temp_obj);
		}
		for (int i = 0; i < root_obj.transform.childCount; i++) {
			if (root_obj.transform.GetChild (i).name != "joint") {
				Destroy (root_obj.transform.GetChild (i).gameObject);
			}
		}
		
		can_build_ban = false;
		
		if(File.Exists (Application.persistentDataPath + folder + file_load + ".gn") || file_load == "temp"){
			BinaryFormatter bf = new BinaryFormatter ();
			machine data = new machine ();
			// On a file that fails to deserialize, the error window shows and the default machine
			// is used.
			if (File.Exists (Application.persistentDataPath + folder + file_load + ".gn")) {
				FileStream file = File.Open (Application.persistentDataPath + folder + file_load + ".gn", FileMode.Open);
				try{
					data = (machine)bf.Deserialize (file);
				}catch(Exception){
					load_mech_error.SetActive(true);
					Debug.Log("error datas");
				}
				file.Close ();
			}
			else {
				TextAsset asset = (TextAsset)Resources.Load("temp");
				MemoryStream buf_mem = new MemoryStream(asset.bytes);
				data = (machine)bf.Deserialize(buf_mem);
			}
		
			all_transforms = null;
			if (temp_load_mech_with_silver != null) {
				temp_load_mech_with_silver= null;
			}

			// Any silver item that is unbought and absent from PlayerPrefs opens the silver dialog
			// and remembers the file; loading continues regardless.
			for (int i = 0; i < data.obj_count; i++) {
				foreach(GameObject obj_silver in objs){
					if(obj_silver.name == data.object_tupe[i]){
						if(obj_silver.GetComponent<menu_image>().silver && ! obj_silver.GetComponent<menu_image>().bayed){
							if(! PlayerPrefs.HasKey(obj_silver.name)){
								no_silver_skin.SetActive(true);
								temp_load_mech_with_silver = file_load;
								state = "no_silver_skin";
							}
						}
					}
				}
			}

			// Each block is created after its own 0.01 s wait; entries whose type matches no
			// palette name, such as joints, are skipped.
			for (int i = 0; i < data.obj_count; i++) {
				for(int i2 = 0; i2 < objs.Length; i2 ++){
					GameObject obj = objs[i2];

					if (obj.name == data.object_tupe [i]) {
						temp_obj = Instantiate(obj,Vector3.zero,Quaternion.identity) as GameObject;
						yield return new WaitForSeconds(0.01f);
						temp_obj.name = obj.name;
						temp_obj.transform.position = new Vector3(data.obj_pos_x[i],data.obj_pos_y[i],data.obj_pos_z[i]);
						temp_obj.transform.eulerAngles = new Vector3(data.obj_rot_x[i],data.obj_rot_y[i],data.obj_rot_z[i]);
						
						if(data.block_id != null){
							if(data.block_id[i] == null){
								data.block_id[i] = "0000000000";
							}
							temp_obj.GetComponent<menu_image>().block_id = data.block_id[i];
						}
						if(temp_obj.GetComponent<menu_image>().block_id != device_id){
							can_build_ban = true;
						}

						if(is_from_base){
							temp_obj.GetComponent<menu_image>().is_from_base = true;
						}

						// Parents are looked up by saved index in the hierarchy rebuilt so far, so
						// this relies on that order matching the saved one. The new object is not
						// yet under root_obj and so is not in the list.
						all_transforms = root_obj.GetComponentsInChildren<Transform> ();

						for (int j = 0; j < all_transforms.Length; j++) {

							if (data.chaild_of [i] == j) {
								temp_obj.transform.SetParent (all_transforms[j]);
							}
						}
						temp_obj = null;
					}
				}
			} //For

			// Existing custom buttons are replaced by the saved ones, and each is asked to load
			// its objects.
			custom_button[] buts = game_gui.GetComponentsInChildren<custom_button>(true);
			foreach(custom_button b in buts){
				Destroy(b.gameObject);
			}
			for (int i = 0; i < data.custom_buttons_count; i++) {
				GameObject tmp = Instantiate(this.custom_button) as GameObject;
				tmp.name = "cbutton" + (i + 1);
				tmp.transform.SetParent(game_gui);
				tmp.transform.localScale = new Vector3(1f,1f,1f);
				tmp.GetComponent<RectTransform>().anchoredPosition = new Vector2(data.buttons[i].pos_x,data.buttons[i].pos_y);
				tmp.GetComponent<custom_button>().objs_indexis = data.buttons[i].objs_indexies;
				tmp.GetComponent<custom_button>().directs = data.buttons[i].directs;
				tmp.GetComponent<custom_button>().ico_index = data.buttons[i].ico;
				game_gui.gameObject.SetActive(true);
				tmp.SendMessage("LoadObjects",SendMessageOptions.DontRequireReceiver);
			}
			root_obj.GetComponent<obj_tupe>().build_name = data.build_name;
		} else {
			state = "mes";
			mes.gameObject.SetActive(true);
		}
		
		all_transforms = null;

		// A temporary user-build file is deleted once it has been read.
		if (file_load == "tempory_user_mech") {
			File.Delete (Application.persistentDataPath + folder + file_load + ".gn");
		}

		// The vote target falls back to the name stored in PlayerPrefs across reloads; when it is
		// set, the vote window shows.
		if (loaded_mesch_name == null) {
			if(PlayerPrefs.HasKey("loaded_apparat")){
			loaded_mesch_name = PlayerPrefs.GetString ("loaded_apparat");
			}else {
				loaded_mesch_name = null;
			}
		}
		
		if (loaded_mesch_name != null) {

			voite_window.SetActive(true);
		}
		// Loading ends in constructor mode with palette item 0 selected and the base flag cleared.
		is_from_base = false;
		menu.SetActive (false);
		constructor_gui.GetComponent<click_tester>().down = false;
		state = "constructor";
		Changeobj(0);
	}
	
	public void PonMes(){
		state = "menu";
		mes.gameObject.SetActive (false);
		recenter_button.SetActive (true);
	}
	
	private void ClearClass(){
		machine data = new machine();
		data.obj_count = 0;
		data.object_tupe = null;
		data.obj_pos_x = null;
		data.obj_pos_y = null;
		data.obj_pos_z = null;
		data.obj_rot_x = null;
		data.obj_rot_y = null;
		data.obj_rot_z = null;
		data.chaild_of = null;
	}
	
}
