// Stands in for the Unity engine's player loop: frames on simulated time, object lifecycle, coroutines, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		/// <summary>
		/// Each frame moves the simulated clock by exactly this step, so Run(1) plays 20 frames,
		/// whereas Unity's clock follows real frame durations.
		/// </summary>
		public const float Step = 0.05f;
		/// <summary>
		/// Number of elements given to each generated one-dimensional array or list of engine
		/// objects; other element types get empty ones, and Unity itself leaves unassigned
		/// serialized arrays empty.
		/// </summary>
		public static int ArrayLength = 4;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
		static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
		static List<Action> nextFrame = new List<Action>();
		static LoopContext context = new LoopContext();
		static List<Component> building;
		static int pendingLevel = -1;
		static bool quit;
		internal static int frameCount;
		internal static double now;
		internal static int loadedLevel = -1;
		internal static string loadedLevelName = "";

		public static bool HasQuit => quit;

		public static void AddScene(string name, int buildIndex, Action build) { scenes[buildIndex] = (name, build); }

		/// <summary>
		/// Random draws then come from System.Random rather than Unity's own generator, so a seed
		/// gives other sequences than in Unity.
		/// </summary>
		public static void Seed(int seed) { Random.rng = new System.Random(seed); }

		public static void NextFrame(Action action) { lock (nextFrame) nextFrame.Add(action); }

		public static Component Find(Type type)
		{
			foreach (var g in objects)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (var c in g.comps)
						if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public static T Find<T>() where T : Component => (T)Find(typeof(T));

		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / Step);
			for (int i = 0; i < n && !quit; i++) Frame();
		}

		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			int n = (int)Math.Round(seconds / Step);
			for (int i = 0; i < n && !quit; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		public static void Frame()
		{
			Install();
			context.Pace();
			frameCount++;
			now = frameCount * (double)Step;
			foreach (var b in behaviours.ToArray())
				if (b.onState && !b.started && !b.destroyed) { b.started = true; Call(b, b.msgs.Start); }
			foreach (var b in behaviours.ToArray())
				if (b.onState && b.started && b.msgs.Update != null && !b.destroyed) Call(b, b.msgs.Update);
			List<Action> actions;
			lock (nextFrame) { actions = nextFrame; nextFrame = new List<Action>(); }
			foreach (var a in actions) Guard(a);
			context.RunPending();
			foreach (var c in running.ToArray())
				if (!c.done && c.waitingFor == null && !c.endOfFrame && frameCount >= c.resumeFrame && now >= c.resumeAt - 1e-6) Resume(c);
			foreach (var b in behaviours.ToArray())
				if (b.onState && b.started && b.msgs.LateUpdate != null && !b.destroyed) Call(b, b.msgs.LateUpdate);
			foreach (var c in running.ToArray())
				if (!c.done && c.endOfFrame) { c.endOfFrame = false; Resume(c); }
			running.RemoveAll(c => c.done);
			foreach (var d in destroys.ToArray())
				if (d.at <= now + 1e-6) { destroys.Remove(d); DestroyNow(d.obj); }
			if (pendingLevel >= 0) { int level = pendingLevel; pendingLevel = -1; LoadScene(level); }
		}

		public static void LoadScene(int buildIndex)
		{
			Install();
			if (!scenes.TryGetValue(buildIndex, out var scene)) { Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded"); return; }
			foreach (var g in objects.ToArray())
				if (g.tr.parentT == null && !g.keep && !g.destroyed) DestroyNow(g);
			var made = building = new List<Component>();
			try { scene.build?.Invoke(); }
			finally { building = null; }
			Fill(made);
			loadedLevel = buildIndex;
			loadedLevelName = scene.name;
			foreach (var c in made)
				if (c is Behaviour b) Sync(b);
			foreach (var b in behaviours.ToArray())
				if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy && b.msgs.OnLevelWasLoaded != null)
					Call(b, b.msgs.OnLevelWasLoaded, buildIndex);
		}

		public static void Reset()
		{
			Install();
			foreach (var g in objects.ToArray())
				if (g.tr.parentT == null && !g.destroyed) DestroyNow(g);
			objects.Clear();
			behaviours.Clear();
			running.Clear();
			destroys.Clear();
			scenes.Clear();
			lock (nextFrame) nextFrame.Clear();
			context = new LoopContext(); // a stopped game's requests still in flight finish on the old one
			Install();
			building = null;
			pendingLevel = -1;
			quit = false;
			frameCount = 0;
			now = 0;
			loadedLevel = -1;
			loadedLevelName = "";
			PlayerPrefs.Drop();
			Input.mousePosition = default;
			Resources.Drop();
			Advertisements.Advertisement.Reset();
		}

		// ---- application hooks ----
		internal static void RequestLoad(int index) { pendingLevel = index; }
		internal static int SceneIndex(string name)
		{
			foreach (var s in scenes) if (s.Value.name == name) return s.Key;
			return -1;
		}
		internal static void Quit()
		{
			if (quit) return;
			quit = true;
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.awoken && b.msgs.OnApplicationQuit != null) Call(b, b.msgs.OnApplicationQuit);
			PlayerPrefs.Save();
		}

		static void Install()
		{
			if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
		}

		// ---- objects and lifecycle ----
		internal static void Register(GameObject g) { objects.Add(g); }

		internal static Component AddComponent(GameObject g, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return g.tr;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.comps.Add(c);
			if (c is Behaviour b)
			{
				b.msgs = Messages.Of(type);
				behaviours.Add(b);
			}
			if (building != null) building.Add(c);
			else if (c is Behaviour b2 && !g.asset) Sync(b2);
			return c;
		}

		internal static void SyncTree(GameObject g)
		{
			if (building != null || g.asset) return;
			foreach (var c in g.comps.ToArray())
				if (c is Behaviour b) Sync(b);
			foreach (var ch in g.tr.children.ToArray()) SyncTree(ch.go);
		}

		internal static void Sync(Behaviour b)
		{
			if (building != null || b.destroyed || b.go.asset) return;
			bool active = b.go.activeInHierarchy;
			if (active && !b.awoken)
			{
				b.awoken = true;
				Call(b, b.msgs.Awake);
				if (b.destroyed) return;
				active = b.go.activeInHierarchy;
			}
			if (!active && b is MonoBehaviour mb) StopCoroutines(mb, c => true);
			bool want = active && b.enabled && b.awoken;
			if (want == b.onState) return;
			b.onState = want;
			Call(b, want ? b.msgs.OnEnable : b.msgs.OnDisable);
		}

		internal static void Keep(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.go;
			if (g != null) g.tr.root.go.keep = true;
		}

		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			destroys.Add((obj, now + Math.Max(0, t)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject g)
			{
				foreach (var ch in g.tr.children.ToArray()) DestroyNow(ch.go);
				foreach (var c in g.comps.ToArray()) DestroyComponent(c);
				g.destroyed = true;
				g.tr.Attach(null);
				objects.Remove(g);
			}
			else if (obj is Transform t) DestroyNow(t.go);
			else if (obj is Component c) { DestroyComponent(c); c.go.comps.Remove(c); }
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Behaviour b)
			{
				if (b.onState) { b.onState = false; Call(b, b.msgs.OnDisable); }
				if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
				if (b.awoken) Call(b, b.msgs.OnDestroy);
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		internal static Object[] FindAll(Type type, bool activeOnly)
		{
			var list = new List<Object>();
			foreach (var g in objects.ToArray())
			{
				if (g.destroyed || (activeOnly && !g.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(g)) list.Add(g);
				foreach (var c in g.comps)
					if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			var a = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
			return (Object[])a;
		}

		// ---- messages ----
		internal sealed class Messages
		{
			static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded, OnApplicationQuit;
			public static Messages Of(Type t)
			{
				if (cache.TryGetValue(t, out var m)) return m;
				m = new Messages
				{
					Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
					Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0), OnDisable = FindMethod(t, "OnDisable", 0),
					OnDestroy = FindMethod(t, "OnDestroy", 0), OnLevelWasLoaded = FindMethod(t, "OnLevelWasLoaded", 1),
					OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
				};
				return cache[t] = m;
			}
		}

		internal static MethodInfo FindMethod(Type t, string name, int args)
		{
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition) return m;
			return null;
		}

		static void Call(object target, MethodInfo m, params object[] args)
		{
			if (m == null) return;
			try
			{
				var r = m.Invoke(target, args.Length == 0 ? null : args);
				if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
			if (owner.destroyed || owner.go.asset || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			running.Add(c);
			Resume(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (var c in running)
				if (!c.done && c.owner == (object)owner && match(c)) c.done = true;
		}

		static void Resume(Coroutine c)
		{
			while (true)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (c.done) return;
				if (!more) { Finish(c); return; }
				var y = c.routine.Current;
				if (y is IEnumerator nested && c.owner.go.activeInHierarchy) y = StartCoroutine(c.owner, nested, null);
				if (y is Coroutine child)
				{
					if (child.done) continue;
					c.waitingFor = child;
					(child.waiters ??= new List<Coroutine>()).Add(c);
					return;
				}
				c.resumeFrame = frameCount + 1;
				c.resumeAt = y is WaitForSeconds w ? now + w.seconds : 0;
				c.endOfFrame = y is WaitForEndOfFrame;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			if (c.waiters == null) return;
			foreach (var w in c.waiters)
				if (!w.done && w.waitingFor == c) { w.waitingFor = null; Resume(w); }
		}

		// ---- scene build: filling serializable fields ----
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> allFields = new Dictionary<Type, FieldInfo[]>();

		static bool EngineBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

		static FieldInfo[] Fields(Type type, bool serializedOnly)
		{
			var cache = serializedOnly ? serialized : allFields;
			if (cache.TryGetValue(type, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && !EngineBase(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (t == typeof(Transform) && (f.Name == "parentT" || f.Name == "children")) continue;
					if (serializedOnly && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
					list.Add(f);
				}
			if (!serializedOnly && typeof(Behaviour).IsAssignableFrom(type))
				list.Add(typeof(Behaviour).GetField("_enabled", BindingFlags.Instance | BindingFlags.NonPublic));
			return cache[type] = list.ToArray();
		}

		static bool IsObject(Type t) => typeof(Object).IsAssignableFrom(t);
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static bool IsSerializableClass(Type t) =>
			t.IsClass && !t.IsAbstract && !IsObject(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsSerializable
			&& t.Assembly != typeof(object).Assembly && !t.IsGenericTypeDefinition;

		// A component field gets the builder's object of that exact type, else one made earlier by this fill (game types only:
		// UI fields stay distinct), else a new GameObject named after the field, child of the owner; chains stop at depth 4.
		sealed class Filling
		{
			public Component[] scene;
			public List<Component> made;
			public readonly Queue<(Component c, int gen)> queue = new Queue<(Component, int)>();
			public readonly Dictionary<Type, Component> byType = new Dictionary<Type, Component>();
		}

		/// <summary>
		/// Unlike Unity, where a scene's unassigned reference fields stay null, each null
		/// serialized field of a built component gets a value: strings become empty, a GameObject
		/// field becomes a new child named after the field, and a component field is shared or made
		/// fresh, with the fresh one's own fields filled in turn; for example a null field named
		/// label of a game type gets a child GameObject label that holds a new component of that
		/// type.
		/// </summary>
		static void Fill(List<Component> made)
		{
			var f = new Filling { scene = made.ToArray(), made = made };
			foreach (var c in made) f.queue.Enqueue((c, 0));
			while (f.queue.Count > 0)
			{
				var (c, gen) = f.queue.Dequeue();
				if (!c.destroyed) FillObject(c, c.go, f, 0, gen);
			}
		}

		static void FillObject(object target, GameObject owner, Filling fill, int depth, int gen)
		{
			foreach (var f in Fields(target.GetType(), true))
				if (f.GetValue(target) == null)
				{
					var v = MakeValue(f.FieldType, f.Name, owner, fill, depth, gen, true);
					if (v != null) f.SetValue(target, v);
				}
		}

		static object MakeValue(Type t, string name, GameObject owner, Filling fill, int depth, int gen, bool shared)
		{
			if (t == typeof(string)) return "";
			if (t == typeof(GameObject)) return NewChild(name, owner);
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract) return null;
				bool gameType = t.Assembly != typeof(Object).Assembly;
				if (shared)
				{
					foreach (var c in fill.scene) if (c.GetType() == t && !c.destroyed) return c;
					if (gameType && fill.byType.TryGetValue(t, out var earlier) && !earlier.destroyed) return earlier;
				}
				if (gen >= 4) return null;
				var g = NewChild(name, owner);
				if (typeof(Transform).IsAssignableFrom(t)) return g.tr;
				building = fill.made;
				try
				{
					var comp = AddComponent(g, t);
					fill.queue.Enqueue((comp, gen + 1));
					if (gameType && !fill.byType.ContainsKey(t)) fill.byType[t] = comp;
					return comp;
				}
				finally { building = null; }
			}
			// Sprite, AudioClip and other asset fields get a blank new asset named after the
			// field, where Unity would leave them null.
			if (IsObject(t)) return t.IsAbstract ? null : NewAsset(t, name);
			if (t.IsArray || IsList(t))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				int n = IsObject(et) && (!t.IsArray || t.GetArrayRank() == 1) ? ArrayLength : 0;
				var items = Array.CreateInstance(et, n);
				for (int i = 0; i < n; i++) items.SetValue(MakeValue(et, name + i, owner, fill, depth, gen, false), i);
				if (t.IsArray) return items;
				var list = (IList)Activator.CreateInstance(t);
				foreach (var o in items) list.Add(o);
				return list;
			}
			if (IsSerializableClass(t) && depth < 7)
			{
				var inst = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				FillObject(inst, owner, fill, depth + 1, gen);
				return inst;
			}
			return null;
		}

		static GameObject NewChild(string name, GameObject owner)
		{
			var g = new GameObject(name, owner.asset);
			g.tr.Attach(owner.tr);
			return g;
		}

		internal static Object NewAsset(Type t, string name)
		{
			var o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? (Object)Activator.CreateInstance(t, true) : (Object)RuntimeHelpers.GetUninitializedObject(t);
			o.name = name;
			return o;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			var g = original as GameObject ?? (original as Component)?.go;
			if (g == null)
			{
				var copy = NewAsset(original.GetType(), original.name);
				foreach (var f in Fields(original.GetType(), false)) f.SetValue(copy, f.GetValue(original));
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			var wasBuilding = building;
			building = wasBuilding ?? new List<Component>();
			GameObject root;
			try { root = CloneTree(g, null, map, pairs); }
			finally { building = wasBuilding; }
			// Unlike Unity, which copies only serialized fields, every instance field but
			// delegates is copied here, private and non-serialized ones included, with references
			// into the cloned tree remapped to their copies.
			foreach (var (from, to) in pairs)
				foreach (var f in Fields(from.GetType(), false))
					f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
			root.name = g.name + "(Clone)";
			if (wasBuilding == null) SyncTree(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject g, GameObject parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var n = new GameObject(g.name) { tag = g.tag, layer = g.layer, activeSelfValue = g.activeSelfValue };
			if (parent != null) n.tr.Attach(parent.tr);
			map[g] = n;
			foreach (var c in g.comps)
			{
				if (c.destroyed) continue;
				var to = c is Transform ? n.tr : AddComponent(n, c.GetType());
				map[c] = to;
				pairs.Add((c, to));
			}
			foreach (var ch in g.tr.children) CloneTree(ch.go, n, map, pairs);
			return n;
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
			var t = v.GetType();
			if (depth > 7) return v;
			if (v is Array a)
			{
				if (a.Rank != 1) return a.Clone();
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (IsList(t))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var o in (IList)v) list.Add(CopyValue(o, map, depth + 1));
				return list;
			}
			if (IsSerializableClass(t))
			{
				if (map.TryGetValue(v, out var done)) return done;
				var copy = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = copy;
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		// ---- SynchronizationContext: posts run inside Frame() ----
		sealed class LoopContext : SynchronizationContext
		{
			readonly Queue<(SendOrPostCallback cb, object state)> queue = new Queue<(SendOrPostCallback, object)>();
			int operations;
			public override void OperationStarted() { Interlocked.Increment(ref operations); }
			public override void OperationCompleted() { Interlocked.Decrement(ref operations); }
			public override void Post(SendOrPostCallback d, object state) { lock (queue) { queue.Enqueue((d, state)); Monitor.PulseAll(queue); } }
			// While an async void method awaits, frames keep real-time pace (one Step at most) so replies can come in.
			public void Pace() { lock (queue) if (queue.Count == 0 && Volatile.Read(ref operations) > 0) Monitor.Wait(queue, (int)(Step * 1000)); }
			public override void Send(SendOrPostCallback d, object state)
			{
				if (Current == this) { d(state); return; }
				using var done = new ManualResetEventSlim();
				Post(s => { try { d(s); } finally { done.Set(); } }, state);
				done.Wait();
			}
			public override SynchronizationContext CreateCopy() => this;
			public void RunPending()
			{
				int n;
				lock (queue) n = queue.Count;
				for (int i = 0; i < n; i++)
				{
					(SendOrPostCallback cb, object state) item;
					lock (queue) item = queue.Dequeue();
					try { item.cb(item.state); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}
	}
}
