// The player's part: the blocks of the menu and the world of scene 1 (targets, enemies, effects, sounds, and the
// camera's and GUI's other parts), put together from the game's own classes as Unity's editor held them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Builds the menu's blocks and the world of scene 1 in code. Blocks() must run first (or Build
/// runs Effects itself), because the parts and enemies take the effect prefabs from the static
/// fields Effects() fills.
/// </summary>
public static class World
{
	public static GameObject bolt;

	// block names by menu_image.my_id (= the block's index in Blocks())
	public static string[] names_en = {
		"Body", "Big wheel", "Motor wheel", "Wheel", "Axis", "Rudder", "Spring", "Piston", "Motor", "Water motor", "Wing",
		"Float", "Magnet", "Machine gun", "Rocket", "Flamethrower", "Electro", "Knife", "Soft body", "Ballast", "Silver body",
		"Hinge", "Bolt" };
	/// <summary>
	/// Same order as names_en, with one entry for each of the 23 blocks Blocks() makes. A block
	/// added or moved there needs its name at the same index in both arrays.
	/// </summary>
	public static string[] names_ru = {
		"Корпус", "Большое колесо", "Мотор-колесо", "Колесо", "Ось", "Руль", "Пружина", "Поршень", "Мотор", "Водяной мотор",
		"Крыло", "Поплавок", "Магнит", "Пулемёт", "Ракета", "Огнемёт", "Электро", "Нож", "Мягкий корпус", "Балласт",
		"Серебряный корпус", "Шарнир", "Болт" };

	// the effects and shots the parts and the world instantiate
	static GameObject dust, explosion, splash, blood, muzzle, bomb_sound, bullet, ball, bomb, arrow, money_bolt;

	/// <summary>
	/// A block's pivot is on its back face, so a unit block spans z 0 to 1 and its centre C sits
	/// half a unit forward.
	/// </summary>
	static readonly Vector3 C = new Vector3(0f, 0f, 0.5f), One = Vector3.one;
	/// <summary>
	/// Joint faces: five has every face but the back, where the block is attached. sides leaves out
	/// the front as well. none is for parts whose joints sit on their moving piece.
	/// </summary>
	static readonly Vector3[] five = { Vector3.forward, Vector3.up, Vector3.down, Vector3.left, Vector3.right };
	static readonly Vector3[] sides = { Vector3.up, Vector3.down, Vector3.left, Vector3.right };
	static readonly Vector3[] none = { };

