// Stand-in for Unity's engine (UnityEngine): rendering, textures, sound, animation, navigation. Not Unity's code; written from the game's calls.
// Nothing is drawn or heard: pictures are blank and clips are silent, but what the scripts set and read back is kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	// ---- rendering ----
	public class Shader : Object
	{
		static Dictionary<string, Shader> known = new Dictionary<string, Shader>();
		/// <summary>
		/// Any name yields a shader, made on its first request and reused after that. Unity's
		/// Shader.Find returns null for a name it does not know.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object, ICloneFixup
	{
		public Shader shader;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; colors["_Color"] = Color.white; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}
		void ICloneFixup.AfterClone() { colors = new Dictionary<string, Color>(colors); textures = new Dictionary<string, Texture>(textures); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string prop, Color c) { colors[prop] = c; }
		public Color GetColor(string prop) { return colors.TryGetValue(prop, out Color c) ? c : new Color(0, 0, 0, 0); }
		public void SetTexture(string prop, Texture t) { textures[prop] = t; }
		public Texture GetTexture(string prop) { return textures.TryGetValue(prop, out Texture t) ? t : null; }
	}

	public class Renderer : Component, ICloneFixup
	{
		bool own_enabled = true;
		Material shared;
		bool own_material;

		public bool enabled { get { return own_enabled; } set { own_enabled = value; } }
		internal override bool is_enabled { get { return own_enabled; } }

		public Material sharedMaterial { get { return shared; } set { shared = value; own_material = false; } }
		public Material material
		{
			get
			{
				if (!own_material)
				{
					shared = shared == null ? new Material(Shader.Find("Standard")) : new Material(shared);
					shared.name = (shared.name ?? "") + " (Instance)";
					own_material = true;
				}
				return shared;
			}
			set { shared = value; own_material = false; }
		}
		void ICloneFixup.AfterClone() { own_material = false; }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, Math.Max(0, value)); } }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds!");
			positions[index] = position;
		}
	}

	public class Mesh : Object, ICloneFixup
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		int[] tris = new int[0];
		public Bounds bounds { get; set; }

		public Mesh() { name = ""; }
		void ICloneFixup.AfterClone() { verts = (Vector3[])verts.Clone(); norms = (Vector3[])norms.Clone(); tris = (int[])tris.Clone(); }
		internal Mesh Copy()
		{
			var m = new Mesh { name = name, bounds = bounds };
			m.verts = (Vector3[])verts.Clone(); m.norms = (Vector3[])norms.Clone(); m.tris = (int[])tris.Clone();
			return m;
		}

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])(value ?? new int[0]).Clone(); } }
		public int vertexCount { get { return verts.Length; } }

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (Vector3 v in verts) b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			var n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				int a = tris[i], b = tris[i + 1], c = tris[i + 2];
				Vector3 f = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}

		public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
		/// <summary>
		/// mergeSubMeshes and each instance's subMeshIndex are ignored, and every triangle goes
		/// into one list. Unity keeps a separate submesh per instance when mergeSubMeshes is false,
		/// and takes only the given submesh of each mesh.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var v = new List<Vector3>(); var n = new List<Vector3>(); var t = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				Mesh m = ci.mesh;
				int start = v.Count;
				for (int i = 0; i < m.verts.Length; i++)
				{
					v.Add(useMatrices ? ci.transform.MultiplyPoint(m.verts[i]) : m.verts[i]);
					if (i < m.norms.Length) n.Add(useMatrices ? ci.transform.MultiplyVector(m.norms[i]).normalized : m.norms[i]); else n.Add(Vector3.zero);
				}
				foreach (int i in m.tris) t.Add(i + start);
			}
			verts = v.ToArray(); norms = n.ToArray(); tris = t.ToArray();
			RecalculateBounds();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component, ICloneFixup
	{
		Mesh shared;
		bool own_mesh;
		public Mesh sharedMesh { get { return shared; } set { shared = value; own_mesh = false; } }
		public Mesh mesh
		{
			get
			{
				if (shared == null) { shared = new Mesh(); own_mesh = true; }
				if (!own_mesh) { shared = shared.Copy(); shared.name = shared.name + " Instance"; own_mesh = true; }
				return shared;
			}
			set { shared = value; own_mesh = true; }
		}
		void ICloneFixup.AfterClone() { own_mesh = false; }
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public static class RenderSettings
	{
		public static Color fogColor;
		public static float fogDensity;
		public static Material skybox;
		static RenderSettings() { Reset(); }
		internal static void Reset()
		{
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			skybox = new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
		}
	}

	// legacy particles: the emitter holds its settings and counts the particles it has alive
	public class ParticleEmitter : Component, IFrameUpdate, ICloneFixup
	{
		bool own_enabled = true;
		public bool emit = true;
		public float minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		List<float> deaths = new List<float>();
		float carry;

		public bool enabled { get { return own_enabled; } set { own_enabled = value; } }
		internal override bool is_enabled { get { return own_enabled; } }
		public void Emit() { Emit((int)Math.Round(Random.Range(minEmission, maxEmission))); }
		public void Emit(int count) { for (int i = 0; i < count; i++) deaths.Add(Time.time + Random.Range(minEnergy, maxEnergy)); }

		void IFrameUpdate.FrameUpdate()
		{
			deaths.RemoveAll(d => d <= Time.time);
			if (!emit) { carry = 0; return; }
			carry += Random.Range(minEmission, maxEmission) * Time.deltaTime;
			int n = (int)carry;
			carry -= n;
			Emit(n);
		}
		void ICloneFixup.AfterClone() { deaths = new List<float>(); carry = 0; }
	}

	public class ParticleSystem : Component
	{
		bool playing, paused;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing && !paused; } }
		public void Play() { playing = true; paused = false; }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing) { playing = false; paused = true; } }
	}

	// ---- textures ----
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public class Texture2D : Texture, ICloneFixup
	{
		Color[] pixels;
		TextureFormat fmt;
		internal static Color screen_color = new Color(49f / 255f, 77f / 255f, 121f / 255f, 1f);

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width; h = height; fmt = format; name = "";
			pixels = new Color[width * height];
		}
		void ICloneFixup.AfterClone() { pixels = (Color[])pixels.Clone(); }

		public TextureFormat format { get { return fmt; } }

		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			pixels = (Color[])colors.Clone();
		}
		public bool Resize(int width, int height) { w = width; h = height; pixels = new Color[width * height]; return true; }
		/// <summary>
		/// Both Apply overloads are empty because GetPixels reads the pixel array directly. In
		/// Unity, Apply is what uploads SetPixel and SetPixels changes to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		// there is no picture on the screen: what is read is the camera's plain background
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int sw = (int)source.width, sh = (int)source.height;
			for (int y = 0; y < sh; y++)
				for (int x = 0; x < sw; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y;
					if (sx < 0 || sy < 0 || sx >= Screen.width || sy >= Screen.height) continue;
					SetPixel(destX + x, destY + y, screen_color);
				}
		}

		static byte B(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
		byte[] Bytes(int comp)
		{
			var data = new byte[w * h * comp];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color c = pixels[(h - 1 - y) * w + x];
					int i = (y * w + x) * comp;
					data[i] = B(c.r); data[i + 1] = B(c.g); data[i + 2] = B(c.b);
					if (comp == 4) data[i + 3] = B(c.a);
				}
			return data;
		}

		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality)
		{
			var ms = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WriteJpg(Bytes(3), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Mathf.Clamp(quality, 1, 100));
			return ms.ToArray();
		}
		public byte[] EncodeToPNG()
		{
			var ms = new MemoryStream();
			bool alpha = fmt != TextureFormat.RGB24;
			new StbImageWriteSharp.ImageWriter().WritePng(Bytes(alpha ? 4 : 3), w, h,
				alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
			return ms.ToArray();
		}

		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult img;
			try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (img == null || img.Data == null) return false;
			w = img.Width; h = img.Height;
			fmt = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlue ? TextureFormat.RGB24 : TextureFormat.RGBA32;
			pixels = new Color[w * h];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int i = (y * w + x) * 4;
					pixels[(h - 1 - y) * w + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
				}
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
		}
	}

	// ---- sound: silent clips that last their length ----
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour, IFrameUpdate, ICloneFixup
	{
		public AudioClip clip;
		public bool loop, mute, playOnAwake = true;
		public float pitch = 1f;
		float vol = 1f;
		bool playing, paused;
		float start_time, paused_at, one_shots_end = -1f;
		int last_frame = -10;

		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		float Elapsed { get { return (Time.time - start_time) * Math.Abs(pitch); } }
		bool ClipRunning
		{
			get
			{
				if (!playing || clip == null) return false;
				if (loop || pitch == 0f) return true;
				return Elapsed < clip.length;
			}
		}
		public bool isPlaying { get { return ClipRunning || Time.time < one_shots_end; } }
		public float time
		{
			get
			{
				if (paused) return paused_at;
				if (!ClipRunning) return 0f;
				return loop && clip.length > 0 ? Elapsed % clip.length : Elapsed;
			}
			set { if (paused) paused_at = value; else start_time = Time.time - (pitch == 0f ? 0f : value / Math.Abs(pitch)); }
		}

		public void Play() { playing = clip != null; paused = false; start_time = Time.time; }
		public void Stop() { playing = false; paused = false; one_shots_end = -1f; }
		public void Pause() { if (ClipRunning) { paused_at = time; paused = true; playing = false; } }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			float end = Time.time + (pitch == 0f ? 0f : clip.length / Math.Abs(pitch));
			if (end > one_shots_end) one_shots_end = end;
		}

		// playOnAwake: plays whenever the source becomes active (it did not run the frame before)
		void IFrameUpdate.FrameUpdate()
		{
			if (Time.frameCount - last_frame > 1 && playOnAwake && clip != null) Play();
			last_frame = Time.frameCount;
		}
		void ICloneFixup.AfterClone() { last_frame = -10; playing = false; paused = false; one_shots_end = -1f; }
	}

	// ---- animation ----
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	public class AnimationCurve
	{
		List<Keyframe> list = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys { get { return list.ToArray(); } set { list = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); } }
		public int length { get { return list.Count; } }
		public Keyframe this[int index] { get { return list[index]; } }

		public int AddKey(Keyframe key)
		{
			if (list.Any(k => k.time == key.time)) return -1;
			int i = 0;
			while (i < list.Count && list[i].time < key.time) i++;
			list.Insert(i, key);
			return i;
		}
		// a key added by time and value gets a smooth tangent from its neighbours
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i > 0 && i < list.Count - 1)
			{
				float s = (list[i + 1].value - list[i - 1].value) / (list[i + 1].time - list[i - 1].time);
				list[i] = new Keyframe(time, value, s, s);
			}
			return i;
		}

		public float Evaluate(float t)
		{
			if (list.Count == 0) return 0f;
			if (t <= list[0].time) return list[0].value;
			Keyframe last = list[list.Count - 1];
			if (t >= last.time) return last.value;
			int i = 1;
			while (list[i].time < t) i++;
			Keyframe a = list[i - 1], b = list[i];
			float dt = b.time - a.time;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}

	public class AnimationClip : Object
	{
		internal class Binding { public string path; public Type type; public string property; public AnimationCurve curve; }
		internal List<Binding> bindings = new List<Binding>();
		public bool legacy;
		public WrapMode wrapMode = WrapMode.Default;

		public AnimationClip() { name = ""; }
		public float length
		{
			get
			{
				float l = 0f;
				foreach (Binding b in bindings) if (b.curve.length > 0) l = Math.Max(l, b.curve[b.curve.length - 1].time);
				return l;
			}
		}
		public void ClearCurves() { bindings.Clear(); }
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
			if (curve != null) bindings.Add(new Binding { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
		}
	}

	// legacy Animation: playing clips write their curves into the transforms below the object each frame
	public class Animation : Behaviour, IFrameUpdate, ICloneFixup
	{
		internal class State { public string name; public AnimationClip clip; public float time, weight, target, fade_speed; public bool enabled; }
		List<State> states = new List<State>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;
		int last_frame = -10;

		State Get(string name) { return states.FirstOrDefault(s => s.name == name); }

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new State { name = newName, clip = clip });
		}

		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { State s = Get(name); return s != null && s.enabled; }

		public bool Play()
		{
			if (clip == null) return false;
			if (Get(clip.name) == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}
		public bool Play(string animation)
		{
			State s = Get(animation);
			if (s == null) return false;
			foreach (State o in states) if (o != s) Halt(o);
			if (!s.enabled) { s.enabled = true; s.time = 0f; }
			s.weight = 1f; s.target = 1f;
			return true;
		}
		public void CrossFade(string animation) { CrossFade(animation, 0.3f); }
		public void CrossFade(string animation, float fadeLength)
		{
			State s = Get(animation);
			if (s == null) return;
			if (fadeLength <= 0f) { Play(animation); return; }
			if (!s.enabled) { s.enabled = true; s.time = 0f; s.weight = 0f; }
			s.target = 1f; s.fade_speed = 1f / fadeLength;
			foreach (State o in states) if (o != s && o.enabled) { o.target = 0f; o.fade_speed = 1f / fadeLength; }
		}
		public void Stop() { foreach (State s in states) Halt(s); }
		public void Stop(string name) { State s = Get(name); if (s != null) Halt(s); }
		static void Halt(State s) { s.enabled = false; s.time = 0f; s.weight = 0f; s.target = 0f; }

		WrapMode ModeOf(State s)
		{
			if (s.clip.wrapMode != WrapMode.Default) return s.clip.wrapMode;
			return wrapMode != WrapMode.Default ? wrapMode : WrapMode.Once;
		}

		void IFrameUpdate.FrameUpdate()
		{
			if (Time.frameCount - last_frame > 1 && playAutomatically && clip != null && !isPlaying) Play();
			last_frame = Time.frameCount;
			var sums = new Dictionary<(string, string), (float sum, float w)>();
			var order = new List<(string, string)>();
			foreach (State s in states.ToArray())
			{
				if (!s.enabled) continue;
				s.time += Time.deltaTime;
				if (s.weight != s.target) s.weight = Mathf.MoveTowards(s.weight, s.target, s.fade_speed * Time.deltaTime);
				float len = s.clip.length, t = s.time;
				WrapMode mode = ModeOf(s);
				bool ended = false;
				if (mode == WrapMode.Loop) t = len > 0 ? t % len : 0f;
				else if (mode == WrapMode.PingPong) { if (len > 0) { t %= 2 * len; if (t > len) t = 2 * len - t; } else t = 0f; }
				else if (t >= len) { t = len; ended = mode != WrapMode.ClampForever; }
				float weight = s.weight;
				if (weight <= 0f && s.target <= 0f) { Halt(s); continue; }
				foreach (AnimationClip.Binding b in s.clip.bindings)
				{
					var key = (b.path, b.property);
					if (!sums.TryGetValue(key, out var v)) { v = (0f, 0f); order.Add(key); }
					sums[key] = (v.sum + b.curve.Evaluate(t) * weight, v.w + weight);
				}
				if (ended) Halt(s);
			}
			foreach (var key in order)
			{
				var v = sums[key];
				if (v.w > 0f) Write(key.Item1, key.Item2, v.sum / v.w);
			}
		}

		/// <summary>
		/// Only local position, scale, Euler angles and rotation of a transform are written here. A
		/// binding's type is ignored, and curves for any other property are dropped. Unity's legacy
		/// Animation can drive float properties of other components too.
		/// </summary>
		void Write(string path, string property, float value)
		{
			Transform t = transform.Find(path ?? "");
			if (t == null) return;
			int dot = property.LastIndexOf('.');
			if (dot < 0) return;
			string prop = property.Substring(0, dot), c = property.Substring(dot + 1);
			switch (prop)
			{
				case "localPosition": case "m_LocalPosition": t.localPosition = Set(t.localPosition, c, value); break;
				case "localScale": case "m_LocalScale": t.localScale = Set(t.localScale, c, value); break;
				case "localEulerAngles": case "localEulerAnglesRaw": case "localEulerAnglesBaked": t.localEulerAngles = Set(t.localEulerAngles, c, value); break;
				case "localRotation": case "m_LocalRotation":
					Quaternion q = t.localRotation;
					if (c == "x") q.x = value; else if (c == "y") q.y = value; else if (c == "z") q.z = value; else if (c == "w") q.w = value;
					t.localRotation = q.normalized;
					break;
			}
		}
		static Vector3 Set(Vector3 v, string c, float value)
		{
			if (c == "x") v.x = value; else if (c == "y") v.y = value; else if (c == "z") v.z = value;
			return v;
		}

		void ICloneFixup.AfterClone()
		{
			states = states.Select(s => new State { name = s.name, clip = s.clip, time = s.time, weight = s.weight, target = s.target, fade_speed = s.fade_speed, enabled = s.enabled }).ToList();
			last_frame = -10;
		}
	}

	public class Animator : Behaviour, ICloneFixup
	{
		/// <summary>
		/// Parameters are only stored under whatever name is given, and no controller reads them to
		/// change state. In Unity these values drive the controller's transitions, and setting or
		/// getting a name the controller lacks logs a warning.
		/// </summary>
		Dictionary<string, object> values = new Dictionary<string, object>();
		T Get<T>(string name) { return values.TryGetValue(name, out object v) && v is T t ? t : default(T); }
		public void SetBool(string name, bool value) { values[name] = value; }
		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		void ICloneFixup.AfterClone() { values = new Dictionary<string, object>(values); }
	}
}

