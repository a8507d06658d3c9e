// Stand-in for Firebase's realtime database (namespaces Firebase, Firebase.Database). Not Firebase's code: a small working
// replacement written from the calls of the game's firebase manager. The tree is kept as JSON in firebase_database.json in the
// player's data folder; ValueChanged answers come at the start of a later frame, on the main thread, as Firebase's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	public sealed class FirebaseApp
	{
		static readonly FirebaseApp default_app = new FirebaseApp();
		public static FirebaseApp DefaultInstance { get { return default_app; } }
	}
}

namespace Firebase.Database
{
	public sealed class FirebaseDatabase
	{
		// one database a data folder, in its file
		internal readonly string file;
		FirebaseDatabase(string f) { file = f; }

		/// <summary>
		/// The app argument is ignored and each call makes a new object over the same file, where
		/// Firebase keeps one instance per app; listeners are matched by file, not by object.
		/// </summary>
		public static FirebaseDatabase GetInstance(FirebaseApp app) { return new FirebaseDatabase(Path.Combine(Application.persistentDataPath, "firebase_database.json")); }
		public DatabaseReference RootReference { get { return new DatabaseReference(this, new string[0]); } }

		// ---- the tree: Dictionary<string, object> nodes; long, double, string, bool leaves ----
		internal Dictionary<string, object> Load()
		{
			if (!File.Exists(file)) return new Dictionary<string, object>();
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				return (Dictionary<string, object>)FromJson(doc.RootElement) ?? new Dictionary<string, object>();
		}
		static object FromJson(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) { object v = FromJson(p.Value); if (v != null) d[p.Name] = v; }
					return d.Count == 0 ? null : d;
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		internal object Get(string[] path)
		{
			object node = Load();
			foreach (string k in path)
			{
				var d = node as Dictionary<string, object>;
				if (d == null || !d.TryGetValue(k, out node)) return null;
			}
			return node;
		}

		// sets the value at path (null removes it and the parents it leaves empty) and writes the file
		internal void Set(string[] path, object value)
		{
			value = Normal(value);
			Dictionary<string, object> root = Load();
			if (path.Length == 0) root = value as Dictionary<string, object> ?? new Dictionary<string, object>();
			else Put(root, path, 0, value);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(root));
			Query.Changed(this, path);
		}
		static void Put(Dictionary<string, object> d, string[] path, int i, object value)
		{
			string k = path[i];
			if (i == path.Length - 1) { if (value == null) d.Remove(k); else d[k] = value; return; }
			var child = d.TryGetValue(k, out object c) ? c as Dictionary<string, object> : null;
			if (child == null) { if (value == null) return; d[k] = child = new Dictionary<string, object>(); }
			Put(child, path, i + 1, value);
			if (child.Count == 0) d.Remove(k);
		}
		static object Normal(object v)
		{
			if (v is System.Collections.IDictionary dict)
			{
				var d = new Dictionary<string, object>();
				foreach (System.Collections.DictionaryEntry e in dict) { object n = Normal(e.Value); if (n != null) d[e.Key.ToString()] = n; }
				return d.Count == 0 ? null : d;
			}
			if (v is int || v is long || v is short || v is byte || v is uint) return Convert.ToInt64(v);
			if (v is float || v is double) return Convert.ToDouble(v);
			if (v == null || v is string || v is bool) return v;
			throw new DatabaseException("Unable to encode the value " + v + " of type " + v.GetType());
		}