	// every block for constructor.objs, in order: the body first, the bolt last
	public static List<GameObject> Blocks()
	{
		// Must come before the first Part: Part reads dust, and the guns and rocket read bullet
		// and explosion.
		Effects();
		var list = new List<GameObject>();

		// my_id is list.Count at each Part call, so the order of these calls is the block's index
		// in the menu and in the name arrays.
		GameObject g = Part(list, "body", 0, 0, el_tupe.body, C, One, five);
		g.AddComponent<joint_combine>();

		// solid is false, so the part has no collider or mesh of its own. Its shape is its base
		// cube and wheel.
		g = Part(list, "wheel_big", 1, 20, el_tupe.wheel, C, One, none, false);
		Cube(g, 0.25f);
		// The wheel box is centred at z 0.75 with depth 0.5, so it spans z 0.5 to 1.0 and its
		// front joint lands at 1.0, like a unit block's front face. The base spans 0 to 0.25.
		Wheel(g, 0.75f, 1.2f);
		conf_joint_rull cj = g.AddComponent<conf_joint_rull>();
		cj.is_wheel = true;
		cj.axies = Vector3.forward;

		g = Part(list, "motor_wheel", 1, 0, el_tupe.wheel, C, One, none, false);
		Cube(g, 0.25f);
		Wheel(g, 0.75f, 1f);
		rull r = g.AddComponent<rull>();
		r.is_wheel = true;
		r.axies = Vector3.forward;

		g = Part(list, "wheel", 1, 30, el_tupe.wheel, C, One, none, false);
		// Centred at 0.5, so it spans z 0.25 to 0.75 and its joint sits at 0.75.
		Wheel(g, 0.5f, 1f);
		wheel w = g.AddComponent<wheel>();
		w.tupe = el_tupe.wheel;
		w.speed = 200f;

		g = Part(list, "axis", 2, 0, el_tupe.MOVER, C, One, none, false);
		Cube(g, 0.2f);
		// fx_body spans z 0.4 to 0.7 and fy_body spans 0.7 to 1.0, so fy's front joint sits at z
		// 1.0.
		B.Box("fx_body", g.transform, new Vector3(0f, 0f, 0.55f), new Vector3(0.6f, 0.6f, 0.3f));
		GameObject fy = B.Box("fy_body", g.transform, new Vector3(0f, 0f, 0.85f), new Vector3(0.8f, 0.8f, 0.3f));
		Joints(fy.transform, Vector3.zero, new Vector3(0.8f, 0.8f, 0.3f), new[] { Vector3.forward });
		for_axis fa = g.AddComponent<for_axis>();
		fa.fx_body_axies = Vector3.right;
		fa.fy_body_axies = Vector3.up;

		g = Part(list, "rudder", 2, 40, el_tupe.MOVER, C, One, none, false);
		Cube(g, 0.25f);
		Wheel(g, 0.75f, 1f);
		rul_vis rv = g.AddComponent<rul_vis>();
		rv.axies = Vector3.up;

		g = Part(list, "spring", 2, 0, el_tupe.MOVER, C, One, none, false);
		GameObject spr = B.Obj("spr", g.transform);
		spr.AddComponent<MeshFilter>();
		spr.AddComponent<MeshRenderer>().material = Mat();
		GameObject plate = B.Box("owheel", g.transform, new Vector3(0f, 0f, 0.9f), new Vector3(1f, 1f, 0.2f));
		plate.tag = "wheel";
		Joints(plate.transform, Vector3.zero, new Vector3(1f, 1f, 0.2f), new[] { Vector3.forward });
		g.AddComponent<spring>();

		// The body is half a block deep (z 0 to 0.5). The rod fills 0.5 to 1.0, so its front joint
		// is still at z 1.0.
		g = Part(list, "piston", 2, 0, el_tupe.MOVER, new Vector3(0f, 0f, 0.25f), new Vector3(1f, 1f, 0.5f), none);
		GameObject rod = B.Box("owheel", g.transform, new Vector3(0f, 0f, 0.75f), new Vector3(0.6f, 0.6f, 0.5f));
		rod.tag = "wheel";
		Joints(rod.transform, Vector3.zero, new Vector3(0.6f, 0.6f, 0.5f), new[] { Vector3.forward });
		g.AddComponent<Animation>();
		moution_controller mc = g.AddComponent<moution_controller>();
		mc.m_type = moution_type.line;
		mc.m_dir = moution_dir.X;
		mc.m_value = 0.5f;

		g = Part(list, "motor", 4, 0, el_tupe.MOVER, C, One, sides);
		Turbina(g, Quaternion.Euler(0f, 180f, 0f), new Vector3(0.8f, 0.8f, 0.1f));
		g.AddComponent<force>();

		g = Part(list, "underwater_motor", 3, 50, el_tupe.MOVER, C, One, sides);
		Turbina(g, Quaternion.Euler(0f, -90f, 0f), new Vector3(0.1f, 0.8f, 0.8f));
		g.AddComponent<force>().water_motor = true;

		g = Part(list, "wing", 4, 0, el_tupe.body, C, new Vector3(1f, 0.2f, 1f), new[] { Vector3.forward, Vector3.left, Vector3.right });
		g.GetComponent<MeshFilter>().mesh = Box(C, new Vector3(1f, 0.2f, 1f));
		B.Box("zak", g.transform, new Vector3(0f, 0f, 1.05f), new Vector3(1f, 0.1f, 0.1f)).GetComponent<BoxCollider>().enabled = false;
		g.AddComponent<fly_force>().rul_value = 2f;

		g = Part(list, "float", 3, 0, el_tupe.body, C, One, five);
		g.AddComponent<water_object>().objs_num = 1;

		g = Part(list, "magnet", 2, 0, el_tupe.body, C, One, sides);
		SphereCollider field = g.AddComponent<SphereCollider>();
		field.center = new Vector3(0f, 0f, 1.6f);
		field.radius = 0.8f;
		field.isTrigger = true;
		g.AddComponent<magnet>();

		// the weapons' muzzles sit just inside their front face: the front joint caps them while the machine is built
		g = Part(list, "machine_gun", 6, 0, el_tupe.SHOOTER, C, One, five);
		g.tag = "fire_weapon";
		B.Obj("gun", g.transform).transform.localPosition = new Vector3(0f, 0f, 0.9f);
		GameObject fire = B.Obj("fire", g.transform);
		fire.transform.localPosition = new Vector3(0f, 0f, 0.95f);
		fire.AddComponent<ParticleEmitter>().emit = false;
		Aud(g, null);
		gun gn = g.AddComponent<gun>();
		gn.bullet = bullet;
		gn.shot_sound = B.Clip("shot", 0.3f);
		gn.need_fire = true;
		gn.range = 0.5f;

		g = Part(list, "rocket_launcher", 6, 0, el_tupe.SHOOTER, C, One, five);
		g.tag = "fire_weapon";
		B.Obj("gun", g.transform).transform.localPosition = new Vector3(0f, 0f, 0.9f);
		Rocket(g.transform);
		Aud(g, null);
		gn = g.AddComponent<gun>();
		gn.shot_sound = B.Clip("launch", 0.5f);
		gn.onse_shoot = true;

		g = Part(list, "flamethrower", 6, 0, el_tupe.SHOOTER, C, One, five);
		g.tag = "fire_weapon";
		GameObject nozzle = B.Obj("gun", g.transform);
		nozzle.transform.localPosition = new Vector3(0f, 0f, 0.95f);
		Aud(nozzle, null);
		nozzle.AddComponent<ParticleEmitter>().emit = false;
		flamethrower ft = g.AddComponent<flamethrower>();
		ft.mess = "Flame";
		ft.timer = 0.5f;
		ft.sounds = new[] { B.Clip("flame_start", 0.3f), B.Clip("flame_loop", 0.5f), B.Clip("flame_end", 0.3f) };

		g = Part(list, "electro", 6, 0, el_tupe.SHOOTER, C, One, sides);
		g.tag = "fire_weapon";
		GameObject coil = B.Obj("gun", g.transform);
		coil.transform.localPosition = new Vector3(0f, 0f, 0.95f);
		Aud(coil, B.Clip("zap", 0.4f));
		coil.AddComponent<LineRenderer>().positionCount = 2;
		g.AddComponent<electro>();

		g = Part(list, "knife", 5, 0, el_tupe.medweapon, C, new Vector3(0.1f, 1f, 1f), none);
		g.AddComponent<knife>();

		g = Part(list, "soft_body", 0, 0, el_tupe.body, C, One, five);
		g.GetComponent<MeshFilter>().mesh = Box(C, One);
		my_deform md = g.AddComponent<my_deform>();
		md.need_coll_enter = true;

		g = Part(list, "ballast", 0, 0, el_tupe.body, C, One, five);
		g.AddComponent<mass_center_corrector>();

		g = Part(list, "silver_body", 0, 100, el_tupe.body, C, One, five);
		g.GetComponent<menu_image>().silver = true;

		g = Part(list, "hinge", 2, 0, el_tupe.MOVER, C, One, none, false);
		Cube(g, 0.25f);
		Wheel(g, 0.75f, 1f);
		g.AddComponent<conf_joint_rull>().axies = Vector3.right;

		bolt = B.Obj("bolt");
		bolt.AddComponent<MeshFilter>();
		bolt.AddComponent<MeshRenderer>().material = Mat();
		menu_image bm = bolt.AddComponent<menu_image>();
		bm.bayed = true;
		bm.need_bolt = false;
		bm.img = B.Blank();
		// The bolt is made after the loop of Part calls, so its id is 22, the last index.
		bm.my_id = list.Count;
		list.Add(bolt);
		// Previews and effect prefabs were already made prefabs inside their own makers. This
		// makes the blocks themselves prefabs.
		foreach (GameObject b in list) B.Prefab(b);
		return list;
	}

