// Stands in for Unity's object model (UnityEngine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public string name
		{
			get { var c = this as Component; return c != null && c.go != null ? c.go.name : _name; }
			set { var c = this as Component; if (c != null && c.go != null) c.go.name = value; else _name = value; }
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) { Engine.Keep(target); }
		public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type) => Engine.FindAll(type, true);

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal readonly RectTransform tr;
		internal bool activeSelfValue = true, keep, asset;
		/// <summary>
		/// Any string is accepted as a tag, where Unity throws for a tag not defined in its tag
		/// manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			// Every object gets a RectTransform here, while Unity gives a plain Transform unless a
			// RectTransform is needed.
			tr = new RectTransform();
			tr.go = this;
			comps.Add(tr);
			if (!asset) Engine.Register(this);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && activeSelfValue && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			Engine.SyncTree(this);
		}
		public bool CompareTag(string tag) => this.tag == tag;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (var c in comps)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { var a = Collect<T>(true, includeInactive, true); return a.Length > 0 ? a[0] : default; }

		T[] Collect<T>(bool children, bool includeInactive, bool first)
		{
			var list = new List<T>();
			Collect(list, children, includeInactive, first);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool children, bool includeInactive, bool first)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in comps)
				if (!c.destroyed && c is T t) { list.Add(t); if (first) return; }
			if (!children) return;
			foreach (var ch in tr.children)
			{
				ch.go.Collect(list, true, includeInactive, first);
				if (first && list.Count > 0) return;
			}
		}

		/// <summary>
		/// An undefined tag just yields an empty array here; Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var g in Engine.objects)
				if (!g.destroyed && g.tag == tag && g.activeInHierarchy) list.Add(g);
			return list.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.tr;
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool awoken, onState, started;
		internal Engine.Messages msgs;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; Engine.Sync(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
		}
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => routine != null && c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 eulerAngles { get; set; }

		public Vector3 position
		{
			// Sums local positions up the parent chain, ignoring the parent rotation and scale
			// that Unity applies.
			get => parentT == null ? localPosition : parentT.position + localPosition;
			set => localPosition = parentT == null ? value : value - parentT.position;
		}
		public Transform root => parentT == null ? this : parentT.root;
		public Transform parent => parentT;
		public int childCount => children.Count;

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var world = position;
			Attach(parent);
			if (worldPositionStays) position = world;
			Engine.SyncTree(go);
		}
		internal void Attach(Transform parent)
		{
			if (parentT != null) parentT.children.Remove(this);
			parentT = parent;
			if (parent != null) parent.children.Add(this);
		}
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}
		/// <summary>
		/// A root gives 0 here; Unity gives its order among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => parentT == null ? 0 : parentT.children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			if (parentT == null) return;
			var list = parentT.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// Built from sizeDelta and pivot alone; Unity's rect also depends on anchors and the
		/// parent's size.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done, endOfFrame;
		internal int resumeFrame;
		internal double resumeAt;
		internal Coroutine waitingFor;
		internal List<Coroutine> waiters;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
