// From the player: users' builds (send, browse by date, by rating, mine, page by page, try, vote, save another's, saved list),
// and the branches it rests on.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UsersJobsTests
{
	const string C = "send orbit_cam/camera ";
	const string List = "GUI/firebase/users_mechs/list";

	// a new build with the given name, from the main menu, with the given number of body blocks
	static void NewBuild(Game g, string name, int blocks)
	{
		g.Run(C + "SaveNew");
		g.Get<InputField>("GUI/save_new/Panel/name").text = name;
		g.Run(C + "SavedNew", "wait 0.5");
		Transform root = g.At("root").transform;
		// Each joint is tapped at most once: a tap whose preview is red creates nothing, so
		// without this set the same nearest joint would be picked again forever; when every
		// visible joint has been tried, the NotNull assert stops the loop instead.
		var tried = new HashSet<Transform>();
		// Each successful Create adds one block named "body" under root, so the loop ends as soon
		// as Bodies reaches the asked count.
		while (Bodies(g) < blocks)
		{
			// a tap on a joint the camera shows, then Create (a red preview makes nothing: the next joint then)
			Transform joint = root.GetComponentsInChildren<Transform>().Where(t => t.name == "joint" && !tried.Contains(t) && Shown(t))
				.OrderByDescending(t => Camera.main.WorldToScreenPoint(t.position).z).FirstOrDefault();
			// Joints are taken farthest-from-camera first (largest screen z), and only those Shown
			// reports as unblocked.
			Assert.NotNull(joint);
			tried.Add(joint);
			Vector3 p = Camera.main.WorldToScreenPoint(joint.position);
			// InvariantCulture keeps the decimal point as '.', so a screen point like 612.2 is not
			// written as 612,2 on a comma locale.
			g.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y), "wait 0.3", C + "Create", "wait 0.3");
		}
	}

	static bool Shown(Transform joint)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(joint.position);
		RaycastHit hit;
		// True only when the joint is in front of the camera (z > 0), strictly inside the screen,
		// and the ray through its screen point hits the joint's own collider first; a joint hidden
		// behind a block's collider fails the last test.
		return p.z > 0 && p.x > 0 && p.y > 0 && p.x < Screen.width && p.y < Screen.height &&
			Physics.Raycast(Camera.main.ScreenPointToRay(p), out hit) && hit.collider.transform == joint;
	}

	static int Bodies(Game g) { return g.At("root").GetComponentsInChildren<Transform>().Count(t => t.name == "body"); }

	// the send button, the 10 bolts, the nick and the send
	static void Send(Game g, string nick)
	{
		// SendApparatButton opens the cost window and BaySendApparat pays; the first test checks
		// that this costs exactly 10 bolts. The one-second wait lets the upload finish before the
		// list is read.
		g.Run(C + "SendApparatButton", "wait 0.2", C + "BaySendApparat", "wait 0.1");
		g.Get<InputField>("GUI/firebase/nick").text = nick;
		g.Run(C + "SendMech", "wait 1");
	}

	// the same build sent again under another name (menu, rename)
	static void SendAs(Game g, string name, string nick)
	{
		// Renaming gives the same build a new name, so the following Send adds a separate entry to
		// the list.
		g.Run(C + "OpemMenu", C + "RenameBuild");
		g.Get<InputField>("GUI/rename/Panel/name").text = name;
		g.Run(C + "RenameEnd", "wait 1");
		Send(g, nick);
	}

	// the names shown in the list, in order
	static string[] Names(Game g)
	{
		GameObject list = g.At(List);
		// An absent list yields an empty array, so tests can assert Empty rather than handle null.
		if (list == null) return new string[0];
		// Only active children count, so unused slots are left out; the order is the hierarchy
		// order, which is the order shown on screen.
		return Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i))
			.Where(t => t.gameObject.activeInHierarchy).Select(t => t.Find("name").GetComponent<Text>().text).ToArray();
	}

	static string Text(Game g, string path) { return g.Get<Text>(path).text; }

	/// <summary>
	/// Bolts are kept in the "money" player preference, which is both read and set directly by
	/// these tests.
	/// </summary>
	static int Money() { return PlayerPrefs.GetInt("money"); }

	[Fact]
	public void Job13_send_browse_try_vote_save_and_list_saved()
	{
		using (var g = new Game())
		{
			g.Run("wait 2");
			NewBuild(g, "rover", Blocks);
			int money = Money();
			Send(g, "ann");
			Assert.Equal(money - 10, Money());
			g.Run(C + "GoToMainMenu", "wait 0.2", C + "OpenUsersMechs", "wait 0.2");
			Assert.Equal(new[] { "rover" }, Names(g));
			Assert.Equal("ann", Text(g, List + "/mech0/nick"));
			g.Run(C + "SortByRating", "wait 0.1");
			Assert.Equal(new[] { "rover" }, Names(g));
			g.Run(C + "GetMyApparats", "wait 0.1");
			Assert.Equal(new[] { "rover" }, Names(g));
			g.Run(C + "RightPage", C + "LeftPage", "wait 0.1");
			Assert.Equal(new[] { "rover" }, Names(g));

			// try it, then vote
			g.Run(C + "SortByDate", "wait 0.1", "send " + List + "/mech0 SendLoad", "wait 1");
			Assert.Null(g.At("GUI/firebase/users_mechs"));
			Assert.NotNull(g.At("GUI/load_users_mech/voite"));
			// tried, not saved: the download went to the temporary file, deleted once loaded
			Assert.Empty(Directory.GetFiles(Path.Combine(g.data, "saves_from_base")));
			g.Run(C + "PlayButton true", "wait 2");
			Assert.NotNull(g.At("GUI/controls"));
			// After a reload the vote panel is offered again; it goes away only once a vote is
			// cast.
			g.Run(C + "ReloadLevel", "wait 2");
			Assert.NotNull(g.At("GUI/load_users_mech/voite"));
			g.Run(C + "VoitePluse", "wait 0.1");
			Assert.Null(g.At("GUI/load_users_mech/voite"));

			// save it as another's build, back to the list, the saved ones
			g.Run(C + "SaveAnotherUserMech", "wait 0.5", C + "BackToUserMechs", "wait 0.2");
			// One VoitePluse vote raises the rating from 0 to 1.
			Assert.Equal("1", Text(g, List + "/mech0/rating"));
			g.Run(C + "OpenSavedUserMechs", "wait 0.1");
			Assert.Equal(new[] { "rover" }, Names(g));
			g.Run(C + "CloseUserMecs", "wait 0.2");
			Assert.Null(g.At("GUI/firebase/users_mechs"));
			Assert.NotNull(g.At("GUI/main_menu"));
			g.Clean();
			// The new Game reads the same data after the restart, so it must still list rover with
			// rating 1.
			using (var next = g.Restart())
			{
				next.Run("wait 2", C + "OpenUsersMechs", "wait 0.2");
				Assert.Equal(new[] { "rover" }, Names(next));
				Assert.Equal("1", Text(next, List + "/mech0/rating"));
				next.Clean();
			}
		}
	}

	[Fact]
	public void Too_few_blocks_opens_the_twenty_blocks_window_and_sends_nothing()
	{
		using (var g = new Game())
		{
			g.Run("wait 2");
			NewBuild(g, "small", 3);
			int money = Money();
			g.Run(C + "SendApparatButton", "wait 0.2");
			// Three blocks is below the limit: the send_ban_20 window opens, the cost window never
			// appears, and no bolts are spent.
			Assert.NotNull(g.At("GUI/constructor/send_ban_20"));
			Assert.Null(g.At("GUI/send_cost"));
			g.Run(C + "CloseTwentyBan", C + "GoToMainMenu", "wait 0.1", C + "OpenUsersMechs", "wait 0.2");
			Assert.Empty(Names(g));
			Assert.Equal(money, Money());
			g.Clean();
		}
	}

	[Fact]
	public void Too_few_bolts_opens_the_no_money_window_and_sends_nothing()
	{
		var first = new Game();
		first.Run("wait 2");
		// The preference is set before the restart, so the new game starts with 5 bolts, fewer
		// than the 10 a send costs.
		PlayerPrefs.SetInt("money", 5);
		using (var g = first.Restart())
		{
			g.Run("wait 2");
			NewBuild(g, "heavy", Blocks);
			g.Run(C + "SendApparatButton", "wait 0.2");
			Assert.NotNull(g.At("GUI/send_cost"));
			g.Run(C + "BaySendApparat", "wait 0.1");
			Assert.NotNull(g.At("GUI/constructor/no_money"));
			Assert.Null(g.At("GUI/sender_nick"));
			Assert.Equal(5, Money());
			g.Run(C + "CanselNoMoney", C + "GoToMainMenu", "wait 0.1", C + "OpenUsersMechs", "wait 0.2");
			Assert.Empty(Names(g));
			g.Clean();
		}
	}

	[Fact]
	public void A_name_sent_by_another_device_is_taken_and_mine_lists_only_this_device()
	{
		var first = new Game();
		first.Run("wait 2");
		NewBuild(first, "tank", Blocks);
		Send(first, "ann");
		// Changing device_id before the restart makes the restarted game count as another device,
		// so "tank" from ann belongs to someone else.
		File.WriteAllText(Path.Combine(first.data, "device_id"), "another_phone");
		using (var g = first.Restart())
		{
			g.Run("wait 2", C + "GoToMainMenu", "wait 0.1");
			NewBuild(g, "tank", Blocks);
			int money = Money();
			Send(g, "bob");
			Assert.NotNull(g.At("GUI/firebase/already"));
			// The name clash is reported with the "already" message, yet the 10 bolts are still
			// spent.
			Assert.Equal(money - 10, Money());
			g.Run(C + "AlreadyCloseMess");
			Assert.Null(g.At("GUI/firebase/already"));
			SendAs(g, "truck", "bob");
			Assert.Null(g.At("GUI/firebase/already"));
			g.Run(C + "GoToMainMenu", "wait 0.1", C + "OpenUsersMechs", "wait 0.2");
			// The date order puts the newest first: truck, then ann's tank; GetMyApparats then
			// keeps only truck, the entry from this device.
			Assert.Equal(new[] { "truck", "tank" }, Names(g));
			Assert.Equal("ann", Text(g, List + "/mech1/nick"));
			g.Run(C + "GetMyApparats", "wait 0.1");
			Assert.Equal(new[] { "truck" }, Names(g));
			g.Run(C + "GetAllApprats", "wait 0.1");
			Assert.Equal(new[] { "truck", "tank" }, Names(g));
			g.Clean();
		}
	}

	[Fact]
	public void Pages_of_six_and_the_best_rated_first()
	{
		using (var g = new Game())
		{
			g.Run("wait 2");
			NewBuild(g, "b0", Blocks);
			Send(g, "ann");
			// Seven builds, b0 to b6, give pages of six: page 1 shows b6 down to b1, and page 2
			// shows b0 alone.
			for (int i = 1; i < 7; i++) SendAs(g, "b" + i, "ann");
			g.Run(C + "GoToMainMenu", "wait 0.1", C + "OpenUsersMechs", "wait 0.2");
			Assert.Equal(new[] { "b6", "b5", "b4", "b3", "b2", "b1" }, Names(g));
			Assert.Equal("1/2", Text(g, "GUI/firebase/users_mechs/page"));
			Sprite ico = g.Get<Image>(List + "/mech0/ico").sprite;
			// The second RightPage stays on 2/2, so paging does not go past the last page.
			g.Run(C + "RightPage", "wait 0.1", C + "RightPage", "wait 0.1");
			// the last page's icons go with their buttons
			Assert.True(ico == null && ico.texture == null);
			Assert.Equal(new[] { "b0" }, Names(g));
			Assert.Equal("2/2", Text(g, "GUI/firebase/users_mechs/page"));
			g.Run(C + "LeftPage", "wait 0.1");
			Assert.Equal("b6", Names(g)[0]);

			// votes on the entries: b1 up twice, b6 down
			g.Run("send " + List + "/mech5/pluse Rating", "wait 0.1", "send " + List + "/mech5/pluse Rating", "wait 0.1",
				"send " + List + "/mech0/minus Rating", "wait 0.1");
			g.Run(C + "SortByRating", "wait 0.1");
			Assert.Equal("b1", Names(g)[0]);
			Assert.Equal("2", Text(g, List + "/mech0/rating"));
			g.Run(C + "RightPage", "wait 0.1");
			Assert.Equal(new[] { "b6" }, Names(g));
			Assert.Equal("-1", Text(g, List + "/mech0/rating"));
			g.Clean();
		}
	}

	[Fact]
	public void Saved_builds_are_listed_and_load_from_the_device()
	{
		using (var g = new Game())
		{
			g.Run("wait 2");
			NewBuild(g, "boat", Blocks);
			Send(g, "ann");
			g.Run(C + "GoToMainMenu", "wait 0.1", C + "OpenUsersMechs", "wait 0.2", C + "OpenSavedUserMechs", "wait 0.1");
			Assert.Empty(Names(g));
			g.Run(C + "SortByDate", "wait 0.1", "send " + List + "/mech0 SendLoad", "wait 1", C + "SaveAnotherUserMech", "wait 0.5");
			// With this file deleted, the saved list still shows boat, with an empty rating, so
			// saved builds are listed from the device's own saves.
			File.Delete(Path.Combine(g.data, "firebase_database.json"));
			g.Run(C + "BackToUserMechs", "wait 0.1", C + "OpenSavedUserMechs", "wait 0.1");
			Assert.Equal(new[] { "boat" }, Names(g));
			Assert.Equal("", Text(g, List + "/mech0/rating"));
			// DestroyAll clears the scene, and loading the saved entry brings the body back along
			// with the vote panel.
			g.Run(C + "DestroyAll", "wait 0.1");
			Assert.Null(g.At("root/" + BlockName));
			g.Run("send " + List + "/mech0 SendLoad", "wait 1");
			Assert.NotNull(g.At("GUI/load_users_mech/voite"));
			Assert.NotNull(g.At("root/" + BlockName));
			g.Clean();
		}
	}

	/// <summary>
	/// Twenty blocks is enough to send, while the three used in the test above trip the
	/// twenty-blocks window.
	/// </summary>
	const int Blocks = 20;
	const string BlockName = "body";
}
