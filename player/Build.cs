// The player's part: small helpers that put the game's objects together, as Unity's editor did for the scenes.
using UnityEngine;
using UnityEngine.UI;

static class Build
{
	public static GameObject Obj(string name, Transform parent = null, string tag = null, bool active = true)
	{
		var g = new GameObject(name);
		// SetParent with false keeps the new object's local values, so it starts at its parent's
		// local origin with no turn.
		if (parent != null) g.transform.SetParent(parent, false);
		if (tag != null) g.tag = tag;
		g.SetActive(active);
		return g;
	}

	public static GameObject Ui(string name, Transform parent, bool active = true, string tag = null)
	{
		var g = Obj(name, parent, tag, active);
		// Scenes and Users cast transform to RectTransform, which works because adding a
		// RectTransform takes the place of the plain Transform, as in Unity.
		g.AddComponent<RectTransform>();
		return g;
	}

	public static Text Label(string name, Transform parent, string text = "", bool active = true)
	{
		var t = Ui(name, parent, active).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static GameObject Box(string name, Transform parent, Vector3 local_position, Vector3 size, string tag = null)
	{
		var g = Obj(name, parent, tag);
		g.transform.localPosition = local_position;
		g.AddComponent<BoxCollider>().size = size;
		g.AddComponent<MeshFilter>();
		// Every box gets a material of its own rather than a shared one.
		g.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
		return g;
	}

	public static GameObject Prefab(GameObject g)
	{
		Engine.MakePrefab(g);
		return g;
	}

	public static AudioClip Clip(string name, float seconds)
	{
		// Mono clip at 44100 samples a second, not streamed; the cast truncates, so 1.5 seconds
		// gives 66150 samples.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	public static Sprite Blank()
	{
		var t = new Texture2D(4, 4);
		return Sprite.Create(t, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
	}
}