	// a block: its pivot on its back face, obj_tupe and menu_image, its preview, and joints on the faces given (each with
	// its +z into the block, as the block's own pivot: the hole change puts the picked joint where the pivot was)
	static GameObject Part(List<GameObject> list, string name, int category, int cost, el_tupe tupe, Vector3 c, Vector3 size, Vector3[] faces, bool solid = true)
	{
		GameObject g = B.Obj(name);
		if (solid)
		{
			BoxCollider b = g.AddComponent<BoxCollider>();
			b.center = c;
			b.size = size;
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>().material = Mat();
		}
		Joints(g.transform, c, size, faces);
		obj_tupe o = g.AddComponent<obj_tupe>();
		o.tupe = tupe;
		o.energy = 3;
		o.dust = dust;
		menu_image m = g.AddComponent<menu_image>();
		m.category_index = category;
		m.cost = cost;
		// Free blocks start owned. Any block with a cost must be bought.
		m.bayed = cost == 0;
		m.img = B.Blank();
		m.my_id = list.Count;
		// The preview is always one unit deep whatever the block's depth: the piston's (1, 1, 0.5)
		// gives (1, 1, 1) and the wing keeps (1, 0.2, 1).
		m.obj_prewiev = Preview(name, new Vector3(size.x, size.y, One.z), faces);
		list.Add(g);
		return g;
	}

	// the preview: the block's shape as a trigger that creator_tester watches (its cross-section, a unit out from its hole as
	// every block reaches with its moving piece), with its joints for the hole change
	static GameObject Preview(string name, Vector3 size, Vector3[] faces)
	{
		GameObject p = B.Obj(name + "_prewiev");
		BoxCollider b = p.AddComponent<BoxCollider>();
		b.center = C;
		b.size = size;
		b.isTrigger = true;
		p.AddComponent<MeshFilter>();
		p.AddComponent<MeshRenderer>().material = Mat();
		p.AddComponent<creator_tester>();
		Joints(p.transform, C, One, faces);
		// At this point the preview's only children are the joints made just above, so this
		// switches off exactly those.
		foreach (Transform j in p.transform) j.gameObject.SetActive(false);
		return B.Prefab(p);
	}

