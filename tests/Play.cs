// Plays the program as its start does: a fresh run of the host with its own saves file, and typed
// commands.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Survival;
using UnityEngine;

static class Play
{
	public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + System.Environment.ProcessId);

	/// <summary>
	/// A new run on the main menu; keepPrefs keeps the saves and settings of the last run. The
	/// sound settings are read again from the saves file, as a new process reads them. The banner
	/// server is where nothing answers unless bannerServerUrl names one.
	/// </summary>
	public static string Start(bool keepPrefs = false, string bannerServerUrl = "http://127.0.0.1:1/banners/")
	{
		typeof(Sounds).GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		if (!keepPrefs)
		{
			File.Delete(PrefsFile);
		}
		System.Environment.SetEnvironmentVariable("PLAYER_PREFS_FILE", PrefsFile);
		System.Environment.SetEnvironmentVariable("BANNER_SERVER_URL", bannerServerUrl);
		UnityEngine.Random.InitState(7);
		GameHost.Start();
		return GameHost.Execute("show");
	}

	/// <summary>A new game from a new run, in play.</summary>
	public static string NewGame()
	{
		Start();
		return Do("click newGameButton", "wait 2", "show");
	}

	/// <summary>Runs the commands in turn and returns what the last one printed.</summary>
	public static string Do(params string[] commands)
	{
		string output = "";
		foreach (string command in commands)
		{
			output = GameHost.Execute(command);
		}
		return output;
	}

	public static PlayerController Player => PlayerController.Instance;

	/// <summary>Puts count of the catalogue item id in the player's bag.</summary>
	public static ITEM Give(int id, int count = 1) => Player.inventory.AddItemFromDB_R(id, count);

	/// <summary>Clicks the open bag's cell of the item id (the bag lists its items in order) and shows the screen.</summary>
	public static string Select(int id) => Do("click BagCell(Clone) " + Player.inventory.items.FindIndex(i => i.ID == id), "show");

	/// <summary>The live components of type T in the loaded scenes, active or not.</summary>
	public static List<T> All<T>() where T : Component
	{
		var list = new List<T>();
		foreach (GameObject go in EngineHost.AllObjects())
		{
			T c = go.GetComponent<T>();
			if (c != null)
			{
				list.Add(c);
			}
		}
		return list;
	}

	public static Animal Animal(string name) => All<Animal>().Find(a => a.name == name);

	public static int Count(int id)
	{
		int n = 0;
		foreach (ITEM item in Player.inventory.items)
		{
			if (item.ID == id)
			{
				n += item.count;
			}
		}
		return n;
	}
}