namespace UnityEngine.AI
{
	// walks straight over the XZ plane toward its destination (no navigation mesh to route around)
	public class NavMeshAgent : Behaviour, IFrameUpdate
	{
		public float speed = 3.5f, angularSpeed = 120f, stoppingDistance;
		public bool updatePosition = true, updateRotation = true, isStopped;
		Vector3 dest, vel;
		bool has_path;

		public Vector3 destination { get { return has_path ? dest : transform.position; } set { SetDestination(value); } }
		public Vector3 velocity { get { return vel; } set { vel = value; } }
		public float remainingDistance
		{
			get
			{
				if (!has_path) return 0f;
				Vector3 d = dest - transform.position; d.y = 0f;
				return d.magnitude;
			}
		}
		/// <summary>
		/// A destination is always accepted and true is always returned. Unity returns false when
		/// no path can be requested, for example when the agent is not on a navigation mesh.
		/// </summary>
		public bool SetDestination(Vector3 target) { dest = target; has_path = true; return true; }
		public void Stop() { isStopped = true; }

		void IFrameUpdate.FrameUpdate()
		{
			if (!has_path || isStopped) { vel = Vector3.zero; return; }
			Vector3 pos = transform.position;
			Vector3 d = dest - pos; d.y = 0f;
			float left = d.magnitude - stoppingDistance;
			if (left <= 0.001f) { vel = Vector3.zero; return; }
			Vector3 dir = d / d.magnitude;
			vel = dir * speed;
			float dt = Time.deltaTime;
			if (updatePosition) transform.position = pos + dir * Math.Min(speed * dt, left);
			if (updateRotation)
			{
				Vector3 f = transform.forward;
				float have = Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, want = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
				float diff = ((want - have) % 360f + 540f) % 360f - 180f;
				float step = angularSpeed * dt;
				float yaw = have + (Math.Abs(diff) <= step ? diff : Math.Sign(diff) * step);
				transform.rotation = Quaternion.Euler(0f, yaw, 0f);
			}
		}
	}
}