	static void Joints(Transform t, Vector3 c, Vector3 size, Vector3[] faces)
	{
		foreach (Vector3 f in faces)
		{
			GameObject j = B.Obj("joint", t);
			// The joint sits at the centre of the face. With C and One, forward gives (0, 0, 1)
			// and left gives (-0.5, 0, 0.5).
			j.transform.localPosition = c + Vector3.Scale(f, size * 0.5f);
			// For the up and down faces, the look direction is parallel to Vector3.up, which would
			// leave the roll undefined. So forward is used as their up hint.
			j.transform.localRotation = Quaternion.LookRotation(-f, f.y != 0f ? Vector3.forward : Vector3.up);
			j.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.02f);
		}
	}

	// a part's fixed base
	static void Cube(GameObject g, float depth)
	{
		B.Box("Cube", g.transform, new Vector3(0f, 0f, depth / 2f), new Vector3(1f, 1f, depth));
	}

	// a part's moving piece, tagged wheel as custom buttons find it, with a joint on its front
	static void Wheel(GameObject g, float z, float size)
	{
		GameObject o = B.Box("owheel", g.transform, new Vector3(0f, 0f, z), new Vector3(size, size, 0.5f));
		o.tag = "wheel";
		Joints(o.transform, Vector3.zero, new Vector3(size, size, 0.5f), new[] { Vector3.forward });
	}

	// a motor's propeller in front of it, with its particles at its centre: the air motor pushes along the propeller's
	// back, the water motor along its right, both the block's forward
	static void Turbina(GameObject g, Quaternion rotation, Vector3 size)
	{
		GameObject t = B.Box("turbina", g.transform, new Vector3(0f, 0f, 1.05f), size);
		t.transform.localRotation = rotation;
		t.tag = "wheel";
		B.Obj("part", t.transform).AddComponent<ParticleEmitter>().emit = false;
	}

	static AudioSource Aud(GameObject g, AudioClip clip)
	{
		AudioSource a = g.AddComponent<AudioSource>();
		a.clip = clip;
		a.playOnAwake = false;
		return a;
	}

	static Material Mat() { return new Material(Shader.Find("Standard")); }

	// a box mesh (its eight corners) for the parts that read their mesh
	static Mesh Box(Vector3 c, Vector3 size)
	{
		var m = new Mesh();
		var v = new Vector3[8];
		for (int i = 0; i < 8; i++)
			v[i] = c + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
		m.vertices = v;
		// Two triangles for each of the six faces. The eight corners are shared, so
		// RecalculateNormals averages each corner's normal over its three faces.
		m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		m.RecalculateBounds();
		m.RecalculateNormals();
		return m;
	}

	// ---- effects and shots ----
	static GameObject Fx(string name, float life)
	{
		GameObject g = B.Obj(name);
		g.AddComponent<ParticleSystem>().Play();
		g.AddComponent<time_destrucor>().timer = life;
		return g;
	}

	static GameObject Shot(string name, float radius, float life)
	{
		GameObject g = B.Obj(name);
		SphereCollider s = g.AddComponent<SphereCollider>();
		s.radius = radius;
		s.isTrigger = true;
		// A kinematic Rigidbody lets the trigger report contacts while scripts move it. The bomb
		// turns kinematic off so physics moves it instead.
		g.AddComponent<Rigidbody>().isKinematic = true;
		g.AddComponent<MeshFilter>();
		g.AddComponent<MeshRenderer>().material = Mat();
		// A life of 0 adds no timer: the rocket waits in its launcher until fired.
		if (life > 0f) g.AddComponent<time_destrucor>().timer = life;
		return g;
	}

	static void Effects()
	{
		dust = B.Prefab(Fx("dust", 1f));
		splash = B.Prefab(Fx("splash", 1.5f));
		blood = B.Prefab(Fx("blood_fontain", 2f));
		muzzle = B.Prefab(Fx("shot_fire", 0.3f));

		bomb_sound = B.Obj("bomb_sound");
		Aud(bomb_sound, B.Clip("underwater_boom", 1.2f));
		bomb_sound.AddComponent<sound_destroyer>();
		B.Prefab(bomb_sound);

		// the explosion: its parts go their own ways (fire, sounds, a flash that leaves dust, a flying piece)
		explosion = B.Obj("explosion");
		explosion.AddComponent<unparenter>();
		B.Obj("fire", explosion.transform).AddComponent<ParticleSystem>().Play();
		// Finds the "fire" child made on the line above.
		explosion.transform.Find("fire").gameObject.AddComponent<time_destrucor>().timer = 1f;
		GameObject boom = B.Obj("boom", explosion.transform);
		Aud(boom, B.Clip("boom", 1f));
		boom.AddComponent<sounds>().clips = new[] { B.Clip("debris_1", 0.5f), B.Clip("debris_2", 0.7f) };
		boom.AddComponent<sound_destroyer>();
		time_destrucor flash = B.Obj("flash", explosion.transform).AddComponent<time_destrucor>();
		flash.molnia = true;
		flash.timer = 0.2f;
		flash.dust = dust;
		GameObject piece = B.Box("piece", explosion.transform, new Vector3(0f, 0.3f, 0f), new Vector3(0.2f, 0.2f, 0.2f));
		piece.AddComponent<Rigidbody>();
		piece.AddComponent<coll_destroy>();
		piece.AddComponent<coll_test>();
		piece.AddComponent<time_destrucor>().timer = 1.5f;
		B.Prefab(explosion);

		// the player's bullet, the rocket, the enemies' ball, bomb and arrow
		bullet = Shot("bullet", 0.1f, 3f);
		ice_bullet ib = bullet.AddComponent<ice_bullet>();
		ib.speed = 20f;
		ib.need_exp = true;
		ib.explode = explosion;
		B.Prefab(bullet);

		ball = Shot("ball", 0.15f, 4f);
		ib = ball.AddComponent<ice_bullet>();
		ib.enemy = true;
		ib.speed = 15f;
		ib.explode = explosion;
		B.Prefab(ball);

		bomb = Shot("bomb", 0.25f, 6f);
		Rigidbody br = bomb.GetComponent<Rigidbody>();
		// The bomb falls under gravity with mass 2 (ib.physics), unlike the other shots.
		br.isKinematic = false;
		br.mass = 2f;
		ib = bomb.AddComponent<ice_bullet>();
		ib.physics = true;
		ib.damage = 2;
		ib.explode = explosion;
		B.Prefab(bomb);

		arrow = B.Obj("strela");
		BoxCollider ac = arrow.AddComponent<BoxCollider>();
		ac.size = new Vector3(0.1f, 0.1f, 0.8f);
		ac.isTrigger = true;
		arrow.AddComponent<Rigidbody>().isKinematic = true;
		Aud(arrow, B.Clip("arrow_hit", 0.4f));
		arrow.AddComponent<strela>();
		arrow.AddComponent<time_destrucor>().timer = 5f;
		B.Prefab(arrow);

		// a bolt lying in the world: picked up by what touches it, turning
		money_bolt = Coin("money_bolt");
		B.Prefab(money_bolt);
	}

	// the launcher's one rocket, waiting in it with its collider off until Lunch
	static void Rocket(Transform launcher)
	{
		GameObject r = Shot("rocket", 0.15f, 0f);
		// Parented without keeping world position, so the local position below is relative to the
		// launcher.
		r.transform.SetParent(launcher, false);
		r.transform.localPosition = new Vector3(0f, 0f, 0.6f);
		r.GetComponent<Collider>().enabled = false;
		B.Obj("part", r.transform).AddComponent<ParticleSystem>();
		ice_bullet ib = r.AddComponent<ice_bullet>();
		ib.wait_cunch = true;
		ib.speed = 15f;
		ib.damage = 10;
		ib.need_exp = true;
		ib.explode = explosion;
	}

	static GameObject Coin(string name)
	{
		GameObject g = B.Obj(name);
		SphereCollider s = g.AddComponent<SphereCollider>();
		s.radius = 0.4f;
		s.isTrigger = true;
		g.AddComponent<MeshFilter>();
		g.AddComponent<MeshRenderer>().material = Mat();
		g.AddComponent<moneta>();
		g.AddComponent<rotator>().speed = new Vector3(0f, 90f, 0f);
		return g;
	}

	// ---- the world of scene 1 ----
	// The camera shows the root's top, front (+z) and left (-x) faces, so builds grow toward +z, -x and up: the targets
	// stand in lanes along -x, the chickens' yard, the coins and the metal crate are in front.
	public static void Build(Transform gui, GameObject camera)
	{
		// Blocks() may already have filled the effects. This keeps them from being made twice.
		if (dust == null) Effects();
		// Needs an object tagged Player. Farm also needs it to have a Collider.
		GameObject root = GameObject.FindGameObjectWithTag("Player");
		// Added only when missing, so the root never gets a second one.
		if (root.GetComponent<root_body_fly>() == null) root.AddComponent<root_body_fly>();

		GameObject sun = B.Obj("sun");
		sun.AddComponent<Light>();
		sun.AddComponent<clock_light>();

		House("wood_house", new Vector3(-8f, 0f, 0f), new Vector3(4f, 1.4f, 3f), 2, 10);
		House("shed", new Vector3(-1.1f, 0f, 3.3f), new Vector3(1f, 0.3f, 1f), 1, 3);
		Target();
		Castle();
		Farm(root);
		Things();
		Dev();
		Sound(camera);
		Gui(gui, camera);
	}

	static GameObject Enemy(string name, Transform parent, Vector3 position, Vector3 center, Vector3 size)
	{
		// Built at a world position and then parented with worldPositionStays, so every Enemy
		// position is in world space, not relative to its parent.
		GameObject g = B.Box(name, null, position, size);
		g.GetComponent<BoxCollider>().center = center;
		g.tag = "enemy";
		if (parent != null) g.transform.SetParent(parent, true);
		return g;
	}

	// des: the inactive pieces a target breaks into
	static GameObject Pieces(Transform parent, int count, Vector3 size)
	{
		GameObject des = B.Obj("des", parent, null, false);
		for (int i = 0; i < count; i++)
		{
			// Centres the row on the parent. A house 4 wide gets two pieces 2 wide at x -1 and +1,
			// covering it; the y offset puts their bottoms on the parent's origin.
			GameObject p = B.Box("piece", des.transform, new Vector3((i - (count - 1) / 2f) * size.x, size.y / 2f, 0f), size);
			p.AddComponent<Rigidbody>();
		}
		return des;
	}

	// a wooden house: it burns, or breaks; the house stands in the root's lane (z = 0), the shed low beside the third
	// block in front, where a build's part lands on it when play starts
	static void House(string name, Vector3 position, Vector3 size, int energy, int money)
	{
		GameObject h = Enemy(name, null, position, new Vector3(0f, size.y / 2f, 0f), size);
		Aud(h, B.Clip("burning", 2f)).loop = true;
		GameObject fire = B.Obj("fire", h.transform);
		fire.transform.localPosition = new Vector3(0f, size.y, 0f);
		fire.AddComponent<ParticleEmitter>().emit = false;
		Pieces(h.transform, 2, new Vector3(size.x / 2f, size.y, size.z));
		wood_house w = h.AddComponent<wood_house>();
		w.energy = energy;
		w.money = money;
	}

	// a shooting target behind the house, its middle plate in the lane of a gun on a block on top of the root (as it
	// stands in play)
	static void Target()
	{
		GameObject m = Enemy("target", null, new Vector3(-11f, 0f, 0f), new Vector3(0f, 1.5f, 0f), new Vector3(0.3f, 3f, 0.3f));
		for (int i = 0; i < 3; i++)
			Enemy("plate", m.transform, new Vector3(-10.7f, 1.6f + ((i + 1) % 2) * 0.5f, (i - 1) * 0.6f), Vector3.zero, new Vector3(0.2f, 0.5f, 0.5f))
				.AddComponent<Rigidbody>().isKinematic = true;
		// At this point the target's only children are its three plates.
		foreach (Transform p in m.transform) p.gameObject.AddComponent<mess_trans>();
		m.AddComponent<mishen>();
	}

	// a castle wall at -x across z 1.7 to 3.7 (the lane of the second block in front) with its towers (their hits go to
	// the wall); its ruins hold the fort's cannons, which wake when the wall falls
	static void Castle()
	{
		GameObject c = Enemy("castle", null, new Vector3(-12f, 0f, 2.7f), new Vector3(0f, 2f, 0f), new Vector3(1f, 4f, 2f));
		castle_destroyer cd = c.AddComponent<castle_destroyer>();
		cd.energy = 10;
		cd.money = 5;
		foreach (float z in new[] { 0.95f, 4.45f })
			Enemy("tower", c.transform, new Vector3(-12f, 0f, z), new Vector3(0f, 3f, 0f), new Vector3(1.5f, 6f, 1.5f)).AddComponent<mess_trans>();
		Transform des = Pieces(c.transform, 4, new Vector3(1f, 2f, 1f)).transform;
		// The point every cannon aims at.
		Vector3 build = new Vector3(0f, 0.5f, 0f);

		GameObject m = Cannon("cannon_medium", des, new Vector3(-15f, 0f, 6f));
		GameObject head = B.Box("head", m.transform, new Vector3(0f, 1.3f, 0f), new Vector3(1f, 0.6f, 1f));
		GameObject barrel = B.Obj("gun", head.transform);
		barrel.transform.localPosition = new Vector3(0f, 0.1f, 0f);
		B.Obj("point", barrel.transform).transform.localPosition = new Vector3(0f, 0f, 1.2f);
		Pieces(barrel.transform, 1, new Vector3(0.3f, 0.3f, 1f));
		Pieces(head.transform, 2, new Vector3(0.5f, 0.6f, 1f));
		m.GetComponent<cannon_enemy>().bullet = arrow;

		GameObject s = Cannon("cannon_small", des, new Vector3(-15f, 0f, 8f));
		GameObject point = B.Obj("point", s.transform);
		point.transform.position = s.transform.position + new Vector3(1f, 0.6f, -0.6f);
		point.transform.rotation = Quaternion.LookRotation(build - point.transform.position);
		cannon_enemy ce = s.GetComponent<cannon_enemy>();
		// Only cannon_medium keeps medium. Each other cannon clears it and sets its own size flag.
		ce.medium = false;
		ce.litle = true;
		ce.bullet = ball;

		GameObject b = Cannon("cannon_big", des, new Vector3(-16f, 0f, -4f));
		var guns = new List<Transform>();
		foreach (float side in new[] { -0.6f, 0.6f })
		{
			GameObject gp = B.Obj("gun", b.transform);
			gp.transform.position = b.transform.position + new Vector3(1.2f, 1.5f, side);
			Vector3 aim = build - gp.transform.position;
			// The aim is flattened and then pitched up 22 degrees (a negative x rotation raises
			// the forward), so both big barrels lob the physics bomb toward the build.
			aim.y = 0f;
			gp.transform.rotation = Quaternion.LookRotation(aim) * Quaternion.Euler(-22f, 0f, 0f);
			guns.Add(gp.transform);
		}
		ce = b.GetComponent<cannon_enemy>();
		ce.medium = false;
		ce.big = true;
		ce.guns = guns.ToArray();
		ce.bullet = bomb;
	}

	static GameObject Cannon(string name, Transform parent, Vector3 position)
	{
		GameObject g = Enemy(name, parent, position, new Vector3(0f, 0.5f, 0f), new Vector3(1.4f, 1f, 1.4f));
		Aud(g, null);
		Pieces(g.transform, 2, new Vector3(0.7f, 1f, 1.4f));
		cannon_enemy ce = g.AddComponent<cannon_enemy>();
		ce.fire = muzzle;
		ce.shoot_sound = B.Clip("cannon", 0.6f);
		ce.shot_time = 1.5f;
		castle_destroyer cd = g.AddComponent<castle_destroyer>();
		cd.energy = 5;
		cd.money = 10;
		return g;
	}

	// the chicken farm: its yard is in front of the root; its manager stands on the ground far ahead, just over 100 away
	// from the root lifted for building (so it fills the yard, kept hidden, while the build is away) and just under 100
	// once the root stands on the ground in play (so the yard shows, and its chickens walk about)
	static void Farm(GameObject root)
	{
		GameObject chikens = B.Obj("chikens");
		GameObject farm = B.Obj("farm");
		// lifted is the root's current height. stands is the height from its pivot to its
		// collider's bottom, which is the height it stands at on the ground.
		float lifted = root.transform.position.y, stands = lifted - root.GetComponent<Collider>().bounds.min.y;
		// The z offset d = sqrt(10000 - (lifted² + stands²)/2) with the farm at y 0 puts the
		// squared distances at 10000 ± (lifted² - stands²)/2. For lifted 10 and stands 0.5, d ≈
		// 99.749, giving ≈100.249 while lifted and ≈99.750 in play. This needs lifted > stands,
		// and lifted² + stands² ≤ 20000 or the root turns NaN.
		farm.transform.position = root.transform.position + new Vector3(0f, -lifted, Mathf.Sqrt(10000f - (lifted * lifted + stands * stands) / 2f));
		foreach (Vector3 p in new[] { new Vector3(-2f, 0f, 7f), new Vector3(2f, 0f, 8f), new Vector3(-1f, 0f, 10f), new Vector3(3f, 0f, 11f) })
			B.Obj("point", farm.transform).transform.position = p;
		chiken_controller cc = farm.AddComponent<chiken_controller>();
		cc.chikens = chikens;
		cc.max_chikens = 8;
		cc.chiken = Chicken("chiken", 3, 5, farm);
		cc.gold_chiken = Chicken("gold_chiken", 6, 50, farm);

		GameObject pool = B.Box("blood_pool", null, new Vector3(0f, 0.01f, 9f), new Vector3(2f, 0.01f, 2f));
		pool.GetComponent<BoxCollider>().enabled = false;
		pool.AddComponent<blooder>().tex = new Texture[] { new Texture2D(4, 4), new Texture2D(4, 4), new Texture2D(4, 4) };
	}

	// a chicken: its prefab names the manager, which hands each one it hatches the yard's points
	static GameObject Chicken(string name, int energy, int money, GameObject farm)
	{
		GameObject g = B.Obj(name, null, "enemy");
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.center = new Vector3(0f, 0.3f, 0f);
		b.size = new Vector3(0.4f, 0.6f, 0.5f);
		GameObject body = B.Obj("body", g.transform);
		body.AddComponent<MeshFilter>();
		body.AddComponent<MeshRenderer>().material = Mat();
		g.AddComponent<NavMeshAgent>().speed = 1.5f;
		Animation an = g.AddComponent<Animation>();
		// The legacy Animation component plays only clips marked legacy, as Bob makes them.
		an.AddClip(Bob("wak", 0.1f), "wak");
		an.AddClip(Bob("stay", 0f), "stay");
		Aud(g, null);
		chiken ch = g.AddComponent<chiken>();
		ch.chiken_manager = farm;
		ch.energy = energy;
		ch.money = money;
		ch.blood_fontain = blood;
		ch.ide_souds = new[] { B.Clip("cluck_1", 0.5f), B.Clip("cluck_2", 0.6f) };
		ch.dead_sound = B.Clip("chicken_dead", 0.8f);
		return B.Prefab(g);
	}

	// a looping clip that bobs the body up and down
	static AnimationClip Bob(string name, float height)
	{
		// Keys at 0, 0.25 and 0.5 make one bob every half second. A height of 0 ("stay") keeps the
		// body still.
		var clip = new AnimationClip { name = name, legacy = true, wrapMode = WrapMode.Loop };
		var curve = new AnimationCurve();
		curve.AddKey(0f, 0f);
		curve.AddKey(0.25f, height);
		curve.AddKey(0.5f, 0f);
		// The path "body" must match the name of the child that Chicken creates.
		clip.SetCurve("body", typeof(Transform), "localPosition.y", curve);
		return clip;
	}

	// a coin low under the third block in front (the block picks it up when the build settles in play), bolts scattered
	// far off, an obstacle, a metal crate under the second block in front for a magnet there, and the mine in the water
	// (below the ground, at the bottom of where a pool beside the root's left would be)
	static void Things()
	{
		GameObject coin = Coin("coin");
		coin.transform.position = new Vector3(0f, 0.25f, 3.3f);
		// Overrides Coin's radius of 0.4.
		coin.GetComponent<SphereCollider>().radius = 0.2f;

		GameObject scatter = B.Obj("bolts");
		scatter.transform.position = new Vector3(-30f, 50f, -30f);
		curency_inst ci = scatter.AddComponent<curency_inst>();
		ci.bolt = money_bolt;
		ci.x_min = ci.z_min = -10f;
		ci.x_max = ci.z_max = 10f;

		GameObject bar = B.Box("barrier", null, new Vector3(-5f, 0f, -5f), new Vector3(2f, 2f, 0.5f));
		bar.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
		B.Obj("inst_pos", bar.transform).transform.localPosition = new Vector3(0f, 2f, 0f);
		destroyer d = bar.AddComponent<destroyer>();
		d.tupe = el_tupe.OBSTACLE;
		d.energy = 3;
		d.dust = dust;
		bar.AddComponent<box>().tupe = el_tupe.OBSTACLE;

		GameObject crate = B.Box("metal_crate", null, new Vector3(0f, 0.25f, 2.2f), new Vector3(0.5f, 0.5f, 0.5f));
		// Tagged metal for the magnet.
		crate.tag = "metal";
		crate.AddComponent<Rigidbody>();

		GameObject mine = B.Obj("mine");
		// Needs an object tagged water. The mine sits 2.5 below its surface.
		Transform water = GameObject.FindGameObjectWithTag("water").transform;
		mine.transform.position = new Vector3(-2.4f, water.position.y - 2.5f, 0f);
		mine.AddComponent<SphereCollider>().radius = 0.5f;
		mine.AddComponent<MeshFilter>();
		mine.AddComponent<MeshRenderer>().material = Mat();
		unwat_bomb ub = mine.AddComponent<unwat_bomb>();
		ub.splash = splash;
		ub.sound = bomb_sound;
	}

	// the developer's tools: the scene check, a ruler (switched off, as left in the editor), a body with its centre of mass set
	static void Dev()
	{
		B.Obj("tests").AddComponent<tests>();

		GameObject ruler = B.Obj("lineika");
		ruler.transform.position = new Vector3(4f, 0f, -4f);
		B.Obj("1", ruler.transform);
		B.Obj("2", ruler.transform).transform.localPosition = new Vector3(0f, 0f, 2f);
		ruler.AddComponent<lineika>().enabled = false;

		GameObject cen = B.Box("test_cen", null, new Vector3(6f, 0.5f, -6f), One);
		cen.AddComponent<Rigidbody>().isKinematic = true;
		GameObject tt = B.Obj("tt", cen.transform);
		tt.transform.localPosition = new Vector3(0f, -0.4f, 0f);
		cen.AddComponent<test_cen>().tt = tt.transform;
	}

	// the music fading in and the ambient loop at the music volume, under the camera
	static void Sound(GameObject camera)
	{
		GameObject m = B.Obj("music", camera.transform);
		AudioSource a = Aud(m, B.Clip("theme", 120f));
		a.loop = true;
		a.volume = 0f;
		// Aud turned playOnAwake off. It is turned back on here, starting at volume 0 so the music
		// fades in.
		a.playOnAwake = true;
		m.AddComponent<music>();

		GameObject amb = B.Obj("ambient", camera.transform);
		Aud(amb, null).loop = true;
		SetField(amb.AddComponent<ads_and_music>(), "amb", B.Clip("wind", 20f));
	}

	// sets a [SerializeField] private field as the editor's Inspector did
	static void SetField(object o, string field, object value)
	{
		// Looks only at private instance fields declared on the object's own type. A renamed field
		// makes GetField return null and throws here at run time, not at compile time.
		o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(o, value);
	}

	// the camera's and the GUI's other parts
	static void Gui(Transform gui, GameObject camera)
	{
		camera.AddComponent<under_water>();
		camera.AddComponent<screehoter>();

		Text fps = B.Label("fps", gui, "FPS");
		fps.transform.localPosition = new Vector3(-600f, 330f, 0f);
		fps.gameObject.AddComponent<fps_counter>();

		GameObject mouse = B.Ui("mouse", gui);
		Image pointer = B.Ui("pointer", mouse.transform).AddComponent<Image>();
		mouse_canger mc = mouse.AddComponent<mouse_canger>();
		mc.pointer = pointer;
		mc.hand_norm = B.Blank();
		mc.hand_click = B.Blank();
		pointer.sprite = mc.hand_norm;

		// the show-touches option in the menu, and the marks it leaves
		GameObject touches = B.Ui("touches", gui.Find("menu_window"));
		Toggle tog = touches.AddComponent<Toggle>();
		local_localisator localisator = B.Label("Label", touches.transform).gameObject.AddComponent<local_localisator>();
		localisator.en = "Show touches";
		localisator.ru = "Показывать касания";
		localisator.cn = "显示触摸";
		GameObject clicks = B.Ui("clicks", gui);
		// Uses the screen size at the time Build runs. It does not follow a later resize.
		clicks.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		show_clicks sc = clicks.AddComponent<show_clicks>();
		sc.tog = tog;
		GameObject click = B.Ui("click", null);
		click.AddComponent<Image>().sprite = B.Blank();
		click.AddComponent<click>();
		sc.click_obj = B.Prefab(click);

		// the music button in the menu, kept pressed
		GameObject mb = B.Ui("music", gui.Find("menu_window"));
		mb.AddComponent<Button>();
		Image mi = mb.AddComponent<Image>();
		batton_that_saver bs = mb.AddComponent<batton_that_saver>();
		SetField(bs, "img", mi);
		SetField(bs, "on", true);

		gui.Find("constructor/destroy").gameObject.AddComponent<helper>();

		// localised texts of the windows, and the help windows' texts that flash
		Mytext(gui, "menu_window/title", 6);
		Mytext(gui, "new_helps/title", 22);
		Mytext(gui, "main_menu/no_money/text", 9);
		Mytext(gui, "main_menu/save_slot/text", 29);
		Mytext(gui, "constructor/save_changes_q/text", 21);
		Mytext(gui, "constructor/rate_q/text", 31);
		Mytext(gui, "constructor/shop/free/Text", 28);
		Mytext(gui, "controls_q/title", 18);
		Mytext(gui, "delay_controler/Panel/title", 16);
		Mytext(gui, "delay_controler/Panel/doing_title", 17);
		// help_en, help_ru and helps are read by the same index and must keep the same length.
		string[] help_en = { "Drag to turn the camera, pinch to zoom.", "Pick a block, tap an anchor, then Create.", "Tap a block, then Erase." };
		string[] help_ru = { "Проведите, чтобы повернуть камеру, сведите пальцы для приближения.", "Выберите блок, нажмите на якорь, затем Создать.", "Нажмите на блок, затем Убрать." };
		string[] helps = { "helps/scrool_help", "helps/build_help", "helps/destroy_help" };
		for (int i = 0; i < helps.Length; i++)
		{
			Text t = B.Label("text", gui.Find(helps[i]));
			help_localise hl = t.gameObject.AddComponent<help_localise>();
			hl.txt_en = help_en[i];
			hl.txt_ru = help_ru[i];
			t.gameObject.AddComponent<text_effect>();
			help_localise hi = B.Ui("image", gui.Find(helps[i])).AddComponent<Image>().gameObject.AddComponent<help_localise>();
			hi.spr_en = B.Blank();
			hi.spr_ru = B.Blank();
		}
		// the custom button's help texts, which flash when the player goes on without placing the button or picking its parts
		string[][] button_helps = { new[] { "create_button", "Tap where the button goes, then Ready.", "Нажмите, где будет кнопка, затем Готово." },
			new[] { "create_button_select_obj", "Tap the parts the button runs, then Ready.", "Нажмите на детали, которыми управляет кнопка, затем Готово." } };
		foreach (string[] h in button_helps)
		{
			Text t = B.Label("text", gui.Find(h[0]));
			help_localise hl = t.gameObject.AddComponent<help_localise>();
			hl.txt_en = h[1];
			hl.txt_ru = h[2];
			t.gameObject.AddComponent<text_effect>();
		}
		B.Label("text", gui.Find("offer"), "Special offer!__Four blocks at once").gameObject.AddComponent<new_liner>();
		// the offer checks the network time
		gui.Find("offer").gameObject.AddComponent<time>();
	}

	static void Mytext(Transform gui, string path, int id)
	{
		// The path must contain a '/'. Without one, cut is -1 and Substring throws. The parent
		// path must also exist.
		int cut = path.LastIndexOf('/');
		Transform parent = gui.Find(path.Substring(0, cut));
		string name = path.Substring(cut + 1);
		// Reuses a child that already exists and adds Text only when it is missing. getmytext is
		// always added, so running this twice gives the object two.
		GameObject g = parent.Find(name) != null ? parent.Find(name).gameObject : B.Ui(name, parent);
		if (g.GetComponent<Text>() == null) g.AddComponent<Text>();
		g.AddComponent<getmytext>().my_id = id;
	}
}
