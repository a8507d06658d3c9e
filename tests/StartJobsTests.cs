// The start's jobs, each through the scenes as the player builds them.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact starts a fresh Game, or a Restart on the same data folder, and walks one job from the
/// main menu through the constructor, shop, saves or custom buttons, checking PlayerPrefs, files
/// and the scene.
/// </summary>
public class StartJobsTests
{
	const string Cam = "send orbit_cam/camera ";
	/// <summary>
	/// Slot buttons on the main menu; load(Clone) is the first saved build's button.
	/// </summary>
	const string Slots = "GUI/main_menu/back/load_scroll/buttons/";
	/// <summary>
	/// Indexed by menu_image.category_index, so the order must match the GUI's element lists.
	/// </summary>
	static readonly string[] cats = { "bodies", "wheels", "mechs", "waters", "flyes", "knifes", "guns" };

	// the block button of objs[i] in its category list
	static string Pick(Game g, int i)
	{
		// Example: a prefab named machine_gun with category_index 6 gives "send
		// GUI/constructor/elements/guns/buttons/machine_gun SendChange".
		GameObject o = g.Cons.objs[i];
		return "send GUI/constructor/elements/" + cats[o.GetComponent<menu_image>().category_index] + "/buttons/" + o.name + " SendChange";
	}

	static int Find(Game g, bool silver)
	{
		// Returns the first prefab that isn't the bolt, isn't bought yet and has the requested
		// silver flag; -1 when there is none, and callers indexing objs with it would throw.
		return System.Array.FindIndex(g.Cons.objs, o => o.name != "bolt" && !o.GetComponent<menu_image>().bayed && o.GetComponent<menu_image>().silver == silver);
	}

