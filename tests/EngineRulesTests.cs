// The engine's rules and its physics, each seen through the game's own scripts as the player runs them.
#pragma warning disable SYSLIB0011
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact starts a player session through Game and checks either an engine rule or a physics
/// result by driving the game's own scripts with command lines and then inspecting the scene.
/// </summary>
public class EngineRulesTests
{
	/// <summary>
	/// A command line that starts with this prefix sends the method name and optional argument that
	/// follow it to the camera object; Send_calls_only_a_public_method shows that private methods
	/// and arguments that don't parse are refused.
	/// </summary>
	const string Cam = "send orbit_cam/camera ";

	// a new build from the main menu, in the constructor
	static Game Building(string name)
	{
		// The Game is returned undisposed, so the caller owns it and disposes it with using.
		var g = new Game();
		// The 1.5 s wait lets the main menu come up, and the 0.3 s wait after SavedNew lets the
		// constructor scene settle before the caller adds blocks or taps joints.
		g.Run("wait 1.5", Cam + "SaveNew", "type GUI/save_new/Panel/name " + name, Cam + "SavedNew", "wait 0.3");
		return g;
	}

	static string Tap(Transform t)
	{
		// Projects the collider's bounds centre rather than the transform's position, so the tap
		// lands on the collider even when the pivot is off it; Camera.main must be the build
		// camera when this is called.
		Vector3 p = Camera.main.WorldToScreenPoint(t.GetComponent<Collider>().bounds.center);
		// InvariantCulture writes the coordinates with a dot as decimal separator whatever the
		// host culture, for example "tap 640.5 360.25".
		return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y);
	}

	/// <summary>
	/// Returns -1 when no prefab in objs has that name, and Add would then send "Changeobj -1".
	/// </summary>
	static int Index(Game g, string name) { return System.Array.FindIndex(g.Cons.objs, o => o.name == name); }

	// block objs[i] on the given joint
	static void Add(Game g, int i, Transform joint) { g.Run(Cam + "Changeobj " + i, Tap(joint), "wait 0.3", Cam + "Create"); }

	/// <summary>
	/// Selects by child order, and tests call it with k from 0 to 2 before and after blocks are
	/// added, relying on those first children staying joints.
	/// </summary>
	static Transform Joint(Game g, int k) { return g.At("root").transform.GetChild(k); }

	// the joint of a block farthest along dir
	static Transform Face(Transform block, Vector3 dir)
	{
		// Only direct children named "joint" are ranked, by their projection on dir, so with dir
		// up the highest joint wins; Last() throws on a block with no joints.
		return block.Cast<Transform>().Where(t => t.name == "joint").OrderBy(t => Vector3.Dot(t.position, dir)).Last();
	}

	/// <summary>
	/// Only root's direct children are returned, so a block fixed onto another block (a child of
	/// that block) is not listed.
	/// </summary>
	static Transform[] Blocks(Game g) { return g.At("root").transform.Cast<Transform>().Where(t => t.name != "joint").ToArray(); }

	// each transform's name and its parent's index in the list
	static string[] Shape(Transform[] ts) { return ts.Select(t => t.name + "<" + System.Array.IndexOf(ts, t.parent)).ToArray(); }

	/// <summary>
	/// FindObjectOfType returns null when no preview exists, so call this only after a tap has
	/// placed one.
	/// </summary>
	static Transform Preview() { return Object.FindObjectOfType<creator_tester>().transform; }

	/// <summary>
	/// Also used by StartJobsTests to read private state such as can_create or fire_c.
	/// </summary>
	internal static T F<T>(object o, string field)
	{
		// If the field name is wrong, GetField returns null and GetValue throws
		// NullReferenceException; if T doesn't match the field's type, the cast throws
		// InvalidCastException.
		return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	/// <summary>
	/// Paths are relative to the GUI-tagged object, for example "helps/build_help";
	/// FindGameObjectWithTag only sees active objects, so the GUI root itself must be active.
	/// </summary>
	static Transform Gui(string path) { return GameObject.FindGameObjectWithTag("GUI").transform.Find(path); }

	/// <summary>
	/// Taking |dot| treats q and -q as the same rotation, and Min(1) keeps Acos from returning NaN
	/// when rounding lifts the dot just above 1. Example: identity against 90° about y gives dot ≈
	/// 0.7071, acos 45°, doubled to 90°.
	/// </summary>
	static float Angle(Quaternion a, Quaternion b) { return 2f * Mathf.Rad2Deg * (float)System.Math.Acos(System.Math.Min(1f, System.Math.Abs(Quaternion.Dot(a, b)))); }

	/// <summary>
	/// Compares by Euclidean distance (default 0.001) and prints both vectors on failure.
	/// </summary>
	static void Near(Vector3 want, Vector3 got, float d = 1e-3f) { Assert.True((want - got).magnitude < d, want + " != " + got); }

	// ---- engine rules ----

	[Fact]
	public void Scene_wakes_once_built_and_hidden_objects_wake_when_shown()
	{
		using var g = Building("a");
		// constructor's Awake (its camera is made before the GUI, the firebase view after) found them all
		Assert.Same(GameObject.FindGameObjectWithTag("GUI"), F<GameObject>(g.Cons, "root_gui"));
		Assert.Same(GameObject.FindGameObjectWithTag("firebase"), F<GameObject>(g.Cons, "firebase_manager"));
		Assert.Same(g.At("root"), F<GameObject>(g.Cons, "root_obj"));
		// Transform.Find finds hidden windows by path
		Assert.Same(Gui("helps/build_help").gameObject, F<GameObject>(g.Cons, "help_build_window"));
		// The build help window is found even though it is not active.
		Assert.False(Gui("helps/build_help").gameObject.activeSelf);
		Assert.Equal("constructor", F<string>(g.Cons, "state"));
		Text help = Gui("helps/build_help/text").GetComponent<Text>(), title = Gui("menu_window/title").GetComponent<Text>();
		// Both texts are still empty here, so the expected strings below can only come from the
		// localising scripts once their windows are shown.
		Assert.Equal("", help.text);
		Assert.Equal("", title.text);
		g.Run(Cam + "SroolHelpNext");
		Assert.Equal(help.GetComponent<help_localise>().txt_en, help.text);
		g.Run(Cam + "OpemMenu", "wait 0.2", Cam + "CloseMenu");
		Assert.Equal("Menu", title.text);
		// getmytext reads the language again each time it is enabled
		localise local = Object.FindObjectOfType<localise>();
		// Swaps the whole table; already-shown texts keep the old language until they are enabled
		// again.
		local.language = local.Russian;
		g.Run(Cam + "OpemMenu", "wait 0.2");
		Assert.Equal("Меню", title.text);
		// Fails the test if any printed output so far contains "Exception" or "Error:".
		g.Clean();
	}

	[Fact]
	public void Destroy_takes_effect_at_the_frame_end()
	{
		using var g = Building("d");
		// Three plain blocks on joints 0, 1 and 2, all direct children of root.
		for (int k = 0; k < 3; k++) Add(g, 0, Joint(g, k));
		Transform root = g.At("root").transform;
		Transform[] blocks = Blocks(g);
		Assert.Equal(3, blocks.Length);
		g.Run(Cam + "destr", Cam + "DestroyAllQ");
		// DestroyAll walks root's children by index while it destroys them
		g.Cons.DestroyAll();
		// Still 6 joints + 3 blocks = 9 children right after the call, because Object.Destroy is
		// deferred.
		Assert.Equal(9, root.childCount);
		// Unity's bool conversion still sees the block as alive within the same frame.
		Assert.True(blocks[0]);
		g.Run("wait 0.02");
		// One frame end later: 9 - 3 = 6, leaving only the joints.
		Assert.Equal(6, root.childCount);
		Assert.All(root.Cast<Transform>(), t => Assert.Equal("joint", t.name));
		// The C# references remain, but Unity's overloaded == and bool report destroyed objects as
		// null.
		Assert.All(blocks, b => { Assert.True(b == null); Assert.False(b); });
		g.Clean();
	}

	[Fact]
	public void A_part_whose_moving_piece_is_gone_goes_too()
	{
		using var g = Building("h");
		Add(g, Index(g, "hinge"), Joint(g, 2));
		g.Run(Cam + "PlayButton false", "wait 1");
		conf_joint_rull part = Object.FindObjectOfType<conf_joint_rull>();
		// conf_joint_rull.Update: if (body == null) Destroy (gameObject)
		Object.Destroy(part.joint.gameObject);
		g.Run("wait 0.05");
		Assert.True(part == null);
		Assert.False(part.gameObject);
		g.Clean();
	}

	[Fact]
	public void Prefabs_stay_out_of_the_scene_and_copies_keep_their_references()
	{
		using var g = Building("p");
		// Both are prefab assets taken from the constructor's lists, not scene instances.
		GameObject body = g.Cons.objs[0], bullet = g.Cons.objs[Index(g, "machine_gun")].GetComponent<gun>().bullet;
		GameObject hen = Object.FindObjectOfType<chiken_controller>().chiken;
		Assert.Equal("enemy", hen.tag);
		// Scene searches by tag or by type skip prefab assets, even when a prefab carries a
		// matching tag or component.
		Assert.DoesNotContain(hen, GameObject.FindGameObjectsWithTag("enemy"));
		Assert.DoesNotContain(hen.GetComponent<chiken>(), Object.FindObjectsOfType<chiken>());
		// No preview exists yet, because no joint has been tapped.
		Assert.Empty(Object.FindObjectsOfType<creator_tester>());
		g.Run("wait 0.5");
		// the bullet's Update would fly it, its time_destrucor end it
		Assert.Equal(Vector3.zero, bullet.transform.position);
		Assert.True(bullet);
		Add(g, 0, Joint(g, 0));
		Transform block = Blocks(g).Single();
		Assert.NotSame(body, block.gameObject);
		// Instantiation keeps asset references such as preview images and dust prefabs shared with
		// the prefab.
		Assert.Same(body.GetComponent<menu_image>().obj_prewiev, block.GetComponent<menu_image>().obj_prewiev);
		Assert.Same(body.GetComponent<obj_tupe>().dust, block.GetComponent<obj_tupe>().dust);
		Assert.Equal(body.transform.childCount + 1, block.childCount);
		// No component is shared between the copy and the prefab, including the prefab's inactive
		// ones.
		Assert.Empty(block.GetComponentsInChildren<Component>().Intersect(body.GetComponentsInChildren<Component>(true)));
		Assert.All(block.GetComponentsInChildren<Component>(), c => Assert.Same(block.root, c.transform.root));
		// The prefab stays unparented, so placing a copy does not attach the prefab to the build.
		Assert.Null(body.transform.parent);
		g.Clean();
	}

	[Fact]
	public void Billing_outlives_the_scene_changes_and_hears_each_load()
	{
		using var g = Building("r");
		billing bill = Object.FindObjectOfType<billing>();
		Text cost = Gui("offer/cost").GetComponent<Text>();
		// The offer price text is already filled when the constructor opens.
		Assert.Equal("4.99$", cost.text);
		GameObject root = g.At("root");
		// Play, then ReloadLevel, with waits long enough for the scene to be rebuilt.
		g.Run(Cam + "PlayButton false", "wait 1", Cam + "ReloadLevel", "wait 1.5");
		// The same billing instance survives the reload, so no second copy is created.
		Assert.Same(bill, Object.FindObjectOfType<billing>());
		Assert.True(bill);
		// The old scene's root and cost text are destroyed by the reload.
		Assert.False(root);
		Assert.False(cost);
		// Exactly one constructor exists after the reload, so the reload does not duplicate it.
		Assert.Single(Object.FindObjectsOfType<constructor>());
		// The new scene's cost text is filled again, so billing must react to the new load.
		Assert.Equal("4.99$", Gui("offer/cost").GetComponent<Text>().text);
		g.Clean();
	}

	[Fact]
	public void Send_calls_only_a_public_method_and_refuses_a_bad_argument()
	{
		using var g = new Game();
		g.Run("wait 1.5");
		// Checking the money before and after proves that a refused send changed nothing.
		int bolts = PlayerPrefs.GetInt("money");
		// Run returns only the text printed by these command lines, so the refusal message is
		// looked for there.
		Assert.Contains("no public method TakeMoney at orbit_cam/camera", g.Run(Cam + "TakeMoney 5000"));
		Assert.Equal(bolts, PlayerPrefs.GetInt("money"));
		Assert.Contains("\"yes\" is no Boolean for PlayButton", g.Run(Cam + "PlayButton yes", "wait 0.1"));
		Assert.Equal(bolts, PlayerPrefs.GetInt("money"));
	}

	[Fact]
	public void Coroutines_wait_game_time_and_stop_with_their_object()
	{
		using var g = Building("c");
		Add(g, 0, Joint(g, 1));
		// text_effect.Effect dims then restores the text: its window closing stops it dimmed
		Text help = Gui("helps/scrool_help/text").GetComponent<Text>();
		// Starts the Effect coroutine through SendMessage and advances one frame.
		g.Message("GUI/helps/scrool_help/text", "Effect");
		g.Run("wait 0.1", Cam + "SroolHelpNext", "wait 1");
		// A blue component below 0.9 means the text stayed dimmed after its window closed.
		Assert.True(help.color.b < 0.9f);
		// at half speed the dust of a hit (2 s of game time) lasts 4 s
		g.Run(Cam + "PlayButton false", "wait 1");
		// Sets the speed slider to half speed.
		g.Run("set GUI/controls/time 0.5");
		g.Run("send root/body Damage 1", "wait 3");
		GameObject dust = g.At("dust(Clone)");
		// Still present 3 s after the hit, under the 2 s / 0.5 = 4 s lifetime.
		Assert.NotNull(dust);
		g.Run("wait 1.5");
		// Gone at 4.5 s, so the coroutine's wait counted game time, not real time.
		Assert.False(dust);
		g.Clean();
	}

	[Fact]
	public void Rotation_turns_the_preview_about_its_hole_and_loading_puts_the_tree_back()
	{
		using var g = Building("t");
		Add(g, 0, Joint(g, 0));
		Add(g, 0, Joint(g, 1));
		// Taps the top joint of the first block to place a new preview there; SetHoleState then
		// switches to choosing which hole of the preview meets it.
		g.Run(Cam + "Changeobj 0", Tap(Face(Blocks(g)[0], Vector3.up)), "wait 0.3", Cam + "SetHoleState");
		Transform prev = Preview();
		// The preview's joint nearest the camera, since the screen z is the depth along the view.
		Transform hole = prev.GetComponentsInChildren<Transform>().Where(t => t.name == "joint").OrderBy(t => Camera.main.WorldToScreenPoint(t.position).z).First();
		g.Run(Tap(hole));
		Vector3 h = hole.position, p = prev.position, axis = hole.forward;
		// The preview's centre must be more than 0.5 away from the hole, so a turn about the hole
		// visibly moves it.
		Assert.True((p - h).magnitude > 0.5f);
		// rotate and rotate_ten together turn the preview by 100° about hole.forward, as the next
		// assertion expects.
		g.Run(Cam + "rotate", Cam + "rotate_ten");
		Near(h, hole.position);
		Near(h + Quaternion.AngleAxis(100f, axis) * (p - h), prev.position);
		g.Run("wait 0.3", Cam + "Create");
		Transform root = g.At("root").transform;
		// GetComponentsInChildren includes root itself and walks the whole subtree, so blocks
		// fixed to other blocks are counted too.
		Transform[] before = root.GetComponentsInChildren<Transform>().Where(t => t.name != "joint").ToArray();
		Assert.Equal(7, before.Length);
		string[] shape = Shape(before);
		Vector3[] at = before.Select(t => t.position).ToArray();
		Quaternion[] turn = before.Select(t => t.rotation).ToArray();
		g.Run(Cam + "OpemMenu", Cam + "Save false", "wait 0.3");
		object m;
		using (FileStream f = File.OpenRead(Path.Combine(g.data, "saves1", "t.gn"))) m = new BinaryFormatter().Deserialize(f);
		foreach (string a in new[] { "obj_rot_x", "obj_rot_y", "obj_rot_z" })
			Assert.All(F<float[]>(m, a), v => Assert.InRange(v, 0f, 359.999f));
		g.Run(Cam + "OpemMenu", Cam + "SaveCanges", Cam + "SaveChangesYes", "wait 0.5");
		// Loads the build from the first slot button on the main menu.
		g.Run("send GUI/main_menu/back/load_scroll/buttons/load(Clone) SendLoad", "wait 1");
		Transform[] after = root.GetComponentsInChildren<Transform>().Where(t => t.name != "joint").ToArray();
		// Same names in the same order, with the same parent index for each, so the loaded tree
		// has the same shape.
		Assert.Equal(shape, Shape(after));
		for (int i = 0; i < after.Length; i++)
		{
			Near(at[i], after[i].position);
			Assert.True(Angle(turn[i], after[i].rotation) < 0.1f);
		}
		g.Clean();
	}

	[Fact]
	public void Device_id_materials_and_sound_length_as_the_game_uses_them()
	{
		using var g = Building("m");
		Add(g, 0, Joint(g, 0));
		Add(g, 0, Joint(g, 1));
		Transform[] b = Blocks(g);
		Color start = b[1].GetComponent<Renderer>().material.color;
		// In destroy mode, tapping a block marks it red.
		g.Run(Cam + "destr", Tap(b[0]));
		Assert.Equal(Color.red, b[0].GetComponent<Renderer>().material.color);
		// Renderer.material gives each block its own instance, so marking one block leaves the
		// others' colour alone.
		Assert.Equal(start, b[1].GetComponent<Renderer>().material.color);
		// The prefab's shared material stays unchanged.
		Assert.NotEqual(Color.red, g.Cons.objs[0].GetComponent<Renderer>().sharedMaterial.color);
		// Leaving destroy mode restores the marked block's colour.
		g.Run(Cam + "destr");
		Assert.Equal(start, b[0].GetComponent<Renderer>().material.color);
		// the start sound (1.5 s) plays from 0.3 s after Play
		AudioSource aud = g.Get<AudioSource>("orbit_cam/camera");
		g.Run(Cam + "PlayButton false", "wait 0.6");
		// At 0.6 s the sound is playing, since it starts at 0.3 s.
		Assert.True(aud.isPlaying);
		g.Run("wait 1.4");
		// At 2.0 s it has stopped, since it ended at 0.3 + 1.5 = 1.8 s.
		Assert.False(aud.isPlaying);
		string id = g.Cons.device_id;
		g.Clean();
		// Restart reuses the same data folder, so the device id and saves written by the first run
		// must be read back.
		using (var again = g.Restart())
		{
			again.Run("wait 1.5");
			Assert.Equal(id, again.Cons.device_id);
			object m;
			// The build was written to m.gn when Play was pressed.
			using (FileStream f = File.OpenRead(Path.Combine(g.data, "saves1", "m.gn"))) m = new BinaryFormatter().Deserialize(f);
			string[] types = F<string[]>(m, "object_tupe"), ids = F<string[]>(m, "block_id");
			// Four body or bolt entries are expected in the save, and each must carry the device
			// id.
			Assert.Equal(4, types.Count(t => t == "body" || t == "bolt"));
			for (int i = 0; i < types.Length; i++) if (types[i] == "body" || types[i] == "bolt") Assert.Equal(id, ids[i]);
			again.Clean();
		}
		// A new Game gets a new data folder and must produce a different id.
		using var other = new Game();
		other.Run("wait 1.5");
		Assert.NotEqual(id, other.Cons.device_id);
	}

	// ---- physics ----

	[Fact]
	public void A_tap_on_a_joint_puts_the_preview_on_it()
	{
		using var g = Building("j");
		Transform root = g.At("root").transform;
		for (int k = 0; k < 3; k++)
		{
			Transform j = root.GetChild(k);
			// The first tap uses the tapon command on the joint's path and the others use screen
			// taps; both should place the preview the same way.
			g.Run(k == 0 ? "tapon root/joint" : Tap(j), "wait 0.2");
			Transform p = Preview();
			// The outward direction runs from root's centre through the joint.
			Vector3 n = (j.position - root.position).normalized;
			// The preview must sit 0.1 beyond the joint along that direction.
			Near(j.position + n * 0.1f, p.position);
			// The preview must face outward, with the joint's up as its up.
			Assert.True(Angle(Quaternion.LookRotation(n, j.up), p.rotation) < 0.1f);
		}
		// Three taps leave one preview, so each tap replaces the previous one.
		Assert.Single(Object.FindObjectsOfType<creator_tester>());
		g.Clean();
	}

	[Fact]
	public void A_preview_inside_another_block_turns_red_and_is_not_built()
	{
		using var g = Building("o");
		g.Run("tapon root/joint", "wait 0.3");
		Renderer r = Preview().GetComponent<Renderer>();
		Color own = r.material.color;
		Assert.NotEqual(Color.red, own);
		// can_create is the constructor's private flag that allows Create.
		Assert.True(F<bool>(g.Cons, "can_create"));
		// half a unit down into the root, then back
		g.Run(Cam + "OpenAccurateEditing", Cam + "acc_y_minus true", "wait 0.1");
		// still moving inside it: free only on a frame with no physics step since the last (one in six)
		int free = 0;
		for (int k = 0; k < 9; k++) { g.Run("wait 0.01"); if (F<bool>(g.Cons, "can_create")) free++; }
		// At most 2 of the 9 short frames may allow building.
		Assert.True(free <= 2, free + " of 9 frames free");
		g.Run(Cam + "acc_y_minus false", Cam + "CloseAccurateEditing", "wait 0.3");
		// Once settled inside the root, the preview is red and building is refused.
		Assert.Equal(Color.red, r.material.color);
		Assert.False(F<bool>(g.Cons, "can_create"));
		g.Run(Cam + "Create");
		// Create was refused, so no block was added.
		Assert.Empty(Blocks(g));
		// Nudges the preview up for 0.25 s, out of the overlap.
		g.Run(Cam + "OpenAccurateEditing", Cam + "acc_y_pluse true", "wait 0.25", Cam + "acc_y_pluse false", Cam + "CloseAccurateEditing", "wait 0.3");
		Assert.Equal(own, r.material.color);
		Assert.True(F<bool>(g.Cons, "can_create"));
		g.Run(Cam + "Create");
		Assert.Single(Blocks(g));
		g.Clean();
	}

	[Fact]
	public void The_build_and_a_block_knocked_off_it_come_to_rest_on_the_ground()
	{
		// a block on the root's top, another on that one's front: it hangs over the ground
		using var g = Building("f");
		Add(g, 0, Joint(g, 0));
		// The only block directly under root is the one placed on the top joint.
		Transform top = Blocks(g)[0];
		Add(g, 0, Face(top, Vector3.forward));
		// The second block is a child of the top block, not of root.
		Transform hung = top.Cast<Transform>().Single(t => t.name == "body");
		g.Run(Cam + "PlayButton false", "wait 1.5");
		Rigidbody root = g.Get<Rigidbody>("root");
		// The root's collider bottom rests at ground height, to two decimals, after 1.5 s.
		Assert.Equal(0f, root.GetComponent<Collider>().bounds.min.y, 2);
		Assert.True(root.velocity.magnitude < 0.05f);
		float y = hung.GetComponent<Collider>().bounds.min.y;
		// The overhanging block starts more than one unit above the ground.
		Assert.True(y > 1f);
		// obj_tupe.Damage starts CheckDamage, whose YouOldParent coroutine gives the block its own body
		g.Run("send root/body Damage 3");
		Rigidbody own = hung.GetComponent<Rigidbody>();
		// Straight after the hit, the block's new body is kinematic and its collider a trigger, so
		// it doesn't yet fall or collide.
		Assert.True(own.isKinematic && hung.GetComponent<Collider>().isTrigger);
		Assert.Null(hung.parent);
		g.Run("wait 1.5");
		// The top block is destroyed by then.
		Assert.False(top);
		Assert.False(own.isKinematic);
		// The freed block has fallen to the ground and stopped.
		Assert.Equal(0f, hung.GetComponent<Collider>().bounds.min.y, 2);
		Assert.True(own.velocity.magnitude < 0.05f);
		g.Clean();
	}
}
