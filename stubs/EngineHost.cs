// Stand-in for the engine's runtime: the frame loop (Awake, Start, FixedUpdate, Update, coroutines,
// animators, agents, end-of-frame Destroy, scene loading), and the host surface that is not the
// engine's API: registering scenes and assets, running frames, pressing keys, setting axes and the
// joystick, and resetting everything for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives the frame loop for tests. Run steps Frame at a fixed 60 frames per second. Each frame
	/// sends FixedUpdate as many times as Time.fixedDeltaTime fits into the accumulated time, then
	/// Update, then coroutines, agents and animators, and last the queued destroys and any pending
	/// scene load. Only Awake, Start, FixedUpdate and Update are ever sent. Unlike Unity, it never
	/// calls LateUpdate, OnEnable, OnDisable or OnDestroy.
	/// </summary>
	public static class EngineHost
	{
		public const int FrameRate = 60;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static bool prefabMode, sceneBuilding;
		internal static string pendingScene;
		internal static AsyncOperation pendingAsync;
		internal static int frame;
		static double fixedTime;

		/// <summary>The on-screen stick, held until changed (x and y in -1..1).</summary>
		public static Vector2 Joystick;
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;
		/// <summary>The name of the scene loaded last.</summary>
		public static string LoadedScene;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Makes an asset for Resources.Load under path.</summary>
		public static void RegisterResource(string path, Object asset) { assets[path] = asset; }

		/// <summary>
		/// Builds a prefab: objects created inside build belong to no scene and get no life cycle
		/// until an instance of them is made.
		/// </summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			bool was = prefabMode;
			prefabMode = true;
			try { return build(); }
			finally { prefabMode = was; }
		}

		/// <summary>The live objects of the loaded scenes, active or not, in creation order.</summary>
		public static IEnumerable<GameObject> AllObjects() => objects.ToArray();

		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }

		/// <summary>Loads a scene now: what is not kept is destroyed, then the scene is built and woken.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.transform.root.gameObject.keep) DestroyNow(go);
			coroutines.RemoveAll(c => c.owner.destroyed);
			LoadedScene = name;
			sceneBuilding = true;
			try { scenes[name](); }
			finally { sceneBuilding = false; }
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && go.activeInHierarchy) AwakeTree(go);
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds * FrameRate);
			for (int i = 0; i < n && !QuitRequested; i++) Frame();
		}

		public static void Frame()
		{
			frame++;
			float dt = Time.timeScale / FrameRate;
			fixedTime += dt;
			while (fixedTime >= Time.fixedDeltaTime - 1e-7)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Call("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			Call("Update");
			RunCoroutines();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c is NavMeshAgent agent && agent.enabled && !c.destroyed) agent.Step(dt);
					if (c is Animator anim && anim.enabled && !c.destroyed) anim.Advance(dt);
				}
			}
			EndOfFrame();
			Input.pressed.Clear();
			Input.axes.Clear();
		}

		static void Call(string message)
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || !Alive(mb)) continue;
					if (!mb.started)
					{
						mb.started = true;
						Invoke(mb, "Start");
						if (!Alive(mb)) continue;
					}
					Invoke(mb, message);
				}
			}
		}

		static bool Alive(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && !mb.go.destroyed && mb.go.activeInHierarchy;

		static void Invoke(MonoBehaviour mb, string message)
		{
			MethodInfo m = Messages.Find(mb.GetType(), message);
			if (m == null || m.GetParameters().Length != 0) return;
			// Unity logs an exception thrown by a script and goes on with the other scripts. This
			// stub rethrows it, tagged with the type and message name, so the rest of the frame
			// does not run.
			try { m.Invoke(mb, null); }
			catch (TargetInvocationException e) { throw new Exception(mb.GetType().Name + "." + message + ": " + e.InnerException.Message, e.InnerException); }
		}

		internal static void Awake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.awoken) return;
			mb.awoken = true;
			Invoke(mb, "Awake");
		}

		internal static void AwakeTree(GameObject go)
		{
			if (go.isPrefab || go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Awake(c);
			foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine, startFrame = frame };
			if (routine.MoveNext()) coroutines.Add(co);
			else co.done = true;
			return co;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.startFrame == frame) continue;
				if (co.owner.destroyed || co.owner.go.destroyed || !co.owner.go.activeInHierarchy)
				{
					coroutines.Remove(co);
					continue;
				}
				object wait = co.routine.Current;
				// Only an unfinished AsyncOperation or Coroutine holds a routine back here, and
				// every other yielded value resumes it on the next frame. Unity also holds
				// routines back for its other yield instructions, such as WaitForSeconds.
				if (wait is AsyncOperation op && !op.isDone) continue;
				if (wait is Coroutine inner && !inner.done) continue;
				if (!co.routine.MoveNext())
				{
					co.done = true;
					coroutines.Remove(co);
				}
			}
		}

		static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue)
				{
					if (o.destroyed) continue;
					if (o is GameObject g) DestroyNow(g);
					else if (o is Component c && !(c is Transform))
					{
						c.go.components.Remove(c);
						c.destroyed = true;
					}
					else if (!(o is Component)) o.destroyed = true;
				}
			}
			if (pendingAsync != null)
			{
				// Progress grows by a fixed 0.03 per frame, whatever the scene, so it reaches 0.9
				// after 30 frames. In Unity it follows the real loading work.
				pendingAsync.progress = Math.Min(0.9f, pendingAsync.progress + 0.9f / 30f);
				if (pendingAsync.progress >= 0.9f && pendingAsync.allowSceneActivation)
				{
					AsyncOperation op = pendingAsync;
					pendingAsync = null;
					pendingScene = op.scene;
					op.progress = 1;
					op.isDone = true;
				}
			}
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
		}

		static void DestroyNow(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
			if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			objects.Remove(g);
		}

		/// <summary>For tests: destroys every object, kept ones too, and clears all registries and state.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			scenes.Clear();
			assets.Clear();
			pendingScene = null;
			pendingAsync = null;
			fixedTime = 0;
			Joystick = Vector2.zero;
			QuitRequested = false;
			LoadedScene = null;
			Time.timeScale = 1;
			Input.pressed.Clear();
			Input.axes.Clear();
			PlayerPrefs.values = null;
			Advertisements.Advertisement.Clear();
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation;
	}

	/// <summary>
	/// Copies a hierarchy for Instantiate, and gives new components the empty values the engine's
	/// loader gives unset serialized fields.
	/// </summary>
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Serializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			return fieldCache[type] = list.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
		}

		static bool IsPlainClass(Type t) =>
			t.IsClass && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsGenericType;

		/// <summary>Unset strings, lists, arrays and serializable class values become empty, a few levels deep.</summary>
		internal static void ApplySerializedDefaults(object target, int depth)
		{
			if (depth > 6) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					if (t == typeof(string)) value = "";
					else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType) value = Activator.CreateInstance(t);
					else if (IsPlainClass(t) && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
					if (value != null) f.SetValue(target, value);
				}
				if (value != null && IsPlainClass(t)) ApplySerializedDefaults(value, depth + 1);
			}
		}

		internal static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
		{
			var pairs = new List<(Component, Component)>();
			GameObject copy = CopyObjects(source, null, map, pairs);
			foreach ((Component from, Component to) in pairs) CopyFields(from, to, map, 0);
			return copy;
		}

		static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			if (source.transform is RectTransform rs)
			{
				((RectTransform)copy.transform).anchoredPosition = rs.anchoredPosition;
				((RectTransform)copy.transform).sizeDelta = rs.sizeDelta;
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(nc);
				map[c] = nc;
				pairs.Add((c, nc));
			}
			foreach (Transform child in source.transform.children) CopyObjects(child.gameObject, copy.transform, map, pairs);
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
		}

		static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsValueType || t == typeof(string) || depth > 10) return value;
			if (value is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return na;
			}
			if (value is IList list)
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object item in list) nl.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth + 1));
				return nl;
			}
			object copy = Activator.CreateInstance(t, true);
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}
	}
}
