// The start: a console program that does the Unity player's part. It builds the game's two scenes from the
// game's own classes (Scenes.cs), runs frames, and feeds input from commands, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public static int Main(string[] args)
	{
		string data = "data", lang = "English", file = null;
		for (int i = 0; i < args.Length; i++)
		{
			// --data and --lang take the word after them; any other argument names a command file,
			// and of several the last wins.
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--lang") lang = args[++i];
			else file = args[i];
		}
		Start(data, lang);
		// Commands come from the file when one is given, else from standard input; quit is checked
		// before each read, so lines after a quit are never read.
		TextReader input = file == null ? Console.In : new StreamReader(file);
		string line;
		while (!Engine.quit && (line = input.ReadLine()) != null) Run(line);
		return 0;
	}

	// sets the engine going on scene 0 with the given data folder and language
	public static void Start(string data, string lang)
	{
		// The data folder is made absolute and created if missing; the language must be an exact
		// SystemLanguage member name such as English, else Enum.Parse throws.
		Application.persistentDataPath = Path.GetFullPath(data);
		Directory.CreateDirectory(Application.persistentDataPath);
		Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang);
		// Scenes.Build becomes the engine's scene builder and scene 0 is set pending, then one
		// frame end runs before any command is read.
		Engine.build_scene = Scenes.Build;
		Engine.pending_scene = 0;
		Engine.EndOfFrame();
	}

	public static void Frame()
	{
		Input.BeginFrame();
		Engine.Frame();
	}

	// one command, then its frames
	public static void Run(string line)
	{
		// Runs of spaces are harmless since empty words are dropped; blank lines and lines
		// starting with # run no frame.
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		switch (w[0])
		{
			case "wait":
				// Seconds become frames at 60 a second, rounded: wait 0.5 runs 30 frames, wait
				// 0.004 runs none; the loop stops once quit is set.
				int frames = (int)Math.Round(float.Parse(w[1], inv) * 60);
				for (int i = 0; i < frames && !Engine.quit; i++) Frame();
				return;
			case "send":
				GameObject target = At(w[1]);
				// Everything after the method name is rejoined with single spaces as its text;
				// with no fourth word the text is null.
				if (target == null) Console.WriteLine("no active object at " + w[1]);
				else Send(target, w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
				break;
			case "set":
				GameObject moved = At(w[1]);
				Slider slider = moved?.GetComponent<Slider>();
				Scrollbar bar = moved?.GetComponent<Scrollbar>();
				if (slider != null) slider.value = float.Parse(w[2], inv);
				else if (bar != null) bar.value = float.Parse(w[2], inv);
				else Console.WriteLine("no slider or scrollbar at " + w[1]);
				break;
			case "tap":
				Input.pending_tap = new Vector2(float.Parse(w[1], inv), float.Parse(w[2], inv));
				break;
			case "tapon":
				GameObject o = At(w[1]);
				if (o == null) Console.WriteLine("no active object at " + w[1]);
				else { Vector3 p = ScreenPoint(o); Input.pending_tap = new Vector2(p.x, p.y); }
				break;
			case "touch":
				// Numbers go in x y pairs: touch 1 2 3 4 gives two fingers, touch 1 2 3 gives one,
				// and a bare touch gives none.
				Input.pending_fingers = Enumerable.Range(0, (w.Length - 1) / 2).Select(i => new Vector2(float.Parse(w[1 + 2 * i], inv), float.Parse(w[2 + 2 * i], inv))).ToArray();
				break;
			case "lift": Input.pending_lift = true; break;
			case "scroll": Input.pending_scroll = float.Parse(w[1], inv); break;
			case "type":
				InputField field = At(w[1])?.GetComponent<InputField>();
				if (field == null) Console.WriteLine("no input field at " + w[1]);
				else field.text = string.Join(" ", w.Skip(2));
				break;
			case "press": Input.pending_press.Add(Input.KeyOf(w[1])); break;
			case "release": Input.pending_release.Add(Input.KeyOf(w[1])); break;
			// dump, editor, quit and unknown commands return before the frame below, so they take
			// no frame; wait has run its own.
			case "dump": Dump(w.Length > 1 ? w[1] : null); return;
			case "editor": Application.isEditor = true; return;
			case "quit": Engine.quit = true; return;
			default: Console.WriteLine("unknown command " + w[0]); return;
		}
		// Every other command is followed by one frame, and tap and tapon by two.
		Frame();
		if (w[0] == "tap" || w[0] == "tapon") Frame();
	}

	// the active object at root/child/child
	public static GameObject At(string path)
	{
		// The path splits at its first slash only: GUI/constructor/play means root GUI, then
		// Find("constructor/play") under it; same-named roots are tried in the engine's order,
		// skipping inactive ones and ones without an active child there.
		string[] parts = path.Split(new[] { '/' }, 2);
		foreach (GameObject g in Engine.objects.ToArray())
		{
			if (g.transform.parent != null || g.name != parts[0] || !g.activeInHierarchy) continue;
			if (parts.Length == 1) return g;
			Transform t = g.transform.Find(parts[1]);
			if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
		}
		return null;
	}

	// what a UI button does: calls the public METHOD of a script at PATH, never a private one
	static void Send(GameObject target, string path, string method, string text)
	{
		// Public instance methods of that name with at most one parameter are gathered from every
		// script on the object; the ones whose parameter count fits the text (one when given, none
		// when not) sort first, and the stable sort keeps script order among equals.
		var found = target.GetComponents<MonoBehaviour>()
			.SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method && m.GetParameters().Length <= 1).Select(m => (c, m)))
			.OrderBy(f => f.m.GetParameters().Length == (text == null ? 0 : 1) ? 0 : 1).ToList();
		if (found.Count == 0) { Console.WriteLine("no public method " + method + " at " + path); return; }
		var (script, call) = found[0];
		object value = null;
		// Text given to a method with no parameter is dropped; with no text, value stays null even
		// for a one-parameter method.
		if (text != null && call.GetParameters().Length == 1)
		{
			Type t = call.GetParameters()[0].ParameterType;
			try { value = Arg(t, text); }
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is IndexOutOfRangeException)
			{ Console.WriteLine("\"" + text + "\" is no " + t.Name + " for " + method); return; }
		}
		// An IEnumerator result is handed to Engine.StartRoutine with its script and the method
		// name; other results are dropped.
		if (Engine.Invoke(script, call, value) is System.Collections.IEnumerator routine) Engine.StartRoutine(script, routine, method);
	}

	static object Arg(Type t, string text)
	{
		// A GameObject argument is a path looked up with At, null when nothing active is there; a
		// Vector2 is written x,y; all else goes through Convert.ChangeType with the invariant
		// culture, so decimals use a point.
		if (t == typeof(GameObject)) return At(text);
		if (t == typeof(Vector2)) { string[] v = text.Split(','); return new Vector2(float.Parse(v[0], inv), float.Parse(v[1], inv)); }
		return Convert.ChangeType(text, t, inv);
	}

	static Vector3 ScreenPoint(GameObject o)
	{
		// For UI the position itself is used as the screen point; other objects use their
		// collider's centre if they have one, else their position, through the main camera.
		if (o.transform is RectTransform) return o.transform.position;
		Collider col = o.GetComponent<Collider>();
		Vector3 world = col != null ? col.bounds.center : o.transform.position;
		return Camera.main.WorldToScreenPoint(world);
	}

	static string V(Vector3 v) { return string.Format(inv, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z); }

	// prints what is on screen: the active objects under path (all when none)
	public static void Dump(string path)
	{
		IEnumerable<GameObject> roots = path == null
			? Engine.objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList()
			: new[] { At(path) }.Where(g => g != null).ToList();
		foreach (GameObject r in roots)
			foreach (Transform t in r.GetComponentsInChildren<Transform>())
			{
				GameObject g = t.gameObject;
				string full = g.name;
				for (Transform p = t.parent; p != null; p = p.parent) full = p.name + "/" + full;
				// Plain Transforms are left out of the component list but RectTransforms kept; a
				// screen point is added only for non-UI objects while a main camera exists.
				string line = full + (g.tag != "Untagged" ? " [" + g.tag + "]" : "") + " {" +
					string.Join(",", g.GetComponents<Component>().Where(c => !(c is Transform) || c is RectTransform).Select(c => c.GetType().Name)) + "} " + V(t.position);
				if (!(t is RectTransform) && Camera.main != null) line += " screen " + V(Camera.main.WorldToScreenPoint(t.position));
				Text text = g.GetComponent<Text>();
				if (text != null) line += " text \"" + text.text + "\"";
				InputField field = g.GetComponent<InputField>();
				if (field != null) line += " input \"" + field.text + "\"";
				Console.WriteLine(line);
			}
	}
}