// Stand-in for the community script TextureScale (Unify wiki): rescales a texture's pixels.
public static class TextureScale
{
	public static void Bilinear(UnityEngine.Texture2D tex, int newWidth, int newHeight) { Scale(tex, newWidth, newHeight, true); }
	public static void Point(UnityEngine.Texture2D tex, int newWidth, int newHeight) { Scale(tex, newWidth, newHeight, false); }

	static void Scale(UnityEngine.Texture2D tex, int newWidth, int newHeight, bool bilinear)
	{
		UnityEngine.Color[] src = tex.GetPixels();
		int w = tex.width, h = tex.height;
		var dst = new UnityEngine.Color[newWidth * newHeight];
		float rx = w > 1 && newWidth > 1 ? (w - 1f) / (newWidth - 1f) : 0f, ry = h > 1 && newHeight > 1 ? (h - 1f) / (newHeight - 1f) : 0f;
		if (!bilinear) { rx = (float)w / newWidth; ry = (float)h / newHeight; }
		for (int y = 0; y < newHeight; y++)
			for (int x = 0; x < newWidth; x++)
			{
				if (w == 0 || h == 0) continue;
				if (!bilinear) { dst[y * newWidth + x] = src[Math.Min((int)(y * ry), h - 1) * w + Math.Min((int)(x * rx), w - 1)]; continue; }
				float fx = x * rx, fy = y * ry;
				int x0 = (int)fx, y0 = (int)fy, x1 = Math.Min(x0 + 1, w - 1), y1 = Math.Min(y0 + 1, h - 1);
				float tx = fx - x0, ty = fy - y0;
				UnityEngine.Color a = Mix(src[y0 * w + x0], src[y0 * w + x1], tx), b = Mix(src[y1 * w + x0], src[y1 * w + x1], tx);
				dst[y * newWidth + x] = Mix(a, b, ty);
			}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}
	static UnityEngine.Color Mix(UnityEngine.Color a, UnityEngine.Color b, float t) { return a + (b - a) * t; }
}