		// Firebase's order of values: null, false, true, numbers, strings, objects
		internal static int Compare(object a, object b)
		{
			int ra = Rank(a), rb = Rank(b);
			if (ra != rb) return ra.CompareTo(rb);
			if (ra == 3) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			if (ra == 4) return string.CompareOrdinal((string)a, (string)b);
			return 0;
		}
		static int Rank(object v)
		{
			if (v == null) return 0;
			if (v is bool b) return b ? 2 : 1;
			if (v is string) return 4;
			if (v is Dictionary<string, object>) return 5;
			return 3;
		}
	}

	public class DatabaseException : Exception { public DatabaseException(string m) : base(m) { } }

	public sealed class DatabaseError
	{
		public string Message { get; private set; }
		internal DatabaseError(string m) { Message = m; }
	}

	public sealed class ValueChangedEventArgs : EventArgs
	{
		public DatabaseError DatabaseError { get; private set; }
		public DataSnapshot Snapshot { get; private set; }
		internal ValueChangedEventArgs(DataSnapshot s, DatabaseError e) { Snapshot = s; DatabaseError = e; }
	}

	public class Query
	{
		internal FirebaseDatabase db;
		internal string[] path;
		internal string order_child;
		internal object equal_to;
		internal bool has_equal;

		internal Query(FirebaseDatabase d, string[] p) { db = d; path = p; }

		public Query OrderByChild(string child) { var q = new Query(db, path) { order_child = child, equal_to = equal_to, has_equal = has_equal }; return q; }
		/// <summary>
		/// Only a string can be compared here; Firebase also has EqualTo for double and bool
		/// values.
		/// </summary>
		public Query EqualTo(string value) { var q = new Query(db, path) { order_child = order_child, equal_to = value, has_equal = true }; return q; }

		// listeners: the value comes once on a later frame, then again after each change under the path, until removed
		static List<KeyValuePair<Query, EventHandler<ValueChangedEventArgs>>> listeners = new List<KeyValuePair<Query, EventHandler<ValueChangedEventArgs>>>();
		public event EventHandler<ValueChangedEventArgs> ValueChanged
		{
			add { var l = new KeyValuePair<Query, EventHandler<ValueChangedEventArgs>>(this, value); listeners.Add(l); Engine.Later(() => Fire(l)); }
			remove { int i = listeners.FindIndex(l => l.Key == this && l.Value == value); if (i >= 0) listeners.RemoveAt(i); }
		}
		static void Fire(KeyValuePair<Query, EventHandler<ValueChangedEventArgs>> l)
		{
			if (!listeners.Contains(l)) return;
			DataSnapshot s = null;
			DatabaseError error = null;
			try { s = l.Key.Snapshot(); }
			catch (Exception e) { error = new DatabaseError(e.Message); }
			l.Value(l.Key, new ValueChangedEventArgs(s, error));
		}
		internal static void Changed(FirebaseDatabase d, string[] changed)
		{
			foreach (var l in listeners.ToArray())
			{
				if (l.Key.db.file != d.file) continue;
				int n = Math.Min(changed.Length, l.Key.path.Length);
				if (changed.Take(n).SequenceEqual(l.Key.path.Take(n))) Engine.Later(() => Fire(l));
			}
		}

		internal DataSnapshot Snapshot()
		{
			object v = db.Get(path);
			string key = path.Length == 0 ? null : path[path.Length - 1];
			var d = v as Dictionary<string, object>;
			if (d == null || order_child == null) return new DataSnapshot(key, v, null);
			Func<string, object> by = k => d[k] is Dictionary<string, object> c && c.TryGetValue(order_child, out object o) ? o : null;
			List<string> keys = d.Keys.Where(k => !has_equal || FirebaseDatabase.Compare(by(k), equal_to) == 0).ToList();
			keys.Sort((a, b) => { int c = FirebaseDatabase.Compare(by(a), by(b)); return c != 0 ? c : string.CompareOrdinal(a, b); });
			var kept = keys.ToDictionary(k => k, k => d[k]);
			return new DataSnapshot(key, kept.Count == 0 ? null : kept, keys);
		}
	}

	public sealed class DatabaseReference : Query
	{
		internal DatabaseReference(FirebaseDatabase d, string[] p) : base(d, p) { }

		public DatabaseReference Child(string child_path)
		{
			// No key check: Firebase's Child throws on keys holding '.', '#', '$', '[' or ']',
			// while this stub accepts them.
			return new DatabaseReference(db, path.Concat(child_path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
		}

		public Task SetValueAsync(object value)
		{
			// The file is written and listeners queued before this returns an already finished
			// task; Firebase's task finishes later, once the write is committed.
			db.Set(path, value);
			return Task.CompletedTask;
		}

		// runs the handler on the calling thread with the value now stored; Success stores the new value, Abort leaves it
		public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction)
		{
			var data = new MutableData(db.Get(path));
			TransactionResult r = transaction(data);
			if (r.success) db.Set(path, data.Value);
			return Task.FromResult(Snapshot());
		}
	}

	public sealed class MutableData
	{
		public object Value { get; set; }
		internal MutableData(object v) { Value = v; }
	}

	public sealed class TransactionResult
	{
		internal bool success;
		/// <summary>
		/// The data argument is ignored, so the stored value is what the handler left in the
		/// MutableData it was given; Firebase commits the data passed to Success.
		/// </summary>
		public static TransactionResult Success(MutableData data) { return new TransactionResult { success = true }; }
		public static TransactionResult Abort() { return new TransactionResult(); }
	}

	public sealed class DataSnapshot
	{
		readonly string key;
		readonly object value;
		readonly List<string> order;
		internal DataSnapshot(string k, object v, List<string> o) { key = k; value = v; order = o; }

		public string Key { get { return key; } }
		public object Value { get { return value; } }
		public bool Exists { get { return value != null; } }
		public IEnumerable<DataSnapshot> Children
		{
			get
			{
				var d = value as Dictionary<string, object>;
				if (d == null) yield break;
				foreach (string k in order ?? d.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList()) yield return new DataSnapshot(k, d[k], null);
			}
		}
		public DataSnapshot Child(string child_path)
		{
			object v = value;
			string[] parts = child_path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string k in parts)
			{
				var d = v as Dictionary<string, object>;
				if (d == null || !d.TryGetValue(k, out v)) { v = null; break; }
			}
			return new DataSnapshot(parts.Length == 0 ? key : parts[parts.Length - 1], v, null);
		}
	}
}
