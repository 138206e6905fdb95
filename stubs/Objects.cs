// Stand-in for the engine's object model: Object (names, Destroy at the end of the frame,
// Instantiate, DontDestroyOnLoad and the rule that a destroyed object equals null), GameObject,
// Component, Behaviour and MonoBehaviour, and the attributes the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Gives scripts Unity's object model. Destroyed objects compare equal to null, Destroy queues
	/// objects for the host's end of frame, and Instantiate deep-copies a hierarchy and wakes the
	/// copy. Enabling a behaviour or reactivating an object sends no OnEnable or OnDisable here.
	/// </summary>
	public class Object
	{
		[SerializeField] string m_Name = "";
		internal bool destroyed;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		/// <summary>A destroyed object compares equal to null, and to itself.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if ((object)a == null || (object)b == null) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && destroyed);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		public static void Destroy(Object obj) { if ((object)obj != null) EngineHost.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Cloner.CloneHierarchy(source, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			EngineHost.AwakeTree(copy);
			return original is GameObject ? copy : (Object)map[original];
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tf;
		internal bool active = true;
		internal bool isPrefab;
		internal bool keep;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			isPrefab = EngineHost.prefabMode;
			tf = new Transform();
			Attach(tf);
			if (!isPrefab) EngineHost.objects.Add(this);
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform => tf;
		public GameObject gameObject => this;
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public int layer;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (tf.parent == null || tf.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (value && activeInHierarchy) EngineHost.AwakeTree(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in tf.children)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas))
			{
				EnsureRectTransform();
				if (type == typeof(RectTransform)) return tf;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Cloner.ApplySerializedDefaults(c, 0);
			Attach(c);
			if (!isPrefab && !EngineHost.sceneBuilding && activeInHierarchy) EngineHost.Awake(c);
			return c;
		}

		void EnsureRectTransform()
		{
			if (tf is RectTransform) return;
			var rt = new RectTransform();
			rt.go = this;
			rt.CopyFrom(tf);
			components[components.IndexOf(tf)] = rt;
			tf = rt;
		}

		/// <summary>
		/// The options argument is ignored, so RequireReceiver with no receiver gives no error
		/// here, unlike Unity.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Messages.Find(c.GetType(), methodName);
				if (m == null) continue;
				m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.tf;
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Messages.Find(GetType(), methodName);
			// A name with no matching method throws a NullReferenceException here, where Unity
			// logs an error instead.
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int startFrame;
		internal bool done;
	}

	/// <summary>Finds the engine's messages (Awake, Start, Update...) by name, private ones too.</summary>
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		public static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
			MethodInfo m = null;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name == name && candidate.GetParameters().Length <= 1)
					{
						m = candidate;
						break;
					}
				}
			}
			cache[(type, name)] = m;
			return m;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		/// <summary>
		/// The bounds are thrown away, unlike Unity's RangeAttribute, which keeps them in min and
		/// max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}
}
