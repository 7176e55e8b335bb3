// A stand-in for the Unity engine: the object model (Object, GameObject, components, Transform).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, DontSave = 52, HideAndDontSave = 61 }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		/// <summary>
		/// The bounds are dropped. Unity's RangeAttribute keeps them in public min and max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public class Object
	{
		public string name { get; set; }
		public HideFlags hideFlags { get; set; }

		internal bool destroyed;

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		/// <summary>False for null and for a destroyed object.</summary>
		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>A destroyed object equals null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && IsNull(this)); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyObject();
			else if (obj is Transform t) throw new InvalidOperationException("Cannot destroy a Transform; destroy its GameObject.");
			else if (obj is Component c) c.gameObject.RemoveComponent(c);
			obj.destroyed = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		/// <summary>The first live object of the given type on an active GameObject, or null.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in GameObject.all)
			{
				if (type.IsInstanceOfType(go)) return go;
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) return c;
			}
			return null;
		}

		/// <summary>
		/// Only a GameObject can be passed. Any other Object fails the cast with
		/// InvalidCastException, whereas Unity also clones a component by copying its GameObject
		/// and returns the copied component.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object { return (T)(Object)Instantiate((GameObject)(Object)original); }

		/// <summary>
		/// Clones a GameObject with its children at the root, where the original is in the world: public and
		/// [SerializeField] fields of each component are copied, references into the copied hierarchy point to
		/// the copies, and the clone's name gets "(Clone)".
		/// </summary>
		static GameObject Instantiate(GameObject srcRoot)
		{
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(srcRoot, map, null);
			// Only the world position is carried to the root clone. Its rotation and scale stay
			// the original's local values, whereas Unity's clone also keeps the original's world
			// rotation.
			clone.transform.position = srcRoot.transform.position;
			clone.name = srcRoot.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component src && !(src is Transform))
					CopyFields(src, pair.Value, map);
			clone.Activate();
			return clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, Transform parent)
		{
			var go = new GameObject(src.name);
			go.layer = src.layer;
			go.hideFlags = src.hideFlags;
			go.selfActive = src.selfActive;
			map[src] = go;
			var t = go.transform;
			map[src.transform] = t;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			t.SetParentQuiet(parent);
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).enabledField = b.enabledField;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.children.ToArray())
				CloneTree(child.gameObject, map, t);
			return go;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (var type = src.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f))
						f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			var type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)v) list.Add(CopyValue(item, map));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false))
			{
				// Like Unity's serializer, a class without a parameterless constructor is made without running one.
				object copy = type.IsValueType ? v : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(v, copy, map);
				return copy;
			}
			// Any other value, such as a dictionary or an instance of a class without
			// [Serializable], is shared by reference with the clone. Unity's serializer skips such
			// fields and leaves the clone's own initial value.
			return v;
		}
	}

	public class ScriptableObject : Object { }

	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true;

		public int layer { get; set; }
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			all.Add(this);
		}

		public bool activeSelf { get { return selfActive; } }

		public bool activeInHierarchy
		{
			get { return selfActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds a component; on an active object it runs Awake, then OnEnable.</summary>
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy)
				Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		/// <summary>Activates or deactivates; behaviours whose active state changes get OnEnable or OnDisable.</summary>
		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			if (!parentActive) { selfActive = value; return; }
			if (!value) Deactivate();
			selfActive = value;
			if (value) Activate();
		}

		static void Wake(Component c)
		{
			if (!(c is Behaviour b)) return;
			if (!b.awoken) { b.awoken = true; HostLoop.Send(b, "Awake"); }
			if (b.enabled && !b.destroyed && !b.onEnableSent) { b.onEnableSent = true; HostLoop.Send(b, "OnEnable"); }
		}

		/// <summary>Sends Awake/OnEnable to the hierarchy that just became active.</summary>
		internal void Activate()
		{
			if (!activeInHierarchy) return;
			foreach (var c in components.ToArray())
				Wake(c);
			foreach (var child in transform.children.ToArray())
				child.gameObject.Activate();
		}

		internal void Deactivate()
		{
			if (!activeInHierarchy) return;
			foreach (var c in components.ToArray())
				if (c is Behaviour b && b.onEnableSent) { b.onEnableSent = false; HostLoop.Send(b, "OnDisable"); }
			foreach (var child in transform.children.ToArray())
				child.gameObject.Deactivate();
		}

		internal void RemoveComponent(Component c)
		{
			if (c is Behaviour b && b.onEnableSent) { b.onEnableSent = false; HostLoop.Send(b, "OnDisable"); }
			components.Remove(c);
			c.destroyed = true;
		}

		internal void DestroyObject()
		{
			Deactivate();
			foreach (var child in transform.children.ToArray())
				child.gameObject.DestroyObject();
			transform.SetParentQuiet(null);
			// No OnDestroy message is sent to the components. Unity sends OnDestroy to each
			// behaviour that was awoken.
			foreach (var c in components) c.destroyed = true;
			all.Remove(this);
			destroyed = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public new string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		internal bool awoken, onEnableSent, started;

		/// <summary>Enabling or disabling an active behaviour sends OnEnable or OnDisable.</summary>
		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (gameObject == null || !gameObject.activeInHierarchy || !awoken) return;
				if (value && !onEnableSent) { onEnableSent = true; HostLoop.Send(this, "OnEnable"); }
				else if (!value && onEnableSent) { onEnableSent = false; HostLoop.Send(this, "OnDisable"); }
			}
		}
	}

	/// <summary>Base of scripts. Declares no messages: the host finds Awake, Start, Update… by reflection.</summary>
	public class MonoBehaviour : Behaviour { }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value); } }

		public void SetParent(Transform p) { SetParent(p, true); }

		/// <summary>Moves under a new parent; with worldPositionStays the world position is kept.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			var world = position;
			bool wasActive = gameObject.activeInHierarchy;
			if (wasActive && p != null && !p.gameObject.activeInHierarchy) gameObject.Deactivate();
			SetParentQuiet(p);
			// Only the position is restored. With worldPositionStays, Unity also keeps the world
			// rotation and scale by adjusting localRotation and localScale.
			if (worldPositionStays) position = world;
			if (!wasActive) gameObject.Activate();
		}

		internal void SetParentQuiet(Transform p)
		{
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>The first direct child of that name, or null.</summary>
		public Transform FindChild(string n)
		{
			foreach (var c in children)
				if (c.name == n) return c;
			return null;
		}

		/// <summary>
		/// lossyScale and rotation are private here. Unity exposes both as public Transform
		/// properties and lets rotation be set.
		/// </summary>
		Vector3 lossyScale
		{
			get
			{
				var s = _parent == null ? Vector3.one : _parent.lossyScale;
				return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
			}
		}

		Quaternion rotation { get { return _parent == null ? localRotation : Mul(_parent.rotation, localRotation); } }

		public Vector3 position
		{
			get
			{
				if (_parent == null) return localPosition;
				var s = _parent.lossyScale;
				var p = localPosition;
				return _parent.position + Rotate(_parent.rotation, new Vector3(p.x * s.x, p.y * s.y, p.z * s.z));
			}
			set
			{
				if (_parent == null) { localPosition = value; return; }
				var s = _parent.lossyScale;
				var r = _parent.rotation;
				var p = Rotate(new Quaternion(-r.x, -r.y, -r.z, r.w), value - _parent.position);
				localPosition = new Vector3(s.x != 0 ? p.x / s.x : 0, s.y != 0 ? p.y / s.y : 0, s.z != 0 ? p.z / s.z : 0);
			}
		}

		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			var r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0)), new Quaternion(-q.x, -q.y, -q.z, q.w));
			return new Vector3(r.x, r.y, r.z);
		}
	}
}
