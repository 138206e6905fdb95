// The engine's part for this game: registers the scenes and prefabs, loads the main menu and runs
// typed commands (show, click, press, release, key, stick, look, wait, quit) on frames of the
// engine stand-in.
using System.Collections.Generic;
using System.Globalization;
using Survival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameHost
{
	public static void Start()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		EngineHost.Reset();
		EngineHost.RegisterScene("MainMenu", MenuScenes.BuildMainMenu);
		EngineHost.RegisterScene("Loading", MenuScenes.BuildLoading);
		EngineHost.RegisterScene("Game", GameScene.Build);
		Prefabs.Register();
		EngineHost.LoadScene("MainMenu");
		// The engine draws a scene after its first frame, when its scripts have started.
		EngineHost.Frame();
	}

	/// <summary>The commands and how many arguments each needs.</summary>
	static readonly Dictionary<string, int> Arguments = new Dictionary<string, int>
	{
		{ "show", 0 }, { "click", 1 }, { "press", 1 }, { "release", 1 }, { "key", 1 },
		{ "stick", 2 }, { "look", 2 }, { "wait", 1 }, { "quit", 0 }
	};

	/// <summary>Runs one command line and returns what it prints (empty when nothing).</summary>
	public static string Execute(string line)
	{
		string[] words = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return "";
		}
		int arguments;
		if (!Arguments.TryGetValue(words[0], out arguments))
		{
			return "unknown command " + words[0];
		}
		if (words.Length <= arguments)
		{
			return "missing argument: " + line.Trim();
		}
		switch (words[0])
		{
		case "show":
			return Show();
		case "click":
			return Click(words[1], words.Length > 2 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 0) ? "" : "no button " + words[1];
		case "press":
			return Press(words[1], EventTriggerType.PointerDown) ? "" : "no trigger " + words[1];
		case "release":
			return Press(words[1], EventTriggerType.PointerUp) ? "" : "no trigger " + words[1];
		case "key":
			KeyCode key;
			if (!System.Enum.TryParse(words[1], out key) || !System.Enum.IsDefined(typeof(KeyCode), key))
			{
				return "no key " + words[1];
			}
			EngineHost.PressKey(key);
			Step();
			return "";
		case "stick":
			EngineHost.Joystick = new Vector2(Number(words[1]), Number(words[2]));
			return "";
		case "look":
			EngineHost.SetAxis("Mouse X", Number(words[1]));
			EngineHost.SetAxis("Mouse Y", Number(words[2]));
			Step();
			return "";
		case "wait":
			EngineHost.Run(Number(words[1]));
			return "";
		}
		return "";
	}

	/// <summary>
	/// Runs one frame; when that frame loaded a scene, runs the new scene's first frame too, as the
	/// engine draws a scene only once its scripts have started.
	/// </summary>
	static void Step()
	{
		string scene = EngineHost.LoadedScene;
		EngineHost.Frame();
		if (EngineHost.LoadedScene != scene && !EngineHost.QuitRequested)
		{
			EngineHost.Frame();
		}
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	#region Finding objects
	/// <summary>The first live object whose name or path ends with name, active or not.</summary>
	public static GameObject Find(string name)
	{
		foreach (GameObject go in EngineHost.AllObjects())
		{
			if (Matches(go, name))
			{
				return go;
			}
		}
		return null;
	}

	/// <summary>Clicks the k-th visible button that matches name, then runs one frame.</summary>
	public static bool Click(string name, int k = 0)
	{
		foreach (GameObject go in Pressable<Button>())
		{
			if (Matches(go, name) && k-- == 0)
			{
				go.GetComponent<Button>().onClick.Invoke();
				Step();
				return true;
			}
		}
		return false;
	}

	/// <summary>Raises a pointer event on the first visible event trigger that matches name, then runs one frame.</summary>
	public static bool Press(string name, EventTriggerType type)
	{
		foreach (GameObject go in Pressable<EventTrigger>())
		{
			if (Matches(go, name))
			{
				go.GetComponent<EventTrigger>().Raise(type);
				Step();
				return true;
			}
		}
		return false;
	}

	/// <summary>The visible objects with an enabled T, in creation order.</summary>
	static List<GameObject> Pressable<T>() where T : Behaviour
	{
		var list = new List<GameObject>();
		foreach (GameObject go in EngineHost.AllObjects())
		{
			T component = go.GetComponent<T>();
			if (component != null && component.enabled && Visible(go))
			{
				list.Add(go);
			}
		}
		return list;
	}

	/// <summary>Active in the hierarchy and not under a disabled canvas.</summary>
	static bool Visible(GameObject go)
	{
		if (!go.activeInHierarchy)
		{
			return false;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			Canvas canvas = t.GetComponent<Canvas>();
			if (canvas != null && !canvas.enabled)
			{
				return false;
			}
		}
		return true;
	}

	static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
		{
			path = t.name + "/" + path;
		}
		return path;
	}

	/// <summary>The name, or the path from some object down to it, is name; "(Clone)" may be left out.</summary>
	static bool Matches(GameObject go, string name)
	{
		string path = PathOf(go).Replace("(Clone)", "");
		name = name.Replace("(Clone)", "");
		return path == name || path.EndsWith("/" + name);
	}
	#endregion

	#region The screen
	/// <summary>
	/// The visible texts, buttons ([name], and &lt;name&gt; for the attack button's pointer trigger)
	/// and part-filled images, then the game state, the player's stats and what the camera sees.
	/// </summary>
	public static string Show()
	{
		var lines = new List<string>();
		List<GameObject> buttons = Pressable<Button>(), triggers = Pressable<EventTrigger>();
		foreach (GameObject go in EngineHost.AllObjects())
		{
			if (!Visible(go))
			{
				continue;
			}
			Text text = go.GetComponent<Text>();
			if (text != null && text.enabled && text.text.Length > 0 && !InButton(go))
			{
				lines.Add(go.name + ": \"" + text.text + "\"");
			}
			if (buttons.Contains(go))
			{
				lines.Add(("[" + ShortName(go, buttons) + "] " + Hint(go)).TrimEnd());
			}
			if (triggers.Contains(go))
			{
				lines.Add(("<" + ShortName(go, triggers) + "> " + Hint(go)).TrimEnd());
			}
			Image image = go.GetComponent<Image>();
			if (image != null && image.enabled && System.Math.Round(image.fillAmount, 2) < 1.0)
			{
				lines.Add(go.name + ": " + image.fillAmount.ToString("0.00"));
			}
		}
		if (Game.Instance != null)
		{
			lines.Add("state: " + Game.Instance.state);
			PlayerController player = PlayerController.Instance;
			if (player != null)
			{
				lines.Add("health " + Round(player.Health) + "/" + Round(player.maxHealth) + " satiety " + Round(player.Satiety) + " oxygen " + Round(player.Oxygen));
			}
		}
		Camera camera = Camera.main;
		if (camera != null)
		{
			lines.AddRange(InView(camera));
			lines.AddRange(Previews(camera));
		}
		return string.Join("\n", lines);
	}

	static string Round(float value)
	{
		return System.Math.Round(value, 1).ToString("0.#");
	}

	/// <summary>A text inside a button is shown as part of the button.</summary>
	static bool InButton(GameObject go)
	{
		for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
		{
			if (parent.GetComponent<Button>() != null || parent.GetComponent<EventTrigger>() != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>The shortest end of the path that picks out this object alone among others.</summary>
	static string ShortName(GameObject go, List<GameObject> others)
	{
		string[] parts = PathOf(go).Split('/');
		for (int n = 1; n <= parts.Length; n++)
		{
			string end = string.Join("/", parts, parts.Length - n, n);
			if (others.FindAll(o => Matches(o, end)).Count == 1)
			{
				return end;
			}
		}
		return go.name;
	}

	/// <summary>
	/// What tells a button apart: the sprite of its own image or else of a child's, and its
	/// children's texts (a number shown as a count, "x3").
	/// </summary>
	static string Hint(GameObject go)
	{
		string sprite = SpriteName(go);
		var texts = new List<string>();
		AddHints(go.transform, ref sprite, texts);
		if (sprite != null)
		{
			texts.Insert(0, sprite);
		}
		return string.Join(" ", texts);
	}

	static void AddHints(Transform parent, ref string sprite, List<string> texts)
	{
		foreach (Transform child in parent)
		{
			if (!child.gameObject.activeInHierarchy)
			{
				continue;
			}
			if (sprite == null)
			{
				sprite = SpriteName(child.gameObject);
			}
			Text text = child.GetComponent<Text>();
			if (text != null && text.enabled && text.text.Length > 0)
			{
				texts.Add(int.TryParse(text.text, out int count) ? "x" + count : "\"" + text.text + "\"");
			}
			AddHints(child, ref sprite, texts);
		}
	}

	static string SpriteName(GameObject go)
	{
		Image image = go.GetComponent<Image>();
		return image != null && image.enabled && image.sprite != null ? image.sprite.name : null;
	}

	/// <summary>
	/// Objects with an enabled collider, but the ground and the camera's own body, whose collider
	/// lies within 30 m of the camera and 60 degrees of where it looks, nearest first:
	/// "name 4.2m 15° right".
	/// </summary>
	static List<string> InView(Camera camera)
	{
		Vector3 eye = camera.transform.position, forward = camera.transform.forward;
		var seen = new List<KeyValuePair<float, string>>();
		foreach (GameObject go in EngineHost.AllObjects())
		{
			Collider collider = go.GetComponent<Collider>();
			if (collider == null || !collider.enabled || !go.activeInHierarchy || go.layer == 11 || go.transform.root == camera.transform.root)
			{
				continue;
			}
			Vector3 to = Centre(collider) - eye;
			float distance = to.magnitude;
			if (distance > 30f || Vector3.Angle(forward, to) > 60f)
			{
				continue;
			}
			float bearing = Mathf.Atan2(forward.z * to.x - forward.x * to.z, forward.x * to.x + forward.z * to.z) * Mathf.Rad2Deg;
			string side = Mathf.Abs(bearing) < 2.5f ? "ahead" : Mathf.RoundToInt(Mathf.Abs(bearing)) + "° " + (bearing > 0f ? "right" : "left");
			seen.Add(new KeyValuePair<float, string>(distance, go.name + " " + distance.ToString("0.0") + "m " + side));
		}
		seen.Sort((a, b) => a.Key.CompareTo(b.Key));
		return seen.ConvertAll(pair => pair.Value);
	}

	/// <summary>
	/// The building being placed, as its preview's tint tells: green where it may stand, red where
	/// not, and how far it is: "preview StoneFoundation(Clone) green 2.2m".
	/// </summary>
	static List<string> Previews(Camera camera)
	{
		var list = new List<string>();
		foreach (GameObject go in EngineHost.AllObjects())
		{
			TempBuildingItem preview = go.GetComponent<TempBuildingItem>();
			if (preview != null && go.activeInHierarchy)
			{
				Color tint = preview.renderers[0].materials[0].GetColor("_TintColor");
				float distance = (go.transform.position - camera.transform.position).magnitude;
				list.Add("preview " + go.name + (tint.g > tint.r ? " green " : " red ") + distance.ToString("0.0") + "m");
			}
		}
		return list;
	}

	/// <summary>The middle of the collider, where the object's body is, rather than its root at its feet.</summary>
	static Vector3 Centre(Collider collider)
	{
		Vector3 centre = Vector3.zero;
		if (collider is BoxCollider box)
		{
			centre = box.center;
		}
		else if (collider is SphereCollider sphere)
		{
			centre = sphere.center;
		}
		else if (collider is CapsuleCollider capsule)
		{
			centre = capsule.center;
		}
		return collider.transform.TransformPoint(centre);
	}
	#endregion
}
