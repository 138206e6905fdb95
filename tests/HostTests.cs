// The start, driven as a player drives the program: the main menu, a new game, and a click on
// every button that the screens list.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class HostTests
{
	/// <summary>Starts afresh, with no saves or settings, and returns the main menu's screen.</summary>
	static string Restart()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "host-tests-prefs");
		File.Delete(prefs);
		System.Environment.SetEnvironmentVariable("PLAYER_PREFS_FILE", prefs);
		GameHost.Start();
		return GameHost.Execute("show");
	}

	static string NewGame()
	{
		Restart();
		GameHost.Execute("click newGameButton");
		GameHost.Execute("wait 3");
		return GameHost.Execute("show");
	}

	/// <summary>The buttons a screen lists, as click arguments: the name and its index among those of that name.</summary>
	static List<string> Buttons(string screen)
	{
		var names = new List<string>();
		var clicks = new List<string>();
		foreach (Match match in Regex.Matches(screen, @"^\[(\S+)\]", RegexOptions.Multiline))
		{
			string name = match.Groups[1].Value;
			clicks.Add(name + " " + names.FindAll(n => n == name).Count);
			names.Add(name);
		}
		return clicks;
	}

	[Fact]
	public void NewGameButtonStartsTheGameWithThePlayersBars()
	{
		Assert.Contains("[newGameButton]", Restart());
		string screen = NewGame();
		Assert.Contains("state: Game", screen);
		Assert.Matches(@"(?m)^health 100/100 satiety [\d.]+ oxygen 20$", screen);
	}

	[Fact]
	public void EveryListedButtonAnswersAClick()
	{
		foreach (string click in Buttons(Restart()))
		{
			Restart();
			Assert.Equal("", GameHost.Execute("click " + click));
		}
		List<string> game = Buttons(NewGame());
		Assert.Contains("bagButton 0", game);
		foreach (string click in game)
		{
			NewGame();
			Assert.Equal("", GameHost.Execute("click " + click));
			GameHost.Execute("wait 1");
		}
	}
}
