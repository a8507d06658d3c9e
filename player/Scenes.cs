// The player's part: the game's two scenes, put together from the game's own classes as Unity's editor held them.
using UnityEngine;
using UnityEngine.UI;
using B = Build;

public static class Scenes
{
	/// <summary>
	/// Set to the GUI root in MainScene just before Gui runs; U and T start every path from it, so
	/// they need it set.
	/// </summary>
	static Transform gui;

	public static void Build(int scene)
	{
		// Scene 0 is the loader and any other number builds the main scene.
		if (scene == 0) Loader();
		else MainScene();
	}

	// scene 0: the splash and the loader, and the billing object that outlives the scene
	static void Loader()
	{
		GameObject l = B.Ui("loader", null);
		Image splash = B.Ui("splash", l.transform).AddComponent<Image>();
		splash.color = new Color(0f, 0f, 0f, 0f);
		l.AddComponent<loader>().splash = splash;
		B.Obj("billing", null, "billing").AddComponent<billing>();
	}

	// scene 1: the main scene
	static void MainScene()
	{
		// the root build: a body block with a joint on each face (its +z into the block, as a block's pivot), kinematic while building
		GameObject root = B.Box("root", null, new Vector3(0f, 1f, 0f), Vector3.one, "Player");
		root.AddComponent<Rigidbody>().isKinematic = true;
		root.AddComponent<obj_tupe>().build_name = "";
		root.AddComponent<root_obj>();
		// faces and turns pair by index: the joint for face i sits half a unit from the centre of
		// the unit box and is turned so its +z points inward; for up, 90 degrees about x sends +z
		// to (0, -1, 0), and back needs no turn since +z already points in.
		Vector3[] faces = { Vector3.up, Vector3.forward, Vector3.left, Vector3.right, Vector3.back, Vector3.down };
		Vector3[] turns = { new Vector3(90f, 0f, 0f), new Vector3(0f, 180f, 0f), new Vector3(0f, 90f, 0f), new Vector3(0f, -90f, 0f), Vector3.zero, new Vector3(-90f, 0f, 0f) };
		for (int i = 0; i < 6; i++)
		{
			GameObject j = B.Obj("joint", root.transform);
			j.transform.localPosition = faces[i] * 0.5f;
			j.transform.localEulerAngles = turns[i];
			// A thin 0.3 by 0.3 collider lying flat on its face.
			j.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.02f);
		}

		// the ground, with a pool beside the root's left that reaches down into the water below it
		foreach (float[] r in new[] { new[] { -200f, 200f, 2f, 200f }, new[] { -200f, 200f, -200f, -2f }, new[] { -200f, -3.2f, -2f, 2f }, new[] { -1.65f, 200f, -2f, 2f } })
		{
			// Each r is x from, x to, z from, z to: the box sits at the middle, spans those sizes
			// and is 1 thick; the third gives centre (-101.6, 0, 0) and size (196.8, 1, 4). The
			// four leave a hole from x -3.2 to -1.65 and z -2 to 2.
			GameObject part = B.Box("ground", null, new Vector3((r[0] + r[1]) / 2f, 0f, (r[2] + r[3]) / 2f), new Vector3(r[1] - r[0], 1f, r[3] - r[2]));
			// Moving the collider's centre down half a unit puts the ground's top at y 0.
			part.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
		}
		// The pool fills the hole exactly, 1.55 by 4 centred at x -2.425, and its collider spans y
		// -5 to -4.
		B.Box("pool", null, new Vector3(-2.425f, -4f, 0f), new Vector3(1.55f, 1f, 4f)).GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
		GameObject water = B.Obj("water", null, "water");
		water.transform.position = new Vector3(0f, -1f, 0f);
		BoxCollider w = water.AddComponent<BoxCollider>();
		w.isTrigger = true;
		// The trigger spans y -11 to -1 over 400 by 400, so the water starts 1 below the ground
		// and covers the pool's floor.
		w.center = new Vector3(0f, -5f, 0f);
		w.size = new Vector3(400f, 10f, 400f);