	static string Tap(Transform t)
	{
		// Uses the collider's bounds centre so the tap lands on the collider.
		Vector3 p = Camera.main.WorldToScreenPoint(t.GetComponent<Collider>().bounds.center);
		return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y);
	}

	// a hinge-like part (conf_joint_rull) on the top joint: the one free, or the first after buying it
	static conf_joint_rull AddPart(Game g, bool wheel)
	{
		// Returns -1 when no prefab matches, and indexing objs with it throws.
		int i = System.Array.FindIndex(g.Cons.objs, o => o.GetComponent<conf_joint_rull>() != null && o.GetComponent<conf_joint_rull>().is_wheel == wheel);
		// Picking a locked block opens its buy window, and TrueBayItem pays for it.
		if (!g.Cons.objs[i].GetComponent<menu_image>().bayed) g.Run(Pick(g, i), Cam + "TrueBayItem");
		g.Run(Pick(g, i), Joint(g, 0), "wait 0.3", Cam + "Create", "wait 0.2");
		// Relies on the new part being root's last non-joint child.
		return Blocks(g).Last().GetComponent<conf_joint_rull>();
	}

	static float Turn(conf_joint_rull part)
	{
		// Angle in degrees of the joint's target rotation: 2·acos(|w|). Example: w = cos 5° ≈
		// 0.9962 gives 10°.
		return (float)(2 * System.Math.Acos(System.Math.Min(1.0, System.Math.Abs(part.joint.targetRotation.w))) * 180 / System.Math.PI);
	}

	// a tap where the camera shows the k-th joint of the root (0 top, 1 front, 2 left: the ones in view)
	static string Joint(Game g, int k)
	{
		// The taps depend on the camera's view at the moment they are made.
		return Tap(g.At("root").transform.GetChild(k));
	}

	static Transform[] Blocks(Game g)
	{
		return g.At("root").transform.Cast<Transform>().Where(t => t.name != "joint").ToArray();
	}

	// a new build named name from the main menu, with the plain block picked
	static void NewBuild(Game g, string name)
	{
		// Doesn't wait for the menu, so callers run "wait 1.5" before the first call.
		g.Run(Cam + "SaveNew", "type GUI/save_new/Panel/name " + name, Cam + "SavedNew", "wait 0.3");
	}

	static void AddBlock(Game g, int joint)
	{
		// Always picks objs[0], the plain block, which needs no purchase.
		g.Run(Pick(g, 0), Joint(g, joint), "wait 0.3", Cam + "Create");
	}

	static void SaveAndLeave(Game g)
	{
		// Saves the build and returns to the main menu, waiting 0.5 s for the menu to be rebuilt.
		g.Run(Cam + "OpemMenu", Cam + "SaveCanges", Cam + "SaveChangesYes", "wait 0.5");
	}

	[Fact]
	public void Start_gives_100_bolts_three_slots_and_lists_the_saves()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		// A fresh data folder starts with 100 bolts and 3 save slots.
		Assert.Equal(100, PlayerPrefs.GetInt("money"));
		Assert.Equal(3, PlayerPrefs.GetInt("SaveSlots"));
		Assert.NotNull(GameObject.FindGameObjectWithTag("billing"));
		Assert.NotNull(g.At("GUI/main_menu"));
		// At the main menu the constructor window is not found by At.
		Assert.Null(g.At("GUI/constructor"));
		NewBuild(g, "car");
		AddBlock(g, 0);
		SaveAndLeave(g);
		g.Clean();
		// The rating counter is 1 after the first session.
		Assert.Equal(1, PlayerPrefs.GetInt("Rate"));
		// Setting it to 14 makes the next start show the rating question.
		PlayerPrefs.SetInt("Rate", 14);

		// Restart reuses the data folder, so PlayerPrefs and saves carry over.
		using var again = g.Restart();
		again.Run("wait 1.5");
		Assert.Equal("car", again.Get<Text>(Slots + "load(Clone)/name").text);
		// Adding a plain block cost nothing: still 100 bolts.
		Assert.Equal(100, PlayerPrefs.GetInt("money"));
		// Transform.Find is used here because the constructor window holding the question is not
		// shown at the menu.
		Assert.True(GameObject.FindGameObjectWithTag("GUI").transform.Find("constructor/rate_q").gameObject.activeSelf);
		again.Clean();
	}

	[Theory]
	[InlineData("English", "Erase", "Building")]
	[InlineData("Russian", "Убрать", "Строительство")]
	public void Texts_follow_the_language(string lang, string erase, string building)
	{
		using var g = new Game(lang);
		g.Run("wait 1.5");
		NewBuild(g, "x");
		// In destroy mode the two buttons' labels change.
		g.Run(Cam + "destr");
		Assert.Equal(erase, g.Get<Text>("GUI/constructor/build/Text").text);
		Assert.Equal(building, g.Get<Text>("GUI/constructor/destroy/Text").text);
		GameObject body = g.Cons.objs[0];
		// Block names come from the table that matches the language.
		string[] names = lang == "Russian" ? World.names_ru : World.names_en;
		// Leaves destroy mode and opens the menu so the element list is shown.
		g.Run(Cam + "destr", Cam + "OpemMenu", "wait 0.2");
		Assert.Equal(names[body.GetComponent<menu_image>().my_id], g.Get<Text>("GUI/constructor/elements/bodies/buttons/" + body.name + "/Text").text);
		localise local = Object.FindObjectOfType<localise>();
		Assert.Equal(lang == "Russian" ? local.Russian : local.English, local.language);
		getmytext[] texts = Object.FindObjectsOfType<getmytext>();
		Assert.NotEmpty(texts);
		// A double underscore in a table entry stands for a line break.
		foreach (getmytext t in texts) Assert.Equal(local.language[t.my_id].Replace("__", "\n"), t.GetComponent<Text>().text);
		foreach (local_localisator t in Object.FindObjectsOfType<local_localisator>()) Assert.Equal(lang == "Russian" ? t.ru : t.en, t.GetComponent<Text>().text);
		foreach (help_localise t in Object.FindObjectsOfType<help_localise>()) if (t.GetComponent<Text>() != null) Assert.Equal(lang == "Russian" ? t.txt_ru : t.txt_en, t.GetComponent<Text>().text);
		g.Clean();
	}

	[Fact]
	public void New_builds_fill_the_slots_and_a_slot_is_bought_for_20_bolts()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		for (int i = 0; i < 3; i++)
		{
			// The first build gets an empty name, which is stored as a def file.
			NewBuild(g, i == 0 ? "" : "b" + i);
			SaveAndLeave(g);
		}
		// Exactly one def file exists, so only the empty-named build fell back to that name.
		Assert.Single(Directory.GetFiles(Path.Combine(g.data, "saves1"), "def*.gn"));
		Assert.True(File.Exists(Path.Combine(g.data, "saves1", "b2.gn")));
		Assert.NotNull(g.At(Slots + "new/lock"));
		// With the slots full, SaveNew shows the slot offer instead of the name panel.
		g.Run(Cam + "SaveNew");
		Assert.NotNull(g.At("GUI/main_menu/save_slot"));
		Assert.Null(g.At("GUI/save_new"));
		g.Run(Cam + "BaySaveSlot");
		Assert.Equal(4, PlayerPrefs.GetInt("SaveSlots"));
		// A slot costs 20 bolts: 100 - 20 = 80, and the slot count rises from 3 to 4.
		Assert.Equal(80, PlayerPrefs.GetInt("money"));
		Assert.Null(g.At(Slots + "new/lock"));
		g.Clean();
	}

	[Fact]
	public void A_slot_is_not_sold_for_too_few_bolts()
	{
		using var g = new Game();
		PlayerPrefs.SetInt("delete", 1);
		// Exactly 20 bolts and no slots, so SaveNew goes straight to the slot offer.
		PlayerPrefs.SetInt("money", 20);
		PlayerPrefs.SetInt("SaveSlots", 0);
		g.Run("wait 1.5", Cam + "SaveNew", Cam + "BaySaveSlot");
		Assert.NotNull(g.At("GUI/main_menu/no_money"));
		// The sale is refused and both values stay unchanged.
		Assert.Equal(0, PlayerPrefs.GetInt("SaveSlots"));
		Assert.Equal(20, PlayerPrefs.GetInt("money"));
		g.Clean();
	}

	[Fact]
	public void Build_puts_a_block_and_its_bolt_on_the_picked_hole()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "b");
		// Places a preview on the top joint and turns it before choosing a hole.
		g.Run(Pick(g, 0), Joint(g, 0), "wait 0.3", Cam + "rotate", Cam + "rotate_ten", "wait 0.3");
		GameObject prev = GameObject.FindObjectsOfType<creator_tester>().Single().gameObject;
		// Placed on the top joint, the preview's centre is at height 1.6.
		Assert.Equal(1.6f, prev.transform.position.y, 2);
		g.Run(Cam + "SetHoleState");
		Transform hole = prev.GetComponentsInChildren<Transform>().Where(t => t.name == "joint").OrderBy(t => Camera.main.WorldToScreenPoint(t.position).z).First();
		g.Run(Tap(hole), "wait 0.3");
		// After the hole is tapped, the chosen hole sits at (0, 1.6, 0), so the preview moved to
		// put it there.
		Assert.True((hole.position - new Vector3(0, 1.6f, 0)).magnitude < 0.01f);
		// Nudges the preview up for 0.25 s.
		g.Run(Cam + "OpenAccurateEditing", Cam + "acc_y_pluse true", "wait 0.25", Cam + "acc_y_pluse false", Cam + "CloseAccurateEditing", "wait 0.3");
		Vector3 at = prev.transform.position;
		g.Run(Cam + "Create");
		Transform block = Blocks(g).Single();
		Assert.Equal(g.Cons.objs[0].name, block.name);
		// The block is built exactly where the preview stood.
		Assert.True((block.position - at).magnitude < 0.01f);
		// Each built block gets a bolt child.
		Assert.NotNull(block.Find("bolt"));
		g.Clean();
	}

	[Fact]
	public void Destroy_removes_the_tapped_block_then_all()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "d");
		AddBlock(g, 0);
		AddBlock(g, 1);
		Assert.Equal(2, Blocks(g).Length);
		Transform top = Blocks(g)[0];
		// Tapping in destroy mode marks the block red; the next Create removes the marked block.
		g.Run(Cam + "destr", Tap(top));
		Assert.Equal(Color.red, top.GetComponent<Renderer>().material.color);
		g.Run(Cam + "Create", "wait 0.2");
		Assert.Single(Blocks(g));
		// DestroyAllQ asks first and DestroyAll confirms, removing every block.
		g.Run(Cam + "DestroyAllQ", Cam + "DestroyAll", "wait 0.1");
		Assert.Empty(Blocks(g));
		g.Clean();
	}

	[Fact]
	public void Saves_are_renamed_loaded_and_removed_with_a_refund()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "one");
		AddBlock(g, 0);
		AddBlock(g, 1);
		// Save false writes the build file and its .jpg picture.
		g.Run(Cam + "OpemMenu", Cam + "Save false", "wait 0.3");
		string saves = Path.Combine(g.data, "saves1");
		Assert.True(File.Exists(Path.Combine(saves, "one.gn")) && File.Exists(Path.Combine(saves, "one.jpg")));
		g.Run(Cam + "OpemMenu", Cam + "RenameBuild", "type GUI/rename/Panel/name two", Cam + "RenameEnd", "wait 0.3");
		// Renaming moves both files, leaving just these two.
		Assert.Equal(new[] { "two.gn", "two.jpg" }, Directory.GetFiles(saves).Select(Path.GetFileName).OrderBy(n => n));
		// SaveChangesNo returns to the menu without saving again.
		g.Run(Cam + "OpemMenu", Cam + "SaveCanges", Cam + "SaveChangesNo", "wait 0.3");
		Assert.Equal("two", g.Get<Text>(Slots + "load(Clone)/name").text);
		g.Run("send " + Slots + "load(Clone) SendLoad", "wait 1");
		Assert.Equal(2, Blocks(g).Length);
		// The loaded root carries the new name.
		Assert.Equal("two", g.Get<obj_tupe>("root").build_name);
		SaveAndLeave(g);
		// Removing the slot deletes the files.
		g.Run("send " + Slots + "load(Clone) SendRemove", "wait 0.1");
		Assert.Empty(Directory.GetFiles(saves));
		// Money goes from 100 to 102 when the two-block build is removed, so the removal gives
		// bolts back.
		Assert.Equal(102, PlayerPrefs.GetInt("money"));
		g.Clean();
	}

	[Fact]
	public void Play_saves_drops_the_joints_and_reload_brings_the_build_back()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "p");
		AddBlock(g, 0);
		// Play saves the build and records its name in TempName.
		g.Run(Cam + "PlayButton false", "wait 1");
		Assert.True(File.Exists(Path.Combine(g.data, "saves1", "p.gn")));
		Assert.Equal("p", PlayerPrefs.GetString("TempName"));
		// In play mode the joints are gone and the root is a moving body.
		Assert.DoesNotContain(g.At("root").GetComponentsInChildren<Transform>(), t => t.name == "joint");
		Assert.False(g.Get<Rigidbody>("root").isKinematic);
		Assert.NotNull(g.At("GUI/controls"));
		g.Run("set GUI/controls/time 0.5");
		// Drives with held keys and toggles the magnet; only Clean at the end checks that no error
		// was printed.
		g.Run(Cam + "Rool true", "press up", "press left", "wait 0.2", "release up", "release left", Cam + "Rool false", Cam + "SwitchMagnet");
		// The slider set the time scale to half speed.
		Assert.Equal(0.5f, Time.timeScale);
		g.Run(Cam + "ReloadLevel", "wait 1.5");
		Assert.Single(Blocks(g));
		Assert.NotNull(g.At("GUI/constructor"));
		// After reload the build is back in edit mode: one block, kinematic root.
		Assert.True(g.Get<Rigidbody>("root").isKinematic);
		g.Clean();
	}

	[Fact]
	public void Custom_button_is_made_pressed_saved_and_restored()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "cb");
		// A block on the front joint and then a hinge part on the top joint, so erasing the block
		// later changes the children's order.
		AddBlock(g, 1);
		conf_joint_rull part = AddPart(g, false);
		Transform owheel = part.transform.Find("owheel");
		// Ready before the button is placed, or before a part is picked, flashes the step's help
		g.Run(Cam + "Controlsq", Cam + "CreateButton", Cam + "CreateButtonReady", "wait 0.1");
		// The text's blue component below 0.9 means the help flashed.
		Assert.True(g.Get<Text>("GUI/create_button/text").color.b < 0.9f);
		// Places the button at screen (100, 100).
		g.Run("tap 100 100", Cam + "CreateButtonReady", Cam + "SelectObjsReady", "wait 0.1");
		Assert.True(g.Get<Text>("GUI/create_button_select_obj/text").color.b < 0.9f);
		// the part's base tapped twice: picked, then let go
		g.Run(Tap(part.transform.Find("Cube")), Tap(part.transform.Find("Cube")));
		// After two taps on the part's base, the button's object list is empty again.
		Assert.Empty(GameObject.FindGameObjectWithTag("GUI").transform.Find("controls/cbutton1").GetComponent<custom_button>().objs);
		g.Run(Tap(owheel), Cam + "SelectObjsReady");
		string flip = g.Run(Tap(owheel));
		// A second tap on the chosen wheel flips its direction and prints it.
		Assert.Contains("Direct changet to", flip);
		// the block placed before the hinge erased: the button keeps the hinge, after a save and a reload too
		g.Run(Cam + "ChangeObjRotReady", Cam + "SelectIcoReady 2", Cam + "destr", Tap(Blocks(g)[0]), Cam + "Create", Cam + "destr");
		g.Run(Cam + "PlayButton false", "wait 1");
		custom_button b = g.Get<custom_button>("GUI/controls/cbutton1");
		// The icon index and sprite chosen with SelectIcoReady 2 survive into play mode.
		Assert.Equal(2, b.ico_index);
		Assert.Equal(b.icos[2], b.transform.Find("ico").GetComponent<Image>().sprite);
		g.Run("send GUI/controls/cbutton1 buttonpress", "wait 0.3", "send GUI/controls/cbutton1 buttonup");
		// Holding the button 0.3 s turns the hinge by more than 5°.
		Assert.True(Turn(part) > 5f);
		g.Run(Cam + "ReloadLevel", "wait 1.5", Cam + "PlayButton false", "wait 1");
		part = g.At("root").GetComponentInChildren<conf_joint_rull>();
		// Stored relative to the screen centre: (100, 100) - (640, 360) = (-540, -260).
		Assert.Equal(new Vector2(100, 100) - new Vector2(640, 360), g.Get<RectTransform>("GUI/controls/cbutton1").anchoredPosition);
		g.Run("send GUI/controls/cbutton1 buttonpress", "wait 0.3", "send GUI/controls/cbutton1 buttonup");
		Assert.True(Turn(part) > 5f);
		// a new build has none of the last one's buttons, in play or after a reload
		g.Run(Cam + "ReloadLevel", "wait 1.5");
		SaveAndLeave(g);
		NewBuild(g, "two");
		AddBlock(g, 1);
		g.Run(Cam + "PlayButton false", "wait 1");
		// A new build starts without the old build's button.
		Assert.Null(g.At("GUI/controls/cbutton1"));
		g.Run(Cam + "ReloadLevel", "wait 1.5", Cam + "PlayButton false", "wait 1");
		Assert.Null(g.At("GUI/controls/cbutton1"));
		g.Clean();
	}

	[Fact]
	public void A_custom_button_drives_a_motor_wheel_in_its_picked_direction()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "mw");
		// a gun picked before the wheel: each gets its own command and indicator
		g.Run(Pick(g, System.Array.FindIndex(g.Cons.objs, o => o.name == "machine_gun")), Joint(g, 0), "wait 0.3", Cam + "Create");
		// The first prefab with a rull script, the motor wheel.
		int i = System.Array.FindIndex(g.Cons.objs, o => o.GetComponent<rull>() != null);
		g.Run(Pick(g, i), Joint(g, 1), "wait 0.3", Cam + "Create", "wait 1");
		gun gn = Blocks(g)[0].GetComponent<gun>();
		Transform owheel = Blocks(g)[1].Find("owheel");
		g.Run(Cam + "Controlsq", Cam + "CreateButton", "tap 100 100");
		// Adds the gun through a SendMessage call to AddObj, without tapping it.
		g.Message("GUI/controls/custom_button(Clone)", "AddObj", gn.gameObject);
		g.Run(Cam + "CreateButtonReady", Tap(owheel), Cam + "SelectObjsReady");
		Assert.Contains("Direct changet to", g.Run(Tap(owheel)));
		g.Run(Cam + "ChangeObjRotReady", Cam + "SelectIcoReady 0", Cam + "PlayButton false", "wait 1");
		g.Run("send GUI/controls/cbutton1 buttonpress", "wait 0.1");
		HingeJoint hinge = Object.FindObjectOfType<HingeJoint>();
		// While the button is held, the motor's target velocity is 50 and the gun's private fire
		// flag is set.
		Assert.Equal(50f, hinge.motor.targetVelocity);
		Assert.True(EngineRulesTests.F<bool>(gn, "fire_c"));
		g.Run("send GUI/controls/cbutton1 buttonup", "wait 0.1");
		// Releasing the button sets the target velocity back to zero.
		Assert.Equal(0f, hinge.motor.targetVelocity);
		g.Clean();
	}

	[Fact]
	public void Delays_make_a_part_run_and_pause_in_turn()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "dl");
		conf_joint_rull part = AddPart(g, true);
		// Opens the delay dialog and picks the wheel part by tapping it.
		g.Run(Cam + "Controlsq", Cam + "OpenDelayDialog", Tap(part.transform.Find("owheel")));
		g.Run("set GUI/delay_controler/Panel/delay_scroll 0.05", "set GUI/delay_controler/Panel/doing_scroll 0.05", "wait 0.1");
		// A slider value of 0.05 reads back as 0.5 in the run-time text.
		Assert.Equal("0.5", g.Get<Text>("GUI/delay_controler/Panel/doing_text").text);
		// Rool true keeps the drive held.
		g.Run(Cam + "DelayControlReady", Cam + "PlayButton false", "wait 1", Cam + "Rool true");
		float[] turns = new float[8];
		// Eight samples 0.25 s apart cover 2 s.
		for (int i = 0; i < turns.Length; i++) { g.Run("wait 0.25"); turns[i] = Turn(part); }
		// At least one interval with no change (a pause) and at least one with over 1° of movement
		// (a run).
		Assert.Contains(Enumerable.Range(1, 7), i => turns[i] == turns[i - 1]);
		Assert.Contains(Enumerable.Range(1, 7), i => turns[i] > turns[i - 1] + 1f);
		g.Clean();
	}

	[Fact]
	public void Shop_sells_a_block_for_bolts()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "s");
		// The first unbought block that isn't silver.
		int i = Find(g, false);
		GameObject o = g.Cons.objs[i];
		int cost = o.GetComponent<menu_image>().cost;
		g.Run(Pick(g, i));
		Assert.NotNull(g.At("GUI/constructor/true_bay_element"));
		g.Run(Cam + "TrueBayItem");
		// Bolts drop by the block's cost, and its name becomes a PlayerPrefs key set to 1.
		Assert.Equal(100 - cost, PlayerPrefs.GetInt("money"));
		Assert.Equal(1, PlayerPrefs.GetInt(o.name));
		// The block's lock icon is removed.
		Assert.Null(g.At("GUI/constructor/elements/" + cats[o.GetComponent<menu_image>().category_index] + "/buttons/" + o.name + "/lock"));
		g.Clean();
	}

	[Fact]
	public void Shop_without_enough_bolts_opens_the_no_money_window()
	{
		using var g = new Game();
		PlayerPrefs.SetInt("delete", 1);
		// Starts with no bolts.
		PlayerPrefs.SetInt("money", 0);
		g.Run("wait 1.5");
		NewBuild(g, "s");
		int i = Find(g, false);
		g.Run(Pick(g, i), Cam + "TrueBayItem");
		Assert.NotNull(g.At("GUI/constructor/no_money"));
		Assert.False(g.Cons.objs[i].GetComponent<menu_image>().bayed);
		// Nothing was bought and the bolts stay at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("money"));
		g.Clean();
	}

	[Fact]
	public void Unpaid_store_leaves_bolts_and_silver_as_they_were()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "s");
		// The billing manager answers BILLING_UNAVAILABLE, a frame later, for any SKU that is not
		// marked purchased, and no ad is ready, so the gold buttons must leave the bolts at 100.
		g.Run(Cam + "OpenShop", Cam + "TrueBayGold 50", "wait 0.2", Cam + "TrueGetFreeGold", Cam + "CloseShop");
		Assert.Equal(100, PlayerPrefs.GetInt("money"));
		int i = Find(g, true);
		GameObject o = g.Cons.objs[i];
		// A silver skin bought through the store is refused in the same way.
		g.Run(Pick(g, i), Cam + "TrueBaySilverSkin", "wait 0.2");
		Assert.False(o.GetComponent<menu_image>().bayed);
		// No PlayerPrefs key is written for it, and its lock stays.
		Assert.False(PlayerPrefs.HasKey(o.name));
		Assert.NotNull(g.At("GUI/constructor/elements/" + cats[o.GetComponent<menu_image>().category_index] + "/buttons/" + o.name + "/lock"));
		g.Clean();
	}

	[Fact]
	public void Paid_offer_unlocks_its_four_blocks()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "o");
		// Marking the offer SKU makes Purchase answer OK.
		AndroidInAppPurchaseManager.Client.Inventory.MarkPurchased("offer");
		// GoToOffer is reached through SendMessage and opens the offer.
		g.Message("orbit_cam/camera", "GoToOffer");
		// The wait covers the billing answer, which arrives on a later frame.
		g.Run(Cam + "TrueGetOffer", "wait 0.2");
		Assert.Equal(100, PlayerPrefs.GetInt("Offer"));
		// These four blocks are unlocked by the offer.
		foreach (int i in new[] { 1, 3, 5, 9 })
		{
			Assert.True(g.Cons.objs[i].GetComponent<menu_image>().bayed);
			Assert.Null(g.At("GUI/constructor/elements/" + cats[g.Cons.objs[i].GetComponent<menu_image>().category_index] + "/buttons/" + g.Cons.objs[i].name + "/lock"));
		}
		Assert.Null(g.At("GUI/offer"));
		// Instead of Clean, only null references are ruled out here.
		Assert.DoesNotContain("NullReference", g.Output);
	}

	[Fact]
	public void Camera_recenters_on_a_block_and_screenshots_are_taken()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "c");
		AddBlock(g, 0);
		Transform block = Blocks(g).Single();
		// Recenter mode, a tap on the block, then recenter again: the orbit target moves to the
		// block.
		g.Run(Cam + "RecenterCamera", Tap(block), Cam + "RecenterCamera");
		Assert.Equal(block, g.Get<orbit_camera>("orbit_cam").target);
		Assert.Equal(block.position, g.At("orbit_cam").transform.position);
		// Pressing q while sharing writes a screen*.png into the data folder.
		g.Run(Cam + "ShareImage", "press q", "release q");
		Assert.NotNull(g.At("GUI"));
		Assert.NotEmpty(Directory.GetFiles(g.data, "screen*.png"));
		// The show_clicks object's name is read at run time to build the path.
		g.Run("send GUI/" + Object.FindObjectOfType<show_clicks>().name + " en_clics", "tap 300 200");
		Assert.Equal(1, PlayerPrefs.GetInt("ShowTouches"));
		Assert.NotNull(Object.FindObjectOfType<click>());
		// The pointer follows the tap to (300, 200, 0).
		Assert.Equal(new Vector3(300, 200, 0), Object.FindObjectOfType<mouse_canger>().pointer.transform.position);
		// The FPS counter shows 60.
		Assert.StartsWith("FPS: 60", Object.FindObjectOfType<fps_counter>().GetComponent<Text>().text);
		g.Clean();
	}

	[Fact]
	public void Camera_turns_by_drag_zooms_by_pinch_and_wheel_and_fogs_under_water()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		NewBuild(g, "o");
		orbit_camera oc = g.Get<orbit_camera>("orbit_cam");
		Color sky = RenderSettings.fogColor;
		// one finger turns the camera, two fingers apart bring it nearer, together take it back
		g.Run("touch 200 600");
		Vector3 a = oc.angle;
		// A 40-pixel drag turns the camera by 10° about y, so 0.25° per pixel.
		g.Run("touch 240 640", "lift");
		Assert.Equal(a.y + 10f, oc.angle.y, 3);
		Assert.True(oc.angle.x > a.x);
		g.Run("touch 100 600 300 600");
		float z = oc.dist.z;
		// Spreading the fingers from 200 to 300 to 400 pixels apart brings the camera 2/60 nearer,
		// 1/60 per 100 pixels.
		g.Run("touch 50 600 350 600", "touch 0 600 400 600");
		Assert.Equal(z - 2f / 60f, oc.dist.z, 3);
		// Pinching back to 300 pixels undoes one step.
		g.Run("touch 50 600 350 600", "lift");
		Assert.Equal(z - 1f / 60f, oc.dist.z, 3);
		// dragged below the water's surface, the camera sees the underwater fog; back above, the sky's
		under_water uw = g.Get<under_water>("orbit_cam/camera");
		// Dragging 200 pixels takes the camera below the water surface.
		g.Run("touch 200 400", "touch 200 600");
		Assert.True(uw.transform.position.y < g.At("water").transform.position.y);
		Assert.Equal(uw.under_water_color, RenderSettings.fogColor);
		Assert.Equal(uw.under_water_desteny, RenderSettings.fogDensity);
		g.Run("touch 200 400", "lift");
		// Back above the water, the sky's fog colour is restored.
		Assert.Equal(sky, RenderSettings.fogColor);
		// in the editor the right mouse button turns it and the wheel zooms
		g.Run("editor", "touch 200 600");
		a = oc.angle;
		// In the editor, a 40-pixel drag turns the camera by 2° (0.05° per pixel), and one wheel
		// step brings it a full unit nearer.
		g.Run("touch 240 600", "lift", "scroll 1");
		Assert.Equal(a.y + 2f, oc.angle.y, 3);
		Assert.Equal(z - 1f / 60f - 1f, oc.dist.z, 3);
		g.Clean();
	}

	[Fact]
	public void Help_steps_menus_and_quit()
	{
		using var g = new Game();
		// Help_q_Yes opens the new help pages.
		g.Run("wait 1.5", Cam + "Help_q_Yes");
		Assert.NotNull(g.At("GUI/new_helps"));
		g.Run(Cam + "CloseNewHelps", Cam + "SroolHelpNext");
		Assert.Null(g.At("GUI/new_helps"));
		Assert.NotNull(g.At("GUI/helps/build_help"));
		g.Run(Cam + "BuildHelpNext");
		Assert.NotNull(g.At("GUI/helps/destroy_help"));
		g.Run(Cam + "DestroyHelpNext");
		// The destroy button reads "Erasing" after this help step.
		Assert.Equal("Erasing", g.At("GUI").transform.Find("constructor/destroy/Text").GetComponent<Text>().text);
		g.Run(Cam + "OpemMenu");
		Assert.Null(g.At("GUI/helps"));
		Assert.NotNull(g.At("GUI/menu_window"));
		string links = g.Run(Cam + "RateGame", Cam + "OpenSite", Cam + "OpenVK", Cam + "OpenRulezz", Cam + "OpenShareMenu");
		// The four link buttons each print one OpenURL line; the share menu opens a window
		// instead.
		Assert.Equal(4, links.Split("OpenURL").Length - 1);
		Assert.NotNull(g.At("GUI/share_menu"));
		g.Run(Cam + "CloseShareMenu", Cam + "CloseMenu", Cam + "QuitGame");
		// QuitGame sets the engine's quit flag.
		Assert.True(Engine.quit);
		g.Clean();
	}
}
