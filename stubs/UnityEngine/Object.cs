// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string _name;
		public virtual string name { get { return _name; } set { _name = value; } }

		// a destroyed object compares equal to null
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }
		public static void DontDestroyOnLoad(Object target) { Engine.KeepOnLoad(target); }
		/// <summary>
		/// The rotation argument is ignored here, because Transform keeps no rotation; Unity's
		/// Instantiate gives the copy that rotation.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, null, position); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, null); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class GameObject : Object
	{
		[NonSerialized] internal bool _active = true, asset, keep;
		[NonSerialized] internal Transform _transform;
		[NonSerialized] internal List<Component> components = new List<Component>();
		public string tag = "Untagged";

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			_transform = new Transform();
			_transform.go = this;
			components.Add(_transform);
			Engine.all.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && (_transform._parent == null || _transform._parent.go.activeInHierarchy); } }
		internal bool IsAsset { get { return _transform.root.go.asset; } }

		public void SetActive(bool value)
		{
			if (_active == value) return;
			var before = Engine.Live(this);
			_active = value;
			Engine.ActiveChanged(this, before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (!(_transform is RectTransform)) // takes the Transform's place, as in Unity
				{
					var rt = new RectTransform();
					rt.go = this;
					_transform.MoveTo(rt);
					components[0] = _transform = rt;
				}
				return _transform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) Engine.Added(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (!c.destroyed && c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (var c in components) if (!c.destroyed && c is T t) l.Add(t);
			return l.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(this, includeInactive, l);
			return l.ToArray();
		}
		static void Collect<T>(GameObject g, bool inactive, List<T> l)
		{
			if (!inactive && !g.activeInHierarchy) return;
			foreach (var c in g.components) if (!c.destroyed && c is T t) l.Add(t);
			foreach (var ch in g._transform.children) Collect(ch.go, inactive, l);
		}
	}

	// no rotation: nothing in the game turns an object
	public class Transform : Component
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		internal void MoveTo(Transform t)
		{
			t.localPosition = localPosition; t.localScale = localScale;
			t._parent = _parent; t.children = children;
			if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = t;
			foreach (var c in children) c._parent = t;
		}

		public Transform parent { get { return _parent; } }
		internal Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform Find(string n)
		{
			// Only direct children whose name equals n exactly are matched; Unity's Transform.Find
			// also takes a path such as a/b down through descendants.
			foreach (var c in children) if (c.name == n) return c;
			return null;
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			bool before = Engine.Live(go);
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				var ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ActiveChanged(go, before);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		internal Vector3 lossyScale { get { return _parent == null ? localScale : Scale(_parent.lossyScale, localScale); } }
		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + Scale(_parent.lossyScale, localPosition); }
			set
			{
				if (_parent == null) { localPosition = value; return; }
				var v = value - _parent.position;
				var s = _parent.lossyScale;
				localPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		/// <summary>
		/// Here rect is always sizeDelta centred on the origin; in Unity it also follows the pivot
		/// and, when the anchors are apart, the parent's size.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}
}