		// the texts in English and Russian, and the block names
		localise local = B.Obj("localise", null, "localize").AddComponent<localise>();
		// Copies, so text the game writes into localise's arrays, such as entries 19 and 20,
		// leaves these static arrays as they were for the next build of the scene; the block name
		// arrays are shared, not copied.
		local.English = (string[])English.Clone();
		local.Russian = (string[])Russian.Clone();
		local.English_units = World.names_en;
		local.Russian_units = World.names_ru;
		local.need_rus = true;

		// the orbit camera with the main camera, looking at the root
		GameObject orbit = B.Obj("orbit_cam", null, "orbit_cam");
		orbit.transform.position = root.transform.position;
		orbit_camera oc = orbit.AddComponent<orbit_camera>();
		oc.dist = new Vector3(0f, 0f, 6f);
		oc.angle = new Vector3(-25f, -30f, 0f);
		oc.speed_rot = 0.5f;
		orbit.transform.eulerAngles = oc.angle;
		GameObject cam = B.Obj("camera", orbit.transform, "MainCamera");
		// The camera is the orbit's child 6 units along its +z and turned 180 degrees about y, so
		// it looks back along -z at the orbit's centre, the root.
		cam.transform.localPosition = oc.dist;
		cam.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioSource>();
		constructor c = cam.AddComponent<constructor>();

		// the GUI, a screen-space overlay
		GameObject g = B.Ui("GUI", null, true, "GUI");
		// Integer division: a 1280 by 720 screen puts the GUI at (640, 360), and an odd width
		// loses half a pixel.
		g.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
		g.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		gui = g.transform;
		Gui();

		// The constructor is filled only after the GUI exists; its save folder matches the one the
		// load button prefab gets.
		c.objs = World.Blocks().ToArray();
		c.bolt = World.bolt;
		c.button_example = BlockButton();
		c.load_button = LoadButton();
		c.custom_button = CustomButton();
		c.start_sound = B.Clip("start", 1.5f);
		c.magnet_on_color = Color.green;
		c.magnet_off_color = Color.white;
		c.folder_for_load = "/saves1/";

