// Stand-in for Unity's engine (UnityEngine): the object tree, components, messages, coroutines and the frame loop.
// Not Unity's code: written from what the game's scripts call. The player program drives Engine.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	internal interface IFrameUpdate { void FrameUpdate(); }
	internal interface ICloneFixup { void AfterClone(); }

	public class Object
	{
		internal bool destroyed;
		internal float destroy_at = -1;
		string own_name = "";
		internal static int next_id = 1;
		internal int instance_id = next_id++;

		public virtual string name { get { return own_name; } set { own_name = value; } }
		public int GetInstanceID() { return instance_id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public override bool Equals(object o) { return o is Object u ? this == u : (o == null && destroyed); }
		public override int GetHashCode() { return instance_id; }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		/// <summary>
		/// Here Destroy and DestroyImmediate leave a Transform in place with no message, because
		/// DestroyNow skips it. Unity refuses to destroy a Transform and logs an error.
		/// </summary>
		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t)
		{
			if (o is null || o.destroyed) return;
			float at = Time.time + t;
			if (o.destroy_at < 0 || at < o.destroy_at) o.destroy_at = at;
			if (!Engine.to_destroy.Contains(o)) Engine.to_destroy.Add(o);
		}
		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
		/// <summary>
		/// This stub marks the root of whatever tree the object is in, even when the object is a
		/// child. Unity keeps only root objects, or components on them. For a child it logs a
		/// warning and keeps nothing.
		/// </summary>
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.kept = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			T copy = (T)Engine.Clone(original, null, null);
			Engine.GameObjectOf(copy).transform.SetParent(parent, false);
			return copy;
		}
		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type t)
		{
			var list = new List<Object>();
			foreach (GameObject g in Engine.objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				if (t.IsAssignableFrom(typeof(GameObject))) list.Add(g);
				foreach (Component c in g.components) if (t.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
	}

	public sealed class GameObject : Object
	{
		internal Transform tr;
		internal List<Component> components = new List<Component>();
		internal bool active_self = true;
		internal bool awoken;
		internal bool is_prefab;
		internal bool kept;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool in_scene)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			if (in_scene)
			{
				Engine.objects.Add(this);
				if (!Engine.loading) awoken = true;
			}
			else is_prefab = true;
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return active_self; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && !is_prefab && active_self && (tr.parent_tr == null || tr.parent_tr.go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active_self == value) return;
			var before = Engine.ActiveSnapshot(this);
			active_self = value;
			Engine.ActivationChanged(this, before);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t)
		{
			foreach (Component c in components) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool include_inactive) { return GetComponentsInChildren<T>(include_inactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool include_inactive)
		{
			var list = new List<T>();
			if (include_inactive || activeInHierarchy) Collect(this, include_inactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, bool include_inactive, List<T> list)
		{
			if (!include_inactive && !g.active_self) return;
			foreach (Component c in g.components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform ch in g.tr.children) Collect(ch.go, include_inactive, list);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			if (c is Transform nt)
			{
				Transform old = tr;
				nt.CopyFrom(old);
				components[components.IndexOf(old)] = nt;
				tr = nt;
				return nt;
			}
			components.Add(c);
			if (awoken && activeInHierarchy) Engine.AwakeComponent(c);
			return c;
		}

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool got = activeInHierarchy && Engine.Deliver(this, method, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, object value) { BroadcastMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options)
		{
			bool got = false;
			foreach (GameObject g in Engine.TreeOf(this, false)) got |= Engine.Deliver(g, method, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + method + " has no receiver!");
		}

		public static GameObject Find(string path)
		{
			foreach (GameObject g in Engine.objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				if (!path.Contains("/")) { if (g.name == path) return g; }
				else if (g.tr.parent_tr == null)
				{
					string p = path.TrimStart('/');
					int i = p.IndexOf('/');
					if (p.Substring(0, i) == g.name) { var f = g.tr.Find(p.Substring(i + 1)); if (f != null && f.go.activeInHierarchy) return f.go; }
				}
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string t) { return FindGameObjectsWithTag(t).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string t)
		{
			return Engine.objects.Where(g => g.tag == t && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type t) { return go.GetComponent(t); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool include_inactive) { return go.GetComponentsInChildren<T>(include_inactive); }
		public void SendMessage(string m) { go.SendMessage(m); }
		public void SendMessage(string m, object v) { go.SendMessage(m, v); }
		public void SendMessage(string m, SendMessageOptions o) { go.SendMessage(m, o); }
		public void SendMessage(string m, object v, SendMessageOptions o) { go.SendMessage(m, v, o); }
		public void BroadcastMessage(string m) { go.BroadcastMessage(m); }
		public void BroadcastMessage(string m, object v) { go.BroadcastMessage(m, v); }
		public void BroadcastMessage(string m, SendMessageOptions o) { go.BroadcastMessage(m, o); }
		public void BroadcastMessage(string m, object v, SendMessageOptions o) { go.BroadcastMessage(m, v, o); }
		internal virtual bool is_enabled { get { return true; } }
	}

	public class Behaviour : Component
	{
		bool own_enabled = true;
		public bool enabled
		{
			get { return own_enabled; }
			set
			{
				if (own_enabled == value) return;
				own_enabled = value;
				if (go != null && go.awoken && go.activeInHierarchy && this is MonoBehaviour)
					Engine.Call(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
		internal override bool is_enabled { get { return own_enabled; } }
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal float wake_time;
		internal int wake_frame;
		internal bool done;
		internal string method;
	}
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class MonoBehaviour : Behaviour
	{
		internal bool awake_done, started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), method, value);
			if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
			if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
			object r = Engine.Invoke(this, m, value);
			return r is IEnumerator e ? Engine.StartRoutine(this, e, method) : null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parent_tr;
		internal List<Transform> children = new List<Transform>();
		Vector3 local_position = Vector3.zero;
		Quaternion local_rotation = Quaternion.identity;
		Vector3 local_scale = Vector3.one;

		internal void CopyFrom(Transform o)
		{
			parent_tr = o.parent_tr;
			children = o.children;
			foreach (Transform c in children) c.parent_tr = this;
			if (parent_tr != null) parent_tr.children[parent_tr.children.IndexOf(o)] = this;
			local_position = o.local_position; local_rotation = o.local_rotation; local_scale = o.local_scale;
		}

		public Vector3 localPosition { get { return local_position; } set { local_position = value; } }
		public Quaternion localRotation { get { return local_rotation; } set { local_rotation = value; } }
		public Vector3 localScale { get { return local_scale; } set { local_scale = value; } }
		public Vector3 localEulerAngles { get { return local_rotation.eulerAngles; } set { local_rotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parent_tr == null ? local_position : parent_tr.TransformPoint(local_position); }
			set { local_position = parent_tr == null ? value : parent_tr.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parent_tr == null ? local_rotation : parent_tr.rotation * local_rotation; }
			set { local_rotation = parent_tr == null ? value : Quaternion.Inverse(parent_tr.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parent_tr == null ? local_scale : Vector3.Scale(parent_tr.lossyScale, local_scale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = local_rotation * Vector3.Scale(local_scale, p) + local_position;
			return parent_tr == null ? v : parent_tr.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = parent_tr == null ? p : parent_tr.InverseTransformPoint(p);
			v = Quaternion.Inverse(local_rotation) * (v - local_position);
			return new Vector3(Div(v.x, local_scale.x), Div(v.y, local_scale.y), Div(v.z, local_scale.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Matrix4x4 localToWorldMatrix
		{
			get { var m = Matrix4x4.TRS(local_position, local_rotation, local_scale); return parent_tr == null ? m : parent_tr.localToWorldMatrix * m; }
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public void Rotate(Vector3 euler) { local_rotation = local_rotation * Quaternion.Euler(euler); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Transform parent { get { return parent_tr; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parent_tr != null) t = t.parent_tr; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool world_position_stays)
		{
			if (p is null || p.destroyed) p = null;
			// as Unity, a transform is never put under itself or its own child
			for (Transform t = p; t != null; t = t.parent_tr) if (t == this) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			var before = Engine.ActiveSnapshot(go);
			if (parent_tr != null) parent_tr.children.Remove(this);
			parent_tr = p;
			if (p != null) p.children.Add(this);
			if (world_position_stays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				local_scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ActivationChanged(go, before);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform c in t.children) if (c.go.name == part && !c.destroyed) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		/// <summary>
		/// Here this is just the x and y of localPosition, so anchors and pivot play no part. In
		/// Unity it is the pivot's offset from the anchor reference point. The two agree only when
		/// that point sits at the parent's origin.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	public static class Debug
	{
		public static void Log(object m) { Console.WriteLine(m == null ? "Null" : m.ToString()); }
		public static void LogError(object m) { Log("Error: " + m); }
		/// <summary>
		/// Both DrawRay overloads draw nothing here. Unity draws a line in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color c) { }
	}

	public static class Time
	{
		/// <summary>
		/// These are writable fields here, while Unity's are read-only properties. Each frame
		/// advances by the fixed unscaledDeltaTime of 1/60 s rather than by measured real time. At
		/// timeScale 1, sixty Engine.Frame calls add one second to Time.time, and at timeScale 0.5
		/// they add half a second.
		/// </summary>
		public static float time, deltaTime, unscaledDeltaTime = 1f / 60f;
		public static float timeScale = 1f, fixedDeltaTime = 0.02f;
		public static int frameCount;
	}

	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, Russian, Unknown }

	public static class Application
	{
		/// <summary>
		/// This is a folder named data under the process's working directory, resolved when the
		/// class is first used. Unity gives a per-platform application data folder instead.
		/// </summary>
		public static string persistentDataPath = System.IO.Path.GetFullPath("data");
		public static bool isEditor;
		/// <summary>
		/// Here this is English unless something assigns it, whatever the machine's settings. Unity
		/// reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int loadedLevel;
		public static void LoadLevel(int i) { Engine.pending_scene = i; }
		/// <summary>
		/// Only logs the address here, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Engine.quit = true; }
		/// <summary>
		/// The size argument is ignored, so the file always has Screen.width by Screen.height
		/// pixels. Unity multiplies the resolution by this factor.
		/// </summary>
		public static void CaptureScreenshot(string file, int size) { CaptureScreenshot(file); }
		public static void CaptureScreenshot(string file)
		{
			var tex = new Texture2D(Screen.width, Screen.height);
			tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			System.IO.File.WriteAllBytes(System.IO.Path.Combine(persistentDataPath, file), tex.EncodeToPNG());
			Debug.Log("Screenshot " + file);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed writable values here. Unity's are read-only and report the real window or screen
		/// size.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public static class Cursor { public static bool visible = true; }

	public static class SystemInfo
	{
		/// <summary>
		/// A random identifier, made on first use and kept in a device_id file under
		/// persistentDataPath. It lasts only as long as that file does. Unity derives its
		/// identifier from the device itself.
		/// </summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = System.IO.Path.Combine(Application.persistentDataPath, "device_id");
				if (!System.IO.File.Exists(file))
				{
					System.IO.Directory.CreateDirectory(Application.persistentDataPath);
					System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				}
				return System.IO.File.ReadAllText(file).Trim();
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string file { get { return System.IO.Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, object> all
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (System.IO.File.Exists(file))
					foreach (string line in System.IO.File.ReadAllLines(file))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string v = Uri.UnescapeDataString(p[2]);
						values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
					}
				return values;
			}
		}
		internal static void Reload() { values = null; }
		static void Save()
		{
			System.IO.Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllLines(file, all.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
				Uri.EscapeDataString(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
		}
		/// <summary>
		/// Each SetInt, SetFloat, SetString, DeleteKey and DeleteAll here rewrites the whole
		/// playerprefs.txt at once. Unity keeps changes in memory until PlayerPrefs.Save or
		/// quitting.
		/// </summary>
		public static void SetInt(string key, int v) { all[key] = v; Save(); }
		public static void SetFloat(string key, float v) { all[key] = v; Save(); }
		public static void SetString(string key, string v) { all[key] = v; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int d) { return all.TryGetValue(key, out object v) && v is int i ? i : d; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float d) { return all.TryGetValue(key, out object v) && v is float f ? f : d; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string d) { return all.TryGetValue(key, out object v) && v is string s ? s : d; }
		public static bool HasKey(string key) { return all.ContainsKey(key); }
		public static void DeleteKey(string key) { all.Remove(key); Save(); }
		public static void DeleteAll() { all.Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes = new byte[0];
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		/// <summary>
		/// Finds only objects placed in the assets dictionary under exactly this path; any other
		/// path gives null. Unity loads assets from the project's Resources folders.
		/// </summary>
		public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }
	}

	namespace SceneManagement
	{
		public static class SceneManager
		{
			public static void LoadScene(int i) { Engine.pending_scene = i; }
		}
	}

	public enum KeyCode { None, Space, Escape, Q, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0, Mouse1 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static List<KeyCode> pending_press = new List<KeyCode>(), pending_release = new List<KeyCode>();
		internal static List<Touch> touch_list = new List<Touch>(), taps = new List<Touch>(), held_touches = new List<Touch>();
		internal static Vector2? pending_tap;
		internal static Vector2[] pending_fingers;
		internal static bool pending_lift;
		internal static float pending_scroll;
		internal static bool mouse_held, mouse_down, mouse_up, right_held;
		static Vector2 last_mouse;
		public static Vector3 mousePosition;
		public static Vector2 mouseScrollDelta;

		/// <summary>
		/// Only these seven names, in any letter case, are known here, and any other such as "w"
		/// throws. Unity accepts every key name it defines.
		/// </summary>
		internal static KeyCode KeyOf(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "q": return KeyCode.Q;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// the player's part, once at the start of each frame: a tap begins and ends the next frame; held fingers
		// (touch/lift) move until lifted. In the editor there are no touches: a tap is the left mouse button and held
		// fingers the right one. On the phone the first finger is also the left mouse button, as Unity simulates it.
		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			foreach (KeyCode k in pending_press) if (held.Add(k)) down.Add(k);
			foreach (KeyCode k in pending_release) if (held.Remove(k)) up.Add(k);
			pending_press.Clear(); pending_release.Clear();
			last_mouse = mousePosition;
			mouseScrollDelta = new Vector2(0, pending_scroll);
			pending_scroll = 0;
			taps = taps.Where(t => t.phase == TouchPhase.Began).Select(t => { t.phase = TouchPhase.Ended; return t; }).ToList();
			if (pending_tap.HasValue)
			{
				taps.Add(new Touch { fingerId = 0, position = pending_tap.Value, phase = TouchPhase.Began, tapCount = 1 });
				pending_tap = null;
			}
			var next = new List<Touch>();
			if (pending_fingers != null)
				for (int i = 0; i < pending_fingers.Length; i++)
				{
					Vector2 p = pending_fingers[i];
					int old = held_touches.FindIndex(t => t.fingerId == i + 1 && t.phase != TouchPhase.Ended);
					if (old < 0) next.Add(new Touch { fingerId = i + 1, position = p, phase = TouchPhase.Began });
					else next.Add(new Touch { fingerId = i + 1, position = p, deltaPosition = p - held_touches[old].position, phase = p == held_touches[old].position ? TouchPhase.Stationary : TouchPhase.Moved });
				}
			else
				foreach (Touch t in held_touches)
					if (t.phase != TouchPhase.Ended)
						next.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = pending_lift ? TouchPhase.Ended : TouchPhase.Stationary });
			held_touches = next;
			pending_fingers = null;
			pending_lift = false;
			touch_list = Application.isEditor ? new List<Touch>() : taps.Concat(held_touches).ToList();
			var fingers = taps.Concat(held_touches).ToList();
			bool is_down = fingers.Any(t => t.phase != TouchPhase.Ended);
			right_held = Application.isEditor && held_touches.Any(t => t.phase != TouchPhase.Ended);
			bool left = Application.isEditor ? taps.Any(t => t.phase != TouchPhase.Ended) : is_down;
			mouse_down = left && !mouse_held;
			mouse_up = !left && mouse_held;
			mouse_held = left;
			if (fingers.Count > 0) mousePosition = new Vector3(fingers[fingers.Count - 1].position.x, fingers[fingers.Count - 1].position.y, 0);
			if (fingers.Any(t => t.phase == TouchPhase.Began)) last_mouse = mousePosition;
		}

		public static bool GetKey(string name) { return held.Contains(KeyOf(name)); }
		public static bool GetKeyDown(string name) { return down.Contains(KeyOf(name)); }
		public static bool GetKeyUp(string name) { return up.Contains(KeyOf(name)); }
		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool GetMouseButton(int b) { return b == 0 ? mouse_held : b == 1 && right_held; }
		/// <summary>
		/// GetMouseButtonDown(1) and GetMouseButtonUp(1) are always false here, though
		/// GetMouseButton(1) can be true in the editor. Unity reports presses and releases of the
		/// right button.
		/// </summary>
		public static bool GetMouseButtonDown(int b) { return b == 0 && mouse_down; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && mouse_up; }
		public static float GetAxis(string axis)
		{
			// Only Mouse X and Mouse Y are known here, as a tenth of the pointer's pixel movement
			// since the frame began. For example, a move from x 100 to x 130 gives 3. Every other
			// axis name, such as "Horizontal", gives 0 here. Unity reads axes set up in its input
			// settings and throws for names that are not set up.
			if (axis == "Mouse X") return (mousePosition.x - last_mouse.x) * 0.1f;
			if (axis == "Mouse Y") return (mousePosition.y - last_mouse.y) * 0.1f;
			return 0f;
		}
		public static int touchCount { get { return touch_list.Count; } }
		public static Touch[] touches { get { return touch_list.ToArray(); } }
		public static Touch GetTouch(int i) { return touch_list[i]; }
	}

	// The frame loop and the scene: what Unity's player does between the scripts.
	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> to_destroy = new List<Object>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static bool loading;
		internal static int pending_scene = -1;
		internal static bool quit;
		internal static Action<int> build_scene;
		static float fixed_acc;
		static List<Action> later = new List<Action>();
		internal static void Later(Action a) { later.Add(a); }

		// a fresh engine, as at the start of the player (tests start the player many times in one process)
		internal static void Reset()
		{
			objects.Clear(); to_destroy.Clear(); routines.Clear(); later.Clear();
			loading = false; pending_scene = -1; quit = false; fixed_acc = 0;
			Time.time = 0; Time.frameCount = 0; Time.timeScale = 1;
			Input.held.Clear(); Input.pending_press.Clear(); Input.pending_release.Clear(); Input.taps.Clear(); Input.held_touches.Clear(); Input.touch_list.Clear(); Input.pending_tap = null; Input.pending_fingers = null;
			Input.mouse_held = Input.mouse_down = Input.mouse_up = Input.right_held = Input.pending_lift = false;
			Input.pending_scroll = 0; Input.mousePosition = Vector3.zero;
			RenderSettings.Reset();
			Application.isEditor = false;
			PlayerPrefs.Reload();
			AndroidInAppPurchaseManager.Reset();
			Advertisements.Advertisement.ready = false;
		}

		internal static IEnumerable<T> Active<T>() where T : class
		{
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is T t && !c.destroyed && c.is_enabled) yield return t;
		}

		internal static GameObject GameObjectOf(Object o) { return o as GameObject ?? ((Component)o).gameObject; }

		internal static IEnumerable<GameObject> TreeOf(GameObject g, bool include_inactive)
		{
			if (!include_inactive && !g.activeInHierarchy) yield break;
			yield return g;
			foreach (Transform c in g.tr.children.ToArray())
				foreach (GameObject d in TreeOf(c.go, include_inactive)) yield return d;
		}

		// ---- reflection: messages ----
		static Dictionary<(Type, string), MethodInfo[]> method_cache = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Methods(Type t, string name)
		{
			if (method_cache.TryGetValue((t, name), out var ms)) return ms;
			var list = new List<MethodInfo>();
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (MethodInfo m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			return method_cache[(t, name)] = list.ToArray();
		}
		internal static MethodInfo FindMethod(Type t, string name, object value)
		{
			MethodInfo[] ms = Methods(t, name);
			if (value != null)
				foreach (MethodInfo m in ms) { var p = m.GetParameters(); if (p.Length == 1 && Fits(p[0].ParameterType, value)) return m; }
			foreach (MethodInfo m in ms) if (m.GetParameters().Length == 0) return m;
			foreach (MethodInfo m in ms) if (value == null) return m;
			return null;
		}
		static bool Fits(Type t, object v) { return t.IsInstanceOfType(v) || (t.IsPrimitive && v is IConvertible && v.GetType().IsPrimitive); }

		internal static object Invoke(Component c, MethodInfo m, object value)
		{
			try
			{
				var ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { value == null ? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) : (ps[0].ParameterType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, ps[0].ParameterType)) };
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (Exception e) { Report(e); }
			return null;
		}
		internal static void Report(Exception e)
		{
			Console.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}

		// calls a message on one component; IEnumerator results run as coroutines
		internal static bool Call(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, value);
			if (m == null) return false;
			object r = Invoke(c, m, value);
			if (r is IEnumerator e && c is MonoBehaviour mb) StartRoutine(mb, e, name);
			return true;
		}

		internal static bool Deliver(GameObject g, string name, object value)
		{
			bool got = false;
			foreach (Component c in g.components.ToArray())
				if (!c.destroyed && c is MonoBehaviour && c.go == g) got |= Call(c, name, value);
			return got;
		}

		// ---- life ----
		internal static void AwakeComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (!mb.awake_done) { mb.awake_done = true; Call(mb, "Awake", null); }
				if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable", null);
			}
		}

		internal static Dictionary<GameObject, bool> ActiveSnapshot(GameObject g)
		{
			var d = new Dictionary<GameObject, bool>();
			foreach (GameObject o in TreeOf(g, true)) d[o] = o.activeInHierarchy;
			return d;
		}
		internal static void ActivationChanged(GameObject g, Dictionary<GameObject, bool> before)
		{
			foreach (GameObject o in TreeOf(g, true))
			{
				bool was = before.TryGetValue(o, out bool b) && b, now = o.activeInHierarchy;
				if (was == now || !o.awoken) continue;
				foreach (Component c in o.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || c.destroyed) continue;
					if (now) AwakeComponent(mb);
					else
					{
						if (mb.enabled) Call(mb, "OnDisable", null);
						foreach (Coroutine r in routines) if (r.owner == mb) r.done = true;
					}
				}
			}
		}

		// called by the player once a scene is built: Awake and OnEnable, in the order the objects were made
		internal static void FinishLoad()
		{
			loading = false;
			foreach (GameObject g in objects.ToArray()) g.awoken = true;
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray()) if (!c.destroyed && g.activeInHierarchy) AwakeComponent(c);
		}

		// makes a built object a prefab: out of the scene, no messages
		internal static void MakePrefab(GameObject g)
		{
			foreach (GameObject o in TreeOf(g, true)) { o.is_prefab = true; objects.Remove(o); }
			if (g.tr.parent_tr != null) { g.tr.parent_tr.children.Remove(g.tr); g.tr.parent_tr = null; }
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				Object copy = original.ShallowCopy();
				copy.instance_id = Object.next_id++;
				copy.name = original.name + "(Clone)";
				if (copy is ICloneFixup f) f.AfterClone();
				return copy;
			}
			GameObject src = GameObjectOf(original);
			var map = new Dictionary<Object, Object>();
			var made = new List<GameObject>();
			GameObject root = CopyTree(src, null, map, made);
			root.name = src.name + "(Clone)";
			foreach (var kv in map) if (kv.Value is Component c) Remap(c, kv.Key, map);
			root.tr.localPosition = position ?? src.tr.position;
			root.tr.localRotation = rotation ?? src.tr.rotation;
			foreach (GameObject g in made) { g.awoken = !loading; objects.Add(g); }
			foreach (var kv in map) if (kv.Value is ICloneFixup f) f.AfterClone();
			if (!loading)
				foreach (GameObject g in made)
					if (g.activeInHierarchy) foreach (Component c in g.components.ToArray()) if (!c.destroyed && g.activeInHierarchy) AwakeComponent(c);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			var g = new GameObject(src.name, false);
			g.is_prefab = false;
			g.tag = src.tag; g.layer = src.layer; g.active_self = src.active_self;
			map[src] = g;
			g.components.Clear();
			foreach (Component c in src.components)
			{
				if (c.destroyed) continue;
				Component n;
				if (c.GetType().Assembly == typeof(Engine).Assembly) n = (Component)c.ShallowCopy();
				else n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.instance_id = Object.next_id++;
				n.go = g;
				if (n is MonoBehaviour mb) { mb.awake_done = false; mb.started = false; }
				if (n is Transform t) { t.children = new List<Transform>(); t.parent_tr = null; g.tr = t; }
				g.components.Add(n);
				map[c] = n;
			}
			made.Add(g);
			if (parent != null) { g.tr.parent_tr = parent; parent.children.Add(g.tr); }
			foreach (Transform ch in src.tr.children) CopyTree(ch.go, g.tr, map, made);
			return g;
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (Type b = t; b != null && b != typeof(Object) && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static void Remap(Component copy, Object src_obj, Dictionary<Object, Object> map)
		{
			var src = (Component)src_obj;
			bool engine_type = copy.GetType().Assembly == typeof(Engine).Assembly;
			foreach (FieldInfo f in Fields(copy.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Engine).Assembly && !engine_type) continue;
				if (!engine_type && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
				if (f.Name == "awake_done" || f.Name == "started" || f.Name == "destroyed" || f.Name == "instance_id") continue;
				if (engine_type && (f.Name == "go" || f.FieldType == typeof(List<Transform>) || f.Name == "parent_tr")) continue;
				object v = f.GetValue(src);
				f.SetValue(copy, CopyValue(v, map));
			}
		}
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Array a && !(v is string))
			{
				var na = (Array)a.Clone();
				for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(na.GetValue(i), map), i);
				return na;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) nl.Add(CopyValue(e, map));
				return nl;
			}
			return v;
		}

		// ---- destruction ----
		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (GameObject d in TreeOf(g, true).Reverse().ToArray())
				{
					bool was_active = d.activeInHierarchy;
					foreach (Component c in d.components.ToArray()) DestroyComponent(c, was_active);
					d.destroyed = true;
					objects.Remove(d);
				}
				if (g.tr.parent_tr != null) g.tr.parent_tr.children.Remove(g.tr);
			}
			else if (o is Component c) { if (!(c is Transform)) { DestroyComponent(c, c.go.activeInHierarchy); c.go.components.Remove(c); } }
			else o.destroyed = true;
		}
		static void DestroyComponent(Component c, bool was_active)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && c.go.awoken && mb.awake_done)
			{
				if (was_active && mb.enabled) Call(mb, "OnDisable", null);
				Call(mb, "OnDestroy", null);
			}
			foreach (Coroutine r in routines) if (r.owner == c) r.done = true;
			c.destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string method)
		{
			var r = new Coroutine { owner = owner, method = method };
			r.stack.Push(e);
			routines.Add(r);
			Step(r);
			return r;
		}
		static void Step(Coroutine r)
		{
			while (!r.done)
			{
				if (r.owner.destroyed || !r.owner.go.activeInHierarchy) { r.done = true; return; }
				IEnumerator e = r.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Report(ex); r.done = true; return; }
				if (!more) { r.stack.Pop(); if (r.stack.Count == 0) { r.done = true; return; } continue; }
				object y = e.Current;
				r.waiting = y;
				if (y is IEnumerator inner) { r.stack.Push(inner); continue; }
				if (y is WaitForSeconds w) r.wake_time = Time.time + w.seconds;
				r.wake_frame = Time.frameCount + 1;
				return;
			}
		}
		static bool Ready(Coroutine r, bool end_of_frame)
		{
			if (r.done) return false;
			object w = r.waiting;
			if (end_of_frame) return w is WaitForEndOfFrame;
			if (w is WaitForEndOfFrame) return false;
			if (w is Coroutine c) return c.done;
			if (w is WaitForSeconds) return Time.time >= r.wake_time;
			return Time.frameCount >= r.wake_frame;
		}
		static void RunRoutines(bool end_of_frame)
		{
			foreach (Coroutine r in routines.ToArray()) if (Ready(r, end_of_frame)) Step(r);
			routines.RemoveAll(r => r.done);
		}

		// ---- the frame ----
		static void ForEachBehaviour(Action<MonoBehaviour> a)
		{
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && !c.destroyed && mb.enabled && mb.awake_done && g.activeInHierarchy) a(mb);
		}

		internal static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (Action a in later.ToArray()) { later.Remove(a); try { a(); } catch (Exception e) { Report(e); } }
			ForEachBehaviour(mb => { if (!mb.started) { mb.started = true; Call(mb, "Start", null); } });
			fixed_acc += Time.deltaTime;
			float dt = Time.deltaTime;
			while (Time.fixedDeltaTime > 0 && fixed_acc >= Time.fixedDeltaTime)
			{
				fixed_acc -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				ForEachBehaviour(mb => { if (mb.started) Call(mb, "FixedUpdate", null); });
				try { Physics.EngineStep(); } catch (Exception e) { Report(e); }
			}
			Time.deltaTime = dt;
			ForEachBehaviour(mb => { if (mb.started) Call(mb, "Update", null); });
			foreach (IFrameUpdate u in Active<IFrameUpdate>().ToArray())
				try { u.FrameUpdate(); } catch (Exception e) { Report(e); }
			RunRoutines(false);
			ForEachBehaviour(mb => { if (mb.started) Call(mb, "LateUpdate", null); });
			RunRoutines(true);
			EndOfFrame();
		}

		internal static void EndOfFrame()
		{
			foreach (Object o in to_destroy.ToArray())
				if (o.destroy_at <= Time.time) { to_destroy.Remove(o); DestroyNow(o); }
			if (pending_scene >= 0)
			{
				int scene = pending_scene;
				pending_scene = -1;
				foreach (GameObject g in objects.ToArray()) if (g.tr.parent_tr == null && !g.kept) DestroyNow(g);
				Time.timeScale = 1f;
				Application.loadedLevel = scene;
				loading = true;
				build_scene(scene);
				FinishLoad();
				foreach (GameObject g in objects.ToArray()) if (g.activeInHierarchy) Deliver(g, "OnLevelWasLoaded", scene);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
