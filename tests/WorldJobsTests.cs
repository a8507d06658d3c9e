// The parts in play, the targets and enemies, sounds, effects, network time and the
// developer's tools, run through the scenes as the player builds them.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class WorldJobsTests
{
	const string Cam = "send orbit_cam/camera ";
	// the joints' screen points while building (the camera stands still): the root's, then those of the blocks built on
	// its front (B, then C and D in a row), and on its top (T, then U on T's +z face)
	const string RootTop = "tap 640 408.81", RootFront = "tap 612.2 339.65", RootLeft = "tap 686.77 348.59";
	const string BFront = "tap 534.85 283.03", CFront = "tap 423.09 201.22", CTop = "tap 471.14 305.96", CLeft = "tap 537.23 219.65";
	const string DLeft = "tap 401.62 102.72", TUp = "tap 609.69 458.69", TRight = "tap 690.86 464.69";
	// and of the blocks built on its left (L, then M on L's left, over the pool)
	const string LLeft = "tap 803.79 320.03", MFront = "tap 863.86 272.38", MTop = "tap 887.93 358.47";
	const string UFront = "tap 523.43 419.94", UTop = "tap 563.11 506.43", ULeft = "tap 623.59 428.55";
	// block indices in constructor.objs
	const int Body = 0, WheelBig = 1, MotorWheel = 2, Wheel = 3, Axis = 4, Rudder = 5, Spring = 6, Piston = 7, Motor = 8,
		WaterMotor = 9, Wing = 10, Float = 11, Magnet = 12, Gun = 13, Rocket = 14, Flame = 15, Electro = 16, Knife = 17, Soft = 18, Ballast = 19, Hinge = 21;

	/// <summary>
	/// Takes pairs: a block index, then its tap. An odd count or a swapped pair throws.
	/// </summary>
	static Game New(params object[] blocks)
	{
		var g = new Game();
		g.Run("wait 1", Cam + "SaveNew", Cam + "SavedNew");
		for (int i = 0; i < blocks.Length; i += 2) Put(g, (int)blocks[i], (string)blocks[i + 1]);
		return g;
	}

	// picks a block (buying it first when locked), taps a joint for its preview, creates it
	static void Put(Game g, int block, string tap)
	{
		g.Run(Cam + "Changeobj " + block, Cam + "TrueBayItem", Cam + "Changeobj " + block, tap, "wait 0.3", Cam + "Create");
	}

	static string Play(Game g) { return g.Run(Cam + "PlayButton false", "wait 1"); }
	static int Bolts { get { return PlayerPrefs.GetInt("money"); } }
	static T[] All<T>() where T : Object { return Object.FindObjectsOfType<T>(); }
	/// <summary>
	/// Same angle as 2·acos(|w|) in degrees: w = 0.7071 gives 90°.
	/// </summary>
	static float Turn(Quaternion q) { return 2f * (float)System.Math.Acos(System.Math.Min(1f, System.Math.Abs(q.w))) * Mathf.Rad2Deg; }
	/// <summary>
	/// Counts the clones by their "(Clone)" name.
	/// </summary>
	static int Made(string name) { return Engine.objects.Count(o => o.name == name + "(Clone)"); }

	// ---- each part in play ----

	[Fact]
	public void HingesTurnFromTheControlsInPlay()
	{
		using (Game g = New(WheelBig, RootLeft, Hinge, RootFront))
		{
			Play(g);
			conf_joint_rull[] cons = All<conf_joint_rull>();
			Assert.Equal(2, cons.Length);
			Assert.All(cons, c => Assert.Equal(Quaternion.identity, c.joint.targetRotation));
			g.Run("press down", "press left", "wait 0.5");
			conf_joint_rull wheel = cons.First(c => c.is_wheel), hinge = cons.First(c => !c.is_wheel);
			// 0.5 s of input turns each 15–35°.
			Assert.InRange(Turn(wheel.joint.targetRotation), 15f, 35f);
			Assert.InRange(Turn(hinge.joint.targetRotation), 15f, 35f);
			g.Run("release down");
			Quaternion held = wheel.joint.targetRotation;
			g.Run("wait 0.3");
			// Released, the target rotation holds.
			Assert.Equal(held, wheel.joint.targetRotation);
			Assert.False(wheel.joint.connectedBody.isKinematic && wheel.joint.GetComponent<Rigidbody>().isKinematic);
			g.Clean();
		}
	}

	[Fact]
	public void MotorWheelsOnTheRootDriveFromTheKeysInPlay()
	{
		using (Game g = New(MotorWheel, RootLeft, MotorWheel, RootFront))
		{
			Play(g);
			HingeJoint[] hinges = All<HingeJoint>();
			Assert.Equal(2, hinges.Length);
			Assert.All(hinges, h => Assert.Equal(g.At("root").GetComponent<Rigidbody>(), h.connectedBody));
			g.Run("press up", "wait 0.1");
			// The wheels on opposite sides get opposite speeds, −50 and 50.
			Assert.Equal(new[] { -50f, 50f }, hinges.Select(h => h.motor.targetVelocity).OrderBy(v => v));
			g.Run("release up", "press left", "wait 0.1", "release left", "wait 0.1");
			Assert.All(hinges, h => Assert.Equal(0f, h.motor.targetVelocity));
			g.Clean();
		}
	}

	[Fact]
	public void MotorStandingUpAsAHingeTurnsEachWay()
	{
		// a motor wheel on the root's top, set to run as a hinge: left turns it one way, right the other
		using (Game g = New(MotorWheel, RootTop))
		{
			// Set before Play, so the motor is built as a hinge.
			g.Get<rull>("root/motor_wheel").is_wheel = false;
			Play(g);
			HingeJoint hinge = All<HingeJoint>().Single();
			g.Run("press left", "wait 0.1");
			Assert.Equal(50f, hinge.motor.targetVelocity);
			g.Run("release left", "press right", "wait 0.1");
			Assert.Equal(-50f, hinge.motor.targetVelocity);
			g.Clean();
		}
	}

	[Fact]
	public void MotorsOfABrokenOffPieceRunFromTheControls()
	{
		// root - B - C, with a wheel and an axis on C: B breaks, C's parts get their own bodies
		using (Game g = New(Body, RootFront, Body, BFront, Wheel, CLeft, Axis, CTop))
		{
			Play(g);
			Assert.Empty(All<HingeJoint>());
			// Damage 3 to B breaks it off, leaving one dust.
			string said = g.Run("send root/body Damage 3", "wait 0.5");
			Assert.Equal(1, Made("dust"));
			// The broken-off piece is a new top-level "body" with its own Rigidbody.
			Rigidbody piece = g.At("body").GetComponent<Rigidbody>();
			Assert.NotNull(piece);
			g.Run("press down", "wait 0.2");
			HingeJoint[] hinges = All<HingeJoint>();
			// the axis's first hinge, then the wheel
			Assert.Equal(1, hinges.Count(h => h.connectedBody == piece && h.motor.targetVelocity == 50f && h.motor.force == 20000f));
			Assert.Contains(hinges, h => h.connectedBody == piece && h.motor.targetVelocity == -200f && h.motor.force == 100f);
			Assert.Equal(2, hinges.Count(h => h.motor.targetVelocity != 0f));
			g.Run("release down", "press left", "wait 0.2");
			Assert.Contains(All<HingeJoint>(), h => h.connectedBody != piece && h.motor.targetVelocity == -50f);
			g.Clean();
		}
	}

	[Fact]
	public void RudderSpringAndPistonOfABrokenOffPiece()
	{
		using (Game g = New(Body, RootTop, Body, TUp, Rudder, UFront, Spring, UTop, Piston, ULeft))
		{
			Play(g);
			g.Run("send root/body Damage 3", "wait 0.3", "press up", "wait 0.2");
			Rigidbody piece = g.At("body").GetComponent<Rigidbody>();
			Assert.Contains(All<HingeJoint>(), h => h.connectedBody == piece && h.motor.targetVelocity == 50f);
			ConfigurableJoint spring = All<ConfigurableJoint>().Single();
			Assert.Equal(ConfigurableJointMotion.Limited, spring.zMotion);
			Assert.Equal(0.2f, spring.linearLimit.limit);
			Transform rod = g.At("body/piston/owheel").transform;
			Assert.True(rod.parent.GetComponent<Animation>().IsPlaying("moution"));
			float x0 = rod.localPosition.x;
			g.Run("wait 0.5");
			Assert.True(rod.localPosition.x > x0);
			g.Clean();
		}
	}

	[Fact]
	public void MotorLiftsItsBrokenOffPieceWhenFired()
	{
		using (Game g = New(Body, RootFront, Body, BFront, Motor, CTop))
		{
			Play(g);
			g.Run("send root/body Damage 3", "wait 0.3");
			Rigidbody piece = g.At("body").GetComponent<Rigidbody>();
			float y = piece.transform.position.y;
			ParticleEmitter flame = g.At("body/turbina/part").GetComponent<ParticleEmitter>();
			g.Run(Cam + "TFire true", "wait 1");
			Assert.True(flame.emit);
			Assert.True(piece.transform.position.y > y + 1f);
			Assert.True(piece.velocity.y > 1f);
			g.Run(Cam + "TFire false", "wait 0.1");
			Assert.False(flame.emit);
			g.Clean();
		}
	}

	[Fact]
	public void FloatLiftsItsPieceInThePoolAndTheWaterMotorPushesIt()
	{
		// L - M over the pool: a float on M's top, a water motor on M's front moved down to hang in the water; when L
		// breaks, M falls into the pool with the float and the motor's propeller, while the motor itself stays on the root
		using (Game g = New(Body, RootLeft, Body, LLeft))
		{
			// Holding acc_y_minus for 0.9 s lowers the motor before it is created.
			g.Run(Cam + "Changeobj " + WaterMotor, Cam + "TrueBayItem", Cam + "Changeobj " + WaterMotor, MFront, "wait 0.3", Cam + "OpenAccurateEditing",
				Cam + "acc_y_minus true", "wait 0.9", Cam + "acc_y_minus false", Cam + "CloseAccurateEditing", "wait 0.3", Cam + "Create");
			Put(g, Float, MTop);
			Play(g);
			g.Run("send root/body Damage 3", "wait 0.75");
			Rigidbody piece = g.At("body").GetComponent<Rigidbody>();
			Transform flt = g.At("body/float").transform, turbina = g.At("body/turbina").transform;
			float water = g.At("water").transform.position.y, low = piece.transform.position.y;
			Assert.True(flt.position.y < water && g.At("root/underwater_motor").transform.position.y < water);
			g.Run("wait 0.9");
			Assert.True(piece.transform.position.y > low + 0.2f);
			// Before firing, the piece barely moves along the propeller's axis (under 0.2). After
			// firing, it moves over 1.
			Assert.True(System.Math.Abs(Vector3.Dot(piece.velocity, turbina.right)) < 0.2f);
			g.Run(Cam + "TFire true", "wait 0.2");
			Assert.True(g.At("body/turbina/part").GetComponent<ParticleEmitter>().emit);
			Assert.True(Vector3.Dot(piece.velocity, turbina.right) > 1f);
			g.Clean();
		}
	}

	[Fact]
	public void FloatStandingUprightBobsAtTheWaterLine()
	{
		// L - M over the pool, a float on M's front: when L breaks, M falls in and the float holds it at the water line
		using (Game g = New(Body, RootLeft, Body, LLeft, Float, MFront))
		{
			Play(g);
			g.Run("send root/body Damage 3", "wait 0.75");
			Transform flt = g.At("body/float").transform;
			float water = g.At("water").transform.position.y, high = flt.position.y;
			// 30 samples of 0.1 s: the highest point over 3 s.
			for (int i = 0; i < 30; i++)
			{
				g.Run("wait 0.1");
				high = System.Math.Max(high, flt.position.y);
			}
			Assert.InRange(high, water - 1f, water + 0.5f);
			g.Clean();
		}
	}

	[Fact]
	public void WingFlapsAndBallastWeighs()
	{
		// a wing on the root's left turns its flap; on a broken-off piece, the wing and the ballast add to its body's mass
		using (Game g = New(Wing, RootLeft, Body, RootFront, Body, BFront, Wing, CFront, Ballast, CTop))
		{
			Play(g);
			Transform zak = g.At("root/wing/zak").transform;
			g.Run(Cam + "TurnLeft true");
			// −12° reads back as 348°, since localEulerAngles lies in 0–360.
			Assert.Equal(348f, zak.localEulerAngles.z, 2);
			g.Run(Cam + "TurnLeft false");
			Assert.Equal(Vector3.zero, zak.localEulerAngles);
			g.Run("send root/body Damage 3", "wait 0.3");
			Assert.Equal(3.03f, g.At("body").GetComponent<Rigidbody>().mass, 3);
			g.Clean();
		}
	}

	[Fact]
	public void MagnetPullsTheMetalCrateUntilSwitchedOff()
	{
		using (Game g = New(Magnet, RootFront))
		{
			// the crate lies in the magnet's field, in front of it: it slides toward the magnet
			Transform crate = g.At("metal_crate").transform;
			g.Run("wait 0.5");
			Assert.True(crate.position.z < 2f);
			Play(g);
			// After two switches, magnet_en is false and the crate stays put.
			g.Run(Cam + "SwitchMagnet", Cam + "SwitchMagnet", "wait 1");
			Assert.False(g.At("root/magnet").GetComponent<magnet>().magnet_en);
			Vector3 left = crate.position;
			g.Run("wait 0.5");
			Assert.True((crate.position - left).magnitude < 0.01f);
			g.Clean();
		}
	}

	[Fact]
	public void GunShootsTheTargetInPlayOnly()
	{
		using (Game g = New(Body, RootTop, Gun, TRight))
		{
			g.Run("wait 1");
			Assert.NotNull(g.At("target").GetComponent<Collider>());
			int bolts = Bolts;
			string said = Play(g) + g.Run("wait 1");
			Assert.Contains("enemy", said);
			Assert.Null(g.At("target").GetComponent<Collider>());
			Assert.All(g.At("target").GetComponentsInChildren<Rigidbody>(), b => Assert.False(b.isKinematic));
			// The target pays 1 bolt.
			Assert.Equal(bolts + 1, Bolts);
			g.Clean();
		}
	}

	[Fact]
	public void RocketBreaksTheCastleAndItsCannonsFireAtTheBuild()
	{
		using (Game g = New(Body, RootFront, Body, BFront, Rocket, CLeft))
		{
			g.Run("wait 1");
			Assert.NotNull(g.At("castle"));
			int bolts = Bolts;
			Play(g);
			while (g.At("castle") != null) g.Run("wait 0.05");
			Assert.Equal(bolts + 5, Bolts);
			g.Run("wait 0.1");
			Transform head = g.At("des/cannon_medium/head").transform;
			Vector3 to_build = g.At("root").transform.position - head.position;
			// y is zeroed, so only the horizontal aim counts. A dot above 0.95 is within about
			// 18°.
			to_build.y = 0f;
			Assert.True(Vector3.Dot(head.forward, to_build.normalized) > 0.95f);
			int arrows = 0, balls = 0, bombs = 0;
			for (int i = 0; i < 8; i++)
			{
				g.Run("wait 0.5");
				// The largest count over 4 s, since shots are destroyed along the way.
				arrows = System.Math.Max(arrows, All<strela>().Length);
				balls = System.Math.Max(balls, Made("ball"));
				bombs = System.Math.Max(bombs, Made("bomb"));
			}
			Assert.True(arrows > 0 && balls > 0 && bombs > 0);
			// the big cannon's volleys do not blow it up
			Assert.NotNull(g.At("des/cannon_big"));
			Assert.True(Made("dust") > 0);
			g.Clean();
		}
	}

	[Fact]
	public void FlamethrowerBurnsTheHouseDown()
	{
		using (Game g = New(Flame, RootLeft))
		{
			g.Run("wait 1");
			ParticleEmitter fire = g.At("wood_house/fire").GetComponent<ParticleEmitter>();
			Assert.False(fire.emit);
			int bolts = Bolts;
			Play(g);
			Assert.True(fire.emit);
			Assert.True(g.At("wood_house").GetComponent<AudioSource>().isPlaying);
			Assert.True(g.At("root/flamethrower/gun").GetComponent<ParticleEmitter>().emit);
			g.Run("wait 7");
			Assert.Null(g.At("wood_house"));
			// The burnt house pays 10 bolts.
			Assert.Equal(bolts + 10, Bolts);
			g.Clean();
		}
	}

	[Fact]
	public void ElectroArcsToTheNearestEnemy()
	{
		using (Game g = New(Electro, RootLeft))
		{
			LineRenderer arc = g.At("root/electro/gun").GetComponent<LineRenderer>();
			int most = 0;
			// 200 frames of 1/60 s is about 3.3 s.
			for (int i = 0; i < 200; i++)
			{
				g.Run("wait 0.0167");
				most = System.Math.Max(most, arc.positionCount);
			}
			Assert.True(most > 2);
			// Between strikes the arc falls back to one point.
			Assert.Equal(1, arc.positionCount);
			Assert.Equal(g.At("wood_house"), g.At("root/electro").GetComponent<electro>().target);
			// the build moved away from every enemy: the next check finds no target
			g.At("root").transform.position += new Vector3(30f, 0f, 0f);
			g.Run("wait 3.2");
			Assert.Null(g.At("root/electro").GetComponent<electro>().target);
			g.Clean();
		}
	}

	[Fact]
	public void KnifeLandingOnTheShedBreaksIt()
	{
		// root - B - C - D with a knife on D's left: in play the build settles and the knife comes down on the shed
		using (Game g = New(Body, RootFront, Body, BFront, Body, CFront, Knife, DLeft))
		{
			int bolts = Bolts;
			Play(g);
			Assert.Null(g.At("shed"));
			Assert.NotNull(g.At("des"));
			// At least 3 bolts, since other hits can pay as well.
			Assert.True(Bolts >= bolts + 3);
			g.Clean();
		}
	}

	[Fact]
	public void SoftBodyPointsOnTheShedHitAsTheirBlock()
	{
		// the soft body on D's left instead of the knife: its points come down on the shed, a body's hit breaks nothing
		using (Game g = New(Body, RootFront, Body, BFront, Body, CFront, Soft, DLeft))
		{
			Play(g);
			Assert.NotNull(g.At("shed"));
			g.Clean();
		}
	}

	[Fact]
	public void SoftBodyDentsWhenItFallsOff()
	{
		using (Game g = New(Body, RootTop, Soft, "tap 640 529.84"))
		{
			Transform soft = g.At("root/body/soft_body").transform;
			// The soft body has 8 point colliders.
			Assert.Equal(8, soft.GetComponentsInChildren<SphereCollider>().Length);
			Vector3[] before = soft.GetComponent<MeshFilter>().mesh.vertices;
			Play(g);
			g.Run("send root/body Damage 3", "wait 1.5");
			Assert.NotNull(soft.GetComponent<Rigidbody>());
			Assert.NotEqual(before, soft.GetComponent<MeshFilter>().mesh.vertices);
			g.Clean();
		}
	}

	[Fact]
	public void RootBodyKeepsTheBuildUnderItsTopSpeed()
	{
		using (Game g = New())
		{
			Play(g);
			Rigidbody root = g.Get<Rigidbody>("root");
			root.velocity = new Vector3(300f, 0f, -250f);
			g.Run("wait 0.0167");
			// Each axis is held near 100: x 300 → 100, z −250 → about −100.
			Assert.Equal(100f, root.velocity.x, 1);
			Assert.InRange(root.velocity.z, -100.5f, -90f);
			g.Clean();
		}
	}

	// ---- targets and enemies ----

	[Fact]
	public void ChickensHatchWhileTheBuildIsAwayWalkInPlayAndDie()
	{
		using (Game g = New(Body, RootFront))
		{
			// lifted for building, the build counts as away: the yard fills, hidden
			Assert.Null(g.At("chikens"));
			Assert.Contains(Engine.objects, o => o.GetComponent<chiken>() != null);
			Play(g);
			Assert.NotNull(g.At("chikens"));
			// those hatched while it was hidden cluck and walk off too
			var hidden = All<chiken>().ToList();
			// 61 samples of 0.1 s. A hen drops from the list once its sound has played.
			for (int i = 0; i < 61; i++)
			{
				g.Run("wait 0.1");
				hidden.RemoveAll(c => c.GetComponent<AudioSource>().isPlaying);
			}
			Assert.Empty(hidden);
			NavMeshAgent walker = null;
			// Waits up to 20 s for a walking hen.
			for (int i = 0; i < 40 && walker == null; i++)
			{
				g.Run("wait 0.5");
				walker = All<NavMeshAgent>().FirstOrDefault(a => a.velocity.magnitude > 0.3f);
			}
			Assert.NotNull(walker);
			g.Run("wait 0.0167");
			Assert.True(walker.GetComponent<Animation>().IsPlaying("wak"));
			// hit again while its death sound plays, it dies once
			chiken hen = g.Get<chiken>("chikens/chiken(Clone)");
			int bolts = Bolts;
			g.Message("chikens/chiken(Clone)", "AddDamage", 10);
			g.Message("chikens/chiken(Clone)", "AddDamage", 10);
			// The second hit pays nothing and spills no more blood.
			Assert.Equal(bolts + hen.money, Bolts);
			Assert.Equal(1, Made("blood_fontain"));
			g.Run("wait 1");
			Assert.False(hen);
			g.Clean();
		}
	}

	[Fact]
	public void CoinScatteredBoltAndObstacle()
	{
		using (Game g = New(Body, RootFront, Body, BFront, Body, CFront))
		{
			int bolts = Bolts;
			Play(g);
			Assert.Null(g.At("coin"));
			Assert.Equal(bolts + 1, Bolts);
			// 10 scattered bolts. Picking one leaves 9 and pays 1.
			Assert.Equal(10, Made("money_bolt"));
			g.Message("money_bolt(Clone)", "OnTriggerEnter");
			Assert.Equal(9, Made("money_bolt"));
			Assert.Equal(bolts + 2, Bolts);
			// The barrier survives 2 damage and goes after a third.
			g.Run("send barrier Damage 2");
			Assert.NotNull(g.At("barrier"));
			g.Run("send barrier Damage 1");
			Assert.Null(g.At("barrier"));
			Assert.Equal(2, Made("dust"));
			Assert.Contains(Engine.objects, o => o.name == "dust(Clone)" && o.transform.position == new Vector3(-5f, 2f, -5f));
			g.Clean();
		}
	}

	[Fact]
	public void UnderwaterMineGoesOffUnderAFallingPiece()
	{
		using (Game g = New(Body, RootLeft, Body, LLeft))
		{
			Play(g);
			Vector3 at = g.At("mine").transform.position;
			g.Run("send root/body Damage 3");
			// Up to 120 frames, about 2 s.
			for (int i = 0; i < 120 && g.At("mine") != null; i++) g.Run("wait 0.0167");
			Assert.Null(g.At("mine"));
			Assert.Equal(at, g.At("splash(Clone)").transform.position);
			Assert.True(g.Get<AudioSource>("bomb_sound(Clone)").isPlaying);
			// the piece that landed on it took its 20 damage
			Assert.Null(g.At("body"));
			g.Clean();
		}
	}

	// ---- sound and music ----

	[Fact]
	public void MusicFadesInAmbientLoopsAtTheMusicVolumeExplosionsSound()
	{
		using (Game g = New(Body, RootTop, Gun, TRight))
		{
			AudioSource music = g.Get<AudioSource>("orbit_cam/camera/music"), amb = g.Get<AudioSource>("orbit_cam/camera/ambient");
			float v = music.volume;
			g.Run("wait 2");
			// 2 s raise the music's volume by about 0.1.
			Assert.InRange(music.volume - v, 0.09f, 0.11f);
			Assert.True(music.isPlaying && amb.isPlaying);
			Assert.Equal("wind", amb.clip.name);
			Assert.Equal(0f, amb.volume);
			PlayerPrefs.SetFloat("music_vol", 0.4f);
			g.Run("wait 0.1");
			// The ambient sound follows music_vol.
			Assert.Equal(0.4f, amb.volume);
			// the gun's bullet bursts on the target: its sound plays a random clip and goes when its clip is over
			Play(g);
			GameObject boom = g.At("boom");
			Assert.True(boom.GetComponent<AudioSource>().isPlaying);
			g.Run("wait 1");
			Assert.False(boom);
			g.Clean();
		}
	}

	// ---- effects ----

	[Fact]
	public void EffectsComeApartFlyAndGo()
	{
		using (Game g = New(Body, RootTop, Gun, TRight))
		{
			g.Run(Cam + "PlayButton false");
			while (g.At("piece") == null) g.Run("wait 0.0167");
			// the bullet's explosion has let its parts go and gone; its piece flies off, its flash leaves dust
			Assert.Equal(0, Made("explosion"));
			GameObject piece = g.At("piece"), fire = g.At("fire");
			Assert.NotNull(fire);
			g.Run("wait 0.0167");
			Assert.True(piece.GetComponent<Rigidbody>().velocity.magnitude > 1f);
			g.Run("wait 0.3");
			GameObject dust = g.At("dust(Clone)");
			Assert.NotNull(dust);
			g.Run("wait 2");
			Assert.False(fire);
			Assert.False(dust);
			Assert.True(piece);
			g.Run("wait 3");
			Assert.False(piece);
			Renderer pool = g.Get<Renderer>("blood_pool");
			g.Message("blood_pool", "Blood");
			Assert.Equal(g.Get<blooder>("blood_pool").tex[0], pool.material.mainTexture);
			Text help = g.At("GUI/helps/scrool_help/text").GetComponent<Text>();
			g.Message("GUI/helps/scrool_help/text", "Effect");
			g.Run("wait 0.1");
			Assert.True(help.color.b < 0.9f);
			g.Run("wait 1");
			Assert.Equal(1f, help.color.b, 2);
			Transform coin = g.At("money_bolt(Clone)").transform;
			float turn = coin.eulerAngles.y;
			g.Run("wait 0.5");
			// The coin turns 45° per 0.5 s (90°/s). The % 360 keeps the value in eulerAngles'
			// range.
			Assert.Equal((turn + 45f) % 360f, coin.eulerAngles.y, 0);
			g.Clean();
		}
	}

	// ---- network time ----

	[Fact]
	public void OfferAsksTheNetworkTimeAndFallsBackOffline()
	{
		using (Game g = New())
		{
			string said = g.Message("orbit_cam/camera", "GoToOffer");
			Assert.True(g.At("GUI/offer").activeSelf);
			string[] lines = said.Split('\n');
			// The last line that isn't blank holds the time.
			double t = double.Parse(lines.Last(l => l.Trim().Length > 0), System.Globalization.CultureInfo.InvariantCulture);
			// milliseconds since 1900 either way
			if (said.Contains("Could not get NTP time")) Assert.InRange(t, (time.LocalTime() - 5) * 1000, (time.LocalTime() + 5) * 1000);
			else Assert.True(t > 3.8e12);
		}
	}

	// ---- the developer's tools ----

	[Fact]
	public void DeveloperToolsMeasureCheckAndSwitch()
	{
		using (Game g = New(Body, RootTop, Gun, TRight))
		{
			g.Message("tests", "Check");
			Assert.NotEmpty(g.Get<tests>("tests").bads);
			Assert.Equal("2", g.Message("lineika", "Update").Trim());
			Assert.Equal(new Vector3(0f, -0.4f, 0f), g.Get<Rigidbody>("test_cen").centerOfMass);
			// ToDestroy switches the label. The second send switches it back.
			g.Run("send GUI/constructor/destroy ToDestroy");
			Assert.Equal("Building", g.At("GUI/constructor/destroy/Text").GetComponent<Text>().text);
			g.Run("send GUI/constructor/destroy ToDestroy");
			// the explosion's piece tells how hard it lies on the ground
			string said = Play(g) + g.Run("wait 3");
			// Some printed line is a positive number.
			Assert.Contains(said.Split('\n'), l => float.TryParse(l, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) && v > 0f);
			g.Clean();
		}
	}
}