		// World and Users add their parts under the finished GUI, World also using the camera.
		World.Build(gui, cam);
		Users.Build(gui);
	}

	// every window and text that constructor.Awake and billing look up; the windows the game opens start closed
	static void Gui()
	{
		// U makes every missing part of each path, so constructor/play also makes constructor;
		// later calls on the same path find these objects instead of making more.
		foreach (string p in new[] { "help_q", "help_cursor", "helps/scrool_help", "recenter", "camera", "mes", "save_gui", "save_new",
			"main_menu/back/load_scroll/buttons/new", "mech_load_error", "menu_window", "controls_q", "create_button/ready",
			"create_button_select_obj", "create_button_rot_obj", "destroy_button_help", "create_button_ico", "delay_select_obj_help",
			"delay_controler", "share_menu/record", "share_menu/stop", "new_helps", "offer", "send_cost", "sender_nick", "wats_new",
			"load_users_mech/voite", "accurate_editing", "rename", "main_menu/save_slot", "main_menu/no_money",
			"constructor/play", "constructor/rot_ten", "constructor/rot", "constructor/cos_control", "constructor/menu",
			"constructor/accurate", "constructor/hole_change", "constructor/build", "constructor/destroy", "controls/money",
			"constructor/del_help", "constructor/destroy_all_button", "constructor/destroy_all", "constructor/true_bay_element",
			"constructor/true_bay_silver_skin", "constructor/no_silver_skin", "constructor/no_money", "constructor/shop/free",
			"constructor/rate_q", "constructor/build_1", "constructor/send_ban", "constructor/send_ban_20", "constructor/save_changes_q" })
			U(p);
		U("help_cursor").AddComponent<Animator>();
		T("recenter/Text").gameObject.AddComponent<getmytext>().my_id = 26;
		// The existing constructor panel is tagged here and given its click_tester.
		U("constructor", "constructor").AddComponent<click_tester>();
		U("constructor/obj_img").AddComponent<Image>();
		T("constructor/build/Text").gameObject.AddComponent<getmytext>().my_id = 1;
		T("constructor/destroy/Text").gameObject.AddComponent<getmytext>().my_id = 2;
		T("constructor/money/Text");
		foreach (string cat in new[] { "bodies", "wheels", "mechs", "waters", "flyes", "knifes", "guns" })
		{
			// Each of the seven categories gets a ScrollRect and a buttons child beneath it.
			U("constructor/elements/" + cat).AddComponent<ScrollRect>();
			U("constructor/elements/" + cat + "/buttons");
		}
		// Eight shop entries, each with a Text reading ?.
		foreach (string sku in new[] { "20", "50", "150", "500", "1000", "1500", "3000", "5000" }) T("constructor/shop/" + sku + "/Button/Text", "?");
		U("controls/time").AddComponent<Slider>().value = 1f;
		U("controls/magnet").AddComponent<Image>();
		U("main_menu/back/load_scroll").AddComponent<ScrollRect>();
		U("main_menu/back/load_scroll/buttons/new/lock");
		U("save_gui/Panel/name").AddComponent<InputField>();
		U("save_new/Panel/name").AddComponent<InputField>();
		T("delay_controler/Panel/delay_text");
		U("delay_controler/Panel/delay_scroll").AddComponent<Scrollbar>();
		T("delay_controler/Panel/doing_text");
		U("delay_controler/Panel/doing_scroll").AddComponent<Scrollbar>();
		T("offer/cost");
		U("rename/Panel/name").AddComponent<InputField>();
		T("rename/Panel/name/txt");
		Image splash = U("splash").AddComponent<Image>();
		// This splash is opaque black, a separate object from the loader's transparent one.
		splash.color = Color.black;

		// Closed after their components are added; some are parents, such as controls, share_menu
		// and constructor/shop, which hides all beneath them, so At and dump find none of these
		// until they are opened again. Paths first made here include helps/build_help and
		// create_button.
		foreach (string p in new[] { "helps/build_help", "helps/destroy_help", "recenter_help", "mes", "save_new", "mech_load_error",
			"menu_window", "controls_q", "create_button", "create_button_select_obj", "create_button_rot_obj", "destroy_button_help",
			"create_button_ico", "delay_select_obj_help", "delay_controler", "share_menu", "share_menu/stop", "new_helps", "offer",
			"send_cost", "sender_nick", "load_users_mech", "load_users_mech/voite", "accurate_editing", "rename", "main_menu/save_slot",
			"main_menu/no_money", "main_menu/back/load_scroll/buttons/new/lock", "controls", "controls/magnet", "constructor/del_help",
			"constructor/destroy_all_button", "constructor/destroy_all", "constructor/true_bay_element", "constructor/true_bay_silver_skin",
			"constructor/no_silver_skin", "constructor/no_money", "constructor/shop", "constructor/rate_q", "constructor/build_1",
			"constructor/send_ban", "constructor/send_ban_20", "constructor/save_changes_q" })
			U(p).SetActive(false);
	}

	// the GUI object at path under the GUI, made with its parents when missing
	static GameObject U(string path, string tag = null)
	{
		Transform t = gui;
		foreach (string part in path.Split('/'))
		{
			// Find here looks at direct children by name and the first match is reused; the tag
			// below goes only to the last part.
			Transform c = t.Find(part);
			t = c != null ? c : B.Ui(part, t).transform;
		}
		if (tag != null) t.gameObject.tag = tag;
		return t.gameObject;
	}

	static Text T(string path, string text = "")
	{
		// Adds a Text on each call, so every text path here is used once.
		Text t = U(path).AddComponent<Text>();
		t.text = text;
		return t;
	}

	// the menu's block button: its picture, its name, and the lock with the cost
	static GameObject BlockButton()
	{
		GameObject b = B.Ui("element", null);
		b.AddComponent<Image>();
		b.AddComponent<Button>();
		b.AddComponent<element_button>();
		B.Ui("Image", b.transform).AddComponent<Image>();
		B.Label("Text", b.transform);
		// The lock with its cost label starts hidden.
		GameObject lk = B.Ui("lock", b.transform, false);
		lk.AddComponent<Image>();
		B.Label("cost", lk.transform);
		return B.Prefab(b);
	}

	// a saved build in the main menu: its name and its picture
	static GameObject LoadButton()
	{
		GameObject b = B.Ui("load", null);
		b.AddComponent<Button>();
		// Same folder as the constructor's folder_for_load.
		b.AddComponent<load_button>().folder = "/saves1/";
		B.Label("name", b.transform);
		B.Ui("ico", b.transform).AddComponent<Image>();
		return B.Prefab(b);
	}

	// the custom control button with its direction indicators, their textures and its icons
	static GameObject CustomButton()
	{
		GameObject b = B.Ui("custom_button", null);
		b.AddComponent<Image>();
		custom_button cb = b.AddComponent<custom_button>();
		B.Ui("ico", b.transform).AddComponent<Image>();
		cb.rot_dir_ind = Indicator("rot_dir_ind");
		cb.force_indic = Indicator("force_indic");
		// Four plain 4 by 4 textures and six blank sprites fill the texture and icon fields.
		cb.forward_ind = new Texture2D(4, 4);
		cb.back_ind = new Texture2D(4, 4);
		cb.force_ind_left = new Texture2D(4, 4);
		cb.force_ind_right = new Texture2D(4, 4);
		cb.icos = new Sprite[6];
		for (int i = 0; i < cb.icos.Length; i++) cb.icos[i] = B.Blank();
		return B.Prefab(b);
	}

	static GameObject Indicator(string name)
	{
		// Made with Obj rather than Ui, so the indicator is a scene object, not UI, with its mesh
		// on the ind child.
		GameObject g = B.Obj(name);
		GameObject ind = B.Obj("ind", g.transform);
		ind.AddComponent<MeshFilter>();
		ind.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
		return B.Prefab(g);
	}

	// localise's strings: the constructor reads 1, 2, 3, 24 to 27; localise writes 19 and 20; the rest are for getmytext
	static readonly string[] English = {
		"Genius Killer", "Create", "Erasing", "Look what I built in Genius Killer!", "Play", "Save", "Menu", "Rename", "Shop",
		"Not enough bolts.__Buy more in the shop?", "Buy", "Cancel", "Yes", "No", "New build", "Build name", "Delay", "Run time",
		"Controls", "", "", "Save changes?", "Help", "Main menu", "Building", "Erase", "Zoom", "Back", "Free bolts",
		"Buy a save slot for 20 bolts?", "Users' builds", "Rate the game?" };
	/// <summary>
	/// Parallel to English: 32 entries each, the same index holding the same text, with 19 and 20
	/// empty in both.
	/// </summary>
	static readonly string[] Russian = {
		"Genius Killer", "Создать", "Удаление", "Посмотри, что я построил в Genius Killer!", "Играть", "Сохранить", "Меню",
		"Переименовать", "Магазин", "Не хватает болтов.__Купить в магазине?", "Купить", "Отмена", "Да", "Нет", "Новая постройка",
		"Название", "Задержка", "Время работы", "Управление", "", "", "Сохранить изменения?", "Помощь", "Главное меню",
		"Строительство", "Убрать", "Приблизить", "Назад", "Бесплатные болты", "Купить слот сохранения за 20 болтов?",
		"Постройки игроков", "Оценить игру?" };
}
