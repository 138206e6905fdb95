// Stand-in for the engine's static services: Time, Input and KeyCode, Screen, Application (scene
// loading, Quit, OpenURL), PlayerPrefs (kept in a file), Resources (text files under the output's
// Resources folder, registered prefabs, blank placeholder art), TextAsset, Sprite, Texture2D and WWW
// (a real HTTP GET).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>A key the host presses goes down and up within one frame.</summary>
		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
		public static bool GetKeyUp(KeyCode key) => pressed.Contains(key);
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
	}

	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
		public static int sleepTimeout = -2;
	}

	public static class Application
	{
		public static void LoadLevel(string name) { EngineHost.pendingScene = name; }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation { scene = name };
			EngineHost.pendingAsync = op;
			return op;
		}

		public static void Quit() { EngineHost.QuitRequested = true; }

		/// <summary>There is no browser or store here: the address is printed.</summary>
		public static void OpenURL(string url) { Console.WriteLine("open " + url); }
	}

	/// <summary>
	/// Kept in a file (PLAYER_PREFS_FILE, by default ~/.game_prefs), read at first use and written on
	/// each change, so saves and settings outlive a run.
	/// </summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values;

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLAYER_PREFS_FILE");
				return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game_prefs") : path;
			}
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				}
				return values;
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		static void Write()
		{
			var sb = new StringBuilder();
			foreach (var pair in Values) sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
			File.WriteAllText(FilePath, sb.ToString());
		}

		static void Set(string key, string value) { Values[key] = value; Write(); }

		static string Get(string key, char kind) =>
			Values.TryGetValue(key, out string v) && v.Length > 0 && v[0] == kind ? v.Substring(1) : null;

		public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteAll() { Values.Clear(); Write(); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite { name = texture != null ? texture.name : "" };
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();

		/// <summary>A registered asset, else a text file under Resources/ (null when absent, as the engine does).</summary>
		public static Object Load(string path)
		{
			if (EngineHost.assets.TryGetValue(path, out Object asset)) return asset;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ext in new[] { ".xml", ".txt", ".json", ".csv" })
			{
				string file = Path.Combine(dir, path + ext);
				if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			}
			return null;
		}

		/// <summary>The art (sprites, sounds, textures) is missing: a blank placeholder named after the path.</summary>
		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(AudioClip) || typeof(T) == typeof(Texture2D))
			{
				if (!art.TryGetValue(typeof(T).Name + ":" + path, out Object blank))
				{
					blank = typeof(T) == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(typeof(T));
					blank.name = path;
					art[typeof(T).Name + ":" + path] = blank;
				}
				return (T)blank;
			}
			return Load(path) as T;
		}
	}

	/// <summary>A real HTTP GET with a short timeout, done when the request is made.</summary>
	public class WWW : YieldInstruction
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
		byte[] data = new byte[0];

		public string url { get; private set; }
		public string error { get; private set; }
		public string text => Encoding.UTF8.GetString(data);

		public WWW(string url)
		{
			this.url = url;
			try
			{
				HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
				data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode) error = ((int)response.StatusCode).ToString() + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		/// <summary>The image's size comes from its PNG header; anything else gives an 8 x 8 texture.</summary>
		public Texture2D texture
		{
			get
			{
				bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
				var t = png ? new Texture2D(BigEndian(16), BigEndian(20)) : new Texture2D(8, 8);
				t.name = url;
				return t;
			}
		}

		int BigEndian(int at) => (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
	}
}
