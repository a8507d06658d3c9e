// Test helper: runs the player in this process on a fresh data folder, one command line at a time, and keeps what it prints.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Game : IDisposable
{
	public readonly string data;
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	static Game()
	{
		// At process exit, every data folder this process made is deleted.
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { foreach (string d in Directory.GetDirectories(Path.GetTempPath(), "gk_test_" + Environment.ProcessId + "_*")) Directory.Delete(d, true); };
	}

	public Game(string lang = "English", string data_dir = null)
	{
		// A fresh unique folder is used unless one is passed in, as Restart does.
		data = data_dir ?? Path.Combine(Path.GetTempPath(), "gk_test_" + Environment.ProcessId + "_" + Guid.NewGuid().ToString("N"));
		// The engine is reset before the player starts, so no state carries over from an earlier
		// game.
		Engine.Reset();
		Console.SetOut(output);
		Player.Start(data, lang);
	}

	// runs the command lines as the player reads them and returns what they printed
	public string Run(params string[] lines)
	{
		// Only the text printed by these lines is returned.
		int start = output.GetStringBuilder().Length;
		foreach (string line in lines) Player.Run(line);
		return output.ToString().Substring(start);
	}

	// a message the game's own code sends (reaching private methods, as Unity's SendMessage does), then one frame
	public string Message(string path, string method, object arg = null)
	{
		int start = output.GetStringBuilder().Length;
		Player.At(path).SendMessage(method, arg);
		Player.Frame();
		return output.ToString().Substring(start);
	}

	public string Output { get { return output.ToString(); } }

	public GameObject At(string path) { return Player.At(path); }

	public T Get<T>(string path) { return Player.At(path).GetComponent<T>(); }

	/// <summary>
	/// This is null when no object is tagged MainCamera.
	/// </summary>
	public constructor Cons { get { return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<constructor>(); } }

	// no exception printed and no error logged so far
	public void Clean()
	{
		// This covers everything printed since this game started.
		Assert.DoesNotContain("Exception", Output);
		Assert.DoesNotContain("Error:", Output);
	}

	// the same data folder, started again as a new run of the player
	public Game Restart(string lang = "English")
	{
		// The real console is restored first, so the new game saves it instead of this game's
		// writer.
		Console.SetOut(console);
		return new Game(lang, data);
	}

	public void Dispose()
	{
		Console.SetOut(console);
	}
}
