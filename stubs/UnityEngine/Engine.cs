// Stand-in for the Unity engine: the loop (messages, coroutines, Destroy, Instantiate, scene loads) and Time, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		public static float FrameStep = 0.02f;
		public static event Action<string> Logged;
		internal static void Raise(string s) { Logged?.Invoke(s); }

		internal static List<GameObject> all = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> doomed = new List<Object>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static string pendingScene;
		static List<MonoBehaviour> deferred; // Awake waits until a scene builder has set the fields
		static bool swept;
		static double now; // game time, kept in double so that waits don't drift
		static int frame;
		public static bool Quitting { get; internal set; } // Application.Quit: the start ends after this frame

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static GameObject Prefab(string name) { return new GameObject(name, true); }

		public static GameObject Find(string name)
		{
			foreach (var g in SceneObjects())
				if (g.activeInHierarchy && g.name == name) return g;
			return null;
		}

		public static IEnumerable<GameObject> SceneObjects() { return all.Where(g => !g.destroyed && !g.IsAsset).ToList(); }

		public static void Frame()
		{
			LoadPending();
			frame++;
			// deltaTime is a fixed step of FrameStep scaled by timeScale, so every frame advances
			// game time by the same amount; Unity instead measures the real time since the
			// previous frame and then scales it.
			Time.deltaTime = FrameStep * Time.timeScale;
			now += Time.deltaTime;
			Time.time = (float)now;
			var live = behaviours.ToArray();
			foreach (var b in live) if (!b.started && Runs(b)) { b.started = true; Send(b, "Start"); }
			foreach (var b in live) if (b.started && Runs(b)) Send(b, "Update");
			foreach (var c in coroutines.ToArray()) if (!c.done && c.frame != frame && Ready(c)) Step(c);
			coroutines.RemoveAll(c => c.done);
			var due = doomed.ToArray();
			doomed.Clear();
			foreach (var d in due) DestroyNow(d);
			LoadPending();
			if (swept) { all.RemoveAll(g => g.destroyed); behaviours.RemoveAll(b => b.destroyed); swept = false; }
			Input.EndFrame();
		}

		public static void Run(float gameSeconds)
		{
			// A paused frame counts as one frame step, so a run ends even while the game is paused.
			double left = gameSeconds;
			do
			{
				Frame();
				left -= Time.timeScale > 0 ? Time.deltaTime : FrameStep;
			} while (left > 1e-4 && !Quitting);
		}

		public static void Reset()
		{
			foreach (var g in all.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			all.Clear(); behaviours.Clear(); coroutines.Clear(); doomed.Clear();
			pendingScene = null; deferred = null;
			Input.Clear();
			hovered.Clear();
			Quitting = false;
			Resources.Unload();
			Time.time = Time.deltaTime = 0;
			now = 0;
			Time.timeScale = 1;
			Random.rng = new System.Random(0); // each test plays the same game
		}

		// --- scene loads ---
		internal static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered"); return; }
			pendingScene = name;
		}
		static void LoadPending()
		{
			while (pendingScene != null)
			{
				var name = pendingScene;
				pendingScene = null;
				foreach (var g in SceneObjects().ToArray()) if (g.transform.parent == null && !g.keep) DestroyNow(g);
				deferred = new List<MonoBehaviour>();
				try { scenes[name](); }
				catch (Exception e) { Debug.LogException(e); }
				var wake = deferred;
				deferred = null;
				foreach (var b in wake) Wake(b);
			}
		}
		internal static void KeepOnLoad(Object o)
		{
			var g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.keep = true;
		}

		// --- messages ---
		internal static bool Live(GameObject g) { return !g.destroyed && g.activeInHierarchy && !g.IsAsset; }
		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && Live(b.gameObject); }

		internal static void Added(MonoBehaviour b)
		{
			behaviours.Add(b);
			if (Live(b.gameObject)) Wake(b);
		}
		// Awake once, when the object is first active; during a scene load only after the builder has set the fields
		static void Wake(MonoBehaviour b)
		{
			if (deferred != null) { deferred.Add(b); return; }
			if (b.destroyed || b.awoken || !Live(b.gameObject)) return;
			b.awoken = true;
			// Only Awake is sent here. Unity sends OnEnable right after Awake, and again each time
			// the behaviour or its object becomes active, but no OnEnable follows at this point.
			Send(b, "Awake");
		}
		internal static void ActiveChanged(GameObject g, bool before)
		{
			bool now = Live(g);
			if (before == now) return;
			if (now) foreach (var b in g.GetComponentsInChildren<MonoBehaviour>(false)) Wake(b);
			else foreach (var c in coroutines) if (!Live(c.owner.gameObject)) c.done = true;
		}

		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static MethodInfo FindMethod(Type t, string name)
		{
			string key = t.FullName + ":" + name;
			if (methods.TryGetValue(key, out var m)) return m;
			for (var ty = t; ty != null && m == null; ty = ty.BaseType)
				m = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[key] = m;
		}
		static void Send(MonoBehaviour b, string name) { Call(b, name, null); }
		internal static void Call(MonoBehaviour b, string name, object arg)
		{
			var m = FindMethod(b.GetType(), name);
			if (m == null) return;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try
			{
				var r = m.Invoke(b, args);
				if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator)) StartCoroutine(b, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		// --- coroutines ---
		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			var c = new Coroutine { owner = b, routine = routine };
			c.stack.Push(routine);
			if (!Live(b.gameObject))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				c.done = true;
				return c;
			}
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}
		internal static void StopCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			foreach (var c in coroutines) if (c.owner == b && c.routine == routine) c.done = true;
		}
		static bool Ready(Coroutine c)
		{
			if (c.owner.destroyed || !Live(c.owner.gameObject)) { c.done = true; return false; }
			switch (c.wait)
			{
				case WaitForSeconds w: return now >= c.until - 1e-6;
				case WaitWhile w: return !w.predicate();
				case Coroutine inner: return inner.done;
				default: return true;
			}
		}
		static void Step(Coroutine c)
		{
			c.frame = frame; // a coroutine goes on at most once a frame
			while (true)
			{
				bool more;
				var top = c.stack.Peek();
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
				c.wait = y;
				if (y is WaitForSeconds w) c.until = now + w.seconds;
				if ((y is WaitWhile || y is Coroutine) && Ready(c)) continue;
				return;
			}
		}
		// a coroutine that waits for this one goes on in the same frame
		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (var w in coroutines.ToArray()) if (w.wait == c && !w.done && Ready(w)) Step(w);
		}

		// --- Destroy ---
		internal static void QueueDestroy(Object o)
		{
			if ((object)o != null && !o.destroyed) doomed.Add(o);
		}
		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is Transform t) o = t.gameObject;
			if (o is GameObject g)
			{
				foreach (var ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
				foreach (var c in g.components.ToArray()) if (c is not Transform) DestroyNow(c);
				g.destroyed = g.transform.destroyed = swept = true;
				var p = g.transform.parent;
				if (p != null) p.children.Remove(g.transform);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour b)
				{
					// OnDestroy goes straight to a behaviour that was awoken. Unity first sends
					// OnDisable to an enabled, active behaviour and then OnDestroy, but this stub
					// sends no OnDisable.
					if (b.awoken) Send(b, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		// --- Instantiate ---
		internal static Object Clone(Object original, Transform parent, Vector3? position)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = CopyTree(src, map);
			copy.name = src.name + "(Clone)";
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position != null) copy.transform.position = position.Value;
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && pair.Key is not Transform) CopyFields(from, (Component)pair.Value, map);
			if (Live(copy))
				foreach (var b in copy.GetComponentsInChildren<MonoBehaviour>(false)) Wake(b);
			return (Object)map[original];
		}
		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag };
			g._active = src._active;
			map[src] = g;
			if (src.transform is RectTransform) g.AddComponent<RectTransform>();
			var t = g.transform;
			map[src.transform] = t;
			CopyFields(src.transform, t, map);
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				map[c] = n;
				if (n is MonoBehaviour mb) behaviours.Add(mb);
			}
			foreach (var ch in src.transform.children)
			{
				var cg = CopyTree(ch.gameObject, map);
				cg.transform._parent = t;
				t.children.Add(cg.transform);
			}
			return g;
		}
		// Unity copies what it serialises: the public fields of the scripts; the engine's own
		// components keep all their state. References into the copied hierarchy point at the copies.
		static Dictionary<Type, FieldInfo[]> copied = new Dictionary<Type, FieldInfo[]>();
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			var type = from.GetType();
			if (!copied.TryGetValue(type, out var fields))
			{
				bool engine = type.Assembly == typeof(Engine).Assembly;
				var l = new List<FieldInfo>();
				// Private fields marked with SerializeField are left out of a script's copy here,
				// while Unity's Instantiate copies them along with the public ones.
				for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (engine || (f.IsPublic && Serialised(f.FieldType)))) l.Add(f);
				copied[type] = fields = l.ToArray();
			}
			foreach (var f in fields) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}
		static bool Serialised(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialised(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialised(t.GetGenericArguments()[0]);
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				map[v] = nl;
				foreach (var x in l) nl.Add(CopyValue(x, map));
				return nl;
			}
			var t = v.GetType();
			if (t.Assembly == typeof(Engine).Assembly || ((t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly)) return CopyPlain(v, map);
			return v;
		}
		static object CopyPlain(object v, Dictionary<object, object> map)
		{
			var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			map[v] = n;
			for (var t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(n, CopyValue(f.GetValue(v), map));
			return n;
		}
	}

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1;
	}

	public static class Debug
	{
		static void Write(string s)
		{
			Console.Out.WriteLine(s);
			Engine.Raise(s);
		}
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception e) { Write(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;
		internal double until;
		internal int frame;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
	}
	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitWhile
	{
		internal Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
	}
}
