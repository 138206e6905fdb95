// The start, driven as a player drives the program: the main menu, a new game, and a click on
// every button that the screens list.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

public class HostTests
{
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
	public void EveryListedButtonAnswersAClick()
	{
		foreach (string click in Buttons(Play.Start()))
		{
			Play.Start();
			Assert.Equal("", GameHost.Execute("click " + click));
		}
		List<string> game = Buttons(Play.NewGame());
		Assert.Contains("bagButton 0", game);
		foreach (string click in game)
		{
			Play.NewGame();
			Assert.Equal("", GameHost.Execute("click " + click));
			GameHost.Execute("wait 1");
		}
	}
}
