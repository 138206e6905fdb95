// Stand-in for the engine's components that the scripts only record or that the host drives:
// renderers and materials, lights, particles, audio (no sound output), the Animator (states with
// events that call the object's scripts), NavMeshAgent (straight-line motion), Camera and Canvas.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Material : Object
	{
		[SerializeField] List<string> colorNames = new List<string>();
		[SerializeField] List<Color> colorValues = new List<Color>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			colorNames.AddRange(source.colorNames);
			colorValues.AddRange(source.colorValues);
		}

		public Color GetColor(string property)
		{
			int i = colorNames.IndexOf(property);
			return i < 0 ? Color.white : colorValues[i];
		}

		public void SetColor(string property, Color color)
		{
			int i = colorNames.IndexOf(property);
			if (i < 0) { colorNames.Add(property); colorValues.Add(color); }
			else colorValues[i] = color;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		[SerializeField] Material[] m_Materials = new Material[0];
		bool ownMaterials;

		/// <summary>This renderer's own copies of its materials, made on first use.</summary>
		public Material[] materials
		{
			get
			{
				if (!ownMaterials)
				{
					ownMaterials = true;
					m_Materials = Array.ConvertAll(m_Materials, m => new Material(m));
				}
				return m_Materials;
			}
			set { m_Materials = value; ownMaterials = true; }
		}

		public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool mute;
		public bool loop;
		/// <summary>The clip played last, kept as a record.</summary>
		public AudioClip lastPlayed { get; private set; }

		public void Play() { lastPlayed = clip; }
		public void Stop() { }
		public void Pause() { }
		public void PlayOneShot(AudioClip shot) { lastPlayed = shot; }
	}

	/// <summary>
	/// Plays named states, each with a length and events. As a playing state's time passes an
	/// event's time, the event's method is called on the object's scripts, as the engine does for
	/// animation events. A state holds its last frame once its time is up.
	/// </summary>
	public class Animator : Behaviour
	{
		[Serializable]
		public class State
		{
			public string name;
			public float length;
			public List<float> eventTimes = new List<float>();
			public List<string> eventMethods = new List<string>();
		}

		class Layer
		{
			public State state;
			public float time;
			public float weight;
		}

		[SerializeField] List<State> states = new List<State>();
		readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Vector3 deltaPosition => Vector3.zero;

		/// <summary>Host surface: gives this animator a state, with its events as (time, method) pairs.</summary>
		public void AddState(string stateName, float length, params (float time, string method)[] events)
		{
			var s = new State { name = stateName, length = length };
			foreach (var e in events)
			{
				s.eventTimes.Add(e.time);
				s.eventMethods.Add(e.method);
			}
			states.Add(s);
		}

		Layer GetLayer(int layer)
		{
			if (!layers.TryGetValue(layer, out Layer l)) layers[layer] = l = new Layer { weight = layer == 0 ? 1 : 0 };
			return l;
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Layer l = GetLayer(Math.Max(layer, 0));
			l.state = states.Find(s => s.name == stateName);
			l.time = l.state == null ? 0 : normalizedTime * l.state.length;
		}

		public void SetBool(string param, bool value)
		{
			bools.TryGetValue(param, out bool old);
			bools[param] = value;
			if (value && !old && states.Exists(s => s.name == param)) Play(param, 0, 0);
		}

		public void SetFloat(string param, float value, float dampTime, float deltaTime)
		{
			floats.TryGetValue(param, out float v);
			floats[param] = dampTime <= 0 ? value : v + (value - v) * Mathf.Clamp01(deltaTime / dampTime);
		}

		public void SetLayerWeight(int layer, float weight) { GetLayer(layer).weight = weight; }

		internal void Advance(float dt)
		{
			if (dt <= 0) return;
			foreach (Layer l in new List<Layer>(layers.Values))
			{
				State s = l.state;
				if (s == null || l.time > s.length) continue;
				float from = l.time, to = from + dt;
				l.time = to;
				for (int i = 0; i < s.eventTimes.Count; i++)
				{
					if (s.eventTimes[i] >= from && s.eventTimes[i] < to)
					{
						gameObject.SendMessage(s.eventMethods[i], null, SendMessageOptions.DontRequireReceiver);
						if (l.state != s || destroyed || !enabled) break;
					}
				}
			}
		}
	}

	/// <summary>Moves its object straight toward the destination at speed, on the horizontal plane.</summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool autoBraking = true;
		public bool updateRotation = true;
		public bool updatePosition = true;
		bool hasPath;
		Vector3 target;

		public Vector3 desiredVelocity { get; private set; }

		public bool SetDestination(Vector3 point)
		{
			target = point;
			hasPath = true;
			return true;
		}

		internal void Step(float dt)
		{
			if (!hasPath || dt <= 0) return;
			Vector3 to = target - transform.position;
			to.y = 0;
			float dist = to.magnitude;
			if (dist <= stoppingDistance)
			{
				desiredVelocity = Vector3.zero;
				return;
			}
			desiredVelocity = to / dist * speed;
			if (updatePosition) transform.position += to / dist * Math.Min(speed * dt, dist - stoppingDistance);
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		/// <summary>The first active, enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.objects)
				{
					if (go.destroyed || !go.activeInHierarchy || go.tag != "MainCamera") continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = (position.x / Screen.width * 2 - 1) * tan * Screen.width / Screen.height;
			float y = (position.y / Screen.height * 2 - 1) * tan;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}
	}

	public class Canvas : Behaviour { }
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
