// The survival jobs as a player runs them in the host: saving and loading, the stats, moving, the
// map and the day; then the rules they rest on: the save format's separators and optional parts,
// and the stats' clamps and thresholds.
using System.Collections.Generic;
using System.Linq;
using Survival;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts its own run through Play and checks the player, level, building and location
/// singletons that the host keeps.
/// </summary>
public class SurvivalTests
{
	/// <summary>Runs frames until ready holds, 6 s at most.</summary>
	static void WaitFor(System.Func<bool> ready)
	{
		// At most 300 frames of 0.02 s, which is 6 s of game time.
		for (int i = 0; i < 300 && !ready(); i++)
		{
			Play.Do("wait 0.02");
		}
	}

	/// <summary>Runs frames until the game scene has started play, and shows it.</summary>
	static string WaitForPlay()
	{
		// The game scene counts as started once its state leaves None.
		WaitFor(() => Game.Instance != null && Game.Instance.state != Game.GameState.None);
		return Play.Do("show");
	}

	static int Animals() => Play.All<Animal>().Count;

	/// <summary>
	/// The bag as "IDxcount" strings in bag order, so that two bags compare as plain lists.
	/// </summary>
	static List<string> Bag() => Play.Player.inventory.items.ConvertAll(item => item.ID + "x" + item.count);

	[Fact]
	public void SaveSlotRestoresTheGameInANewRun()
	{
		Play.NewGame();
		Play.Give(30202);
		Play.Give(50001);
		Play.Give(60001);
		Play.Give(60008);
		// The two-handed axe and the boots on, a foundation ahead and a garden bed to the right.
		Play.Do("click bagButton", "click BagCell 1", "click equipButton", "click BagCell 1", "click equipButton",
			"click BagCell 1", "click buildButton", "look 0 -20", "wait 0.5", "click buildButton",
			"look 90 0", "click bagButton", "click BagCell 1", "click buildButton", "wait 0.5", "click buildButton",
			"look -60 20", "stick 0 1", "wait 1", "stick 0 0");
		// Location state is changed directly so the save has to record a destroyed tree and
		// partial wood and stone counts.
		LocationController location = LocationController.Instance;
		location.trees.dictionary[1].destroyed = true;
		location.trees.dictionary[2].woodCount = 6;
		location.stones.dictionary[2].stoneCount = 5;
		PlayerController p = Play.Player;
		p.GetHit(40);
		Play.Do("click pauseButton", "click savesButton");
		// The values are read while the game is paused, so they cannot drift before the save is
		// taken.
		Vector3 position = p.transform.position;
		float yaw = p.transform.eulerAngles.y, health = p.Health, satiety = p.Satiety, day = Level.Instance.dayTimer;
		float growth = Building.Instance.gardens[0].timer;
		Vector3 floor = Building.Instance.floors[0].position;
		List<string> bag = Bag();

		string screen = Play.Do("click saveButton0", "click savesButton", "show");
		Assert.Matches(@"\[saveButton0\] ""\d+/\d+/\d+ - \d+:\d+""", screen);
		Assert.Contains("[saveButton1] \"--------------\"", screen);
		Assert.Contains("state: Pause", Play.Do("click closeSavesButton", "show"));
		string xml = PlayerPrefs.GetString("Save0");
		// The two-handed axe is written only under RightHand; loading it puts the same item in
		// both hands.
		Assert.DoesNotContain("<LeftHand>", xml);
		// Tree 1 is marked destroyed with no wood left and tree 2 keeps 6 wood; both carry a
		// fourth field of 10.
		Assert.Contains("<Trees>1,1,0,10;2,0,6,10;</Trees>", xml);

		// A new run of the program loads it from the main menu.
		Play.Start(keepPrefs: true);
		Play.Do("click continueButton", "click loadButton0");
		screen = WaitForPlay();
		p = Play.Player;
		Assert.Contains("state: Game", screen);
		// This save never used the map, so no map button appears.
		Assert.DoesNotContain("[mapButton]", screen);
		Assert.Equal(position.x, p.transform.position.x, 2);
		Assert.Equal(position.z, p.transform.position.z, 2);
		Assert.Equal(yaw, p.transform.eulerAngles.y, 2);
		Assert.Equal(health, p.Health, 0.01f);
		Assert.Equal(satiety, p.Satiety, 0.01f);
		// Oxygen comes back full at 20.
		Assert.Equal(20f, p.Oxygen);
		Assert.Equal(day, Level.Instance.dayTimer, 0.1f);
		Assert.Equal(bag, Bag());
		Assert.Equal(30202, p.weapons.RightHand.ID);
		Assert.Same(p.weapons.RightHand, p.weapons.LeftHand);
		Assert.Equal(50001, p.weapons.Feet.ID);
		Building building = Building.Instance;
		Assert.Equal(0f, Vector3.Distance(floor, Assert.Single(building.floors).position), 0.001f);
		Assert.Equal("StoneFoundation(Clone)", building.floors[0].name);
		Assert.Equal(growth, Assert.Single(building.gardens).timer, 0.05f);
		location = LocationController.Instance;
		Assert.True(location.trees.dictionary[1].destroyed);
		Assert.Null(location.trees.dictionary[1].instance);
		Assert.Equal(6, location.trees.dictionary[2].woodCount);
		Assert.Equal(5, location.stones.dictionary[2].stoneCount);
		// The stone's state follows from the count of 5 it was loaded with.
		Assert.Equal(2, location.stones.dictionary[2].state);

		// A right-hand item that is no longer in the database leaves the hand empty; the rest loads.
		PlayerPrefs.SetString("Save0", xml.Replace("<RightHand><Item id=\"30202\"", "<RightHand><Item id=\"1\""));
		// A new run that keeps the edited save in the prefs file.
		Play.Start(keepPrefs: true);
		Play.Do("click continueButton", "click loadButton0");
		Assert.Contains("state: Game", WaitForPlay());
		Assert.Null(Play.Player.weapons.RightHand);
		Assert.Equal(50001, Play.Player.weapons.Feet.ID);
	}

	[Fact]
	public void StatsTickWarnDrainUnderWaterAndEndTheGame()
	{
		Play.NewGame();
		PlayerController p = Play.Player;
		GameUI ui = Game.Instance.gameUI;
		float satiety = p.Satiety;
		Play.Do("wait 6");
		// Six seconds of play cost between 5/3 and about 2 satiety points.
		Assert.InRange(satiety - p.Satiety, 5 / 3f - 0.01f, 2.01f);
		Assert.Equal(100f, p.Health);

		// A 75 hit leaves 25 health, which is below the 30 warning threshold, so the bar pulses
		// and the red overlay shows at full alpha.
		p.GetHit(75);
		string screen = Play.Do("show");
		Assert.Contains("healthBar: 0.25", screen);
		Assert.True(ui.healthBarHighlight.activeSelf && ui.healthBarTweener.Enabled);
		Assert.Equal(1f, ui.redRect.color.a);
		Play.Do("wait 3");
		// Over 3 s health regenerates to between 25.8 and 27, and the red overlay fades to 0.5
		// minus health/100; at 26 health that is 0.24.
		Assert.InRange(p.Health, 25.8f, 27f);
		Assert.Equal(0.5f - p.Health / 100f, ui.redRect.color.a, 2);

		// Into the lake to the left, down to its bottom.
		Play.Do("look -90 0", "stick 0 1", "wait 6", "stick 0 0");
		float oxygen = p.Oxygen;
		screen = Play.Do("wait 3", "show");
		Assert.True(Level.Instance.UnderWater);
		Assert.Contains("oxygenBar: ", screen);
		// Under water oxygen drains about 1 per second, so 3 s cost 3.
		Assert.InRange(oxygen - p.Oxygen, 2.9f, 3.1f);
		Play.Do("stick 0 -1", "wait 2.5", "stick 0 0");
		Assert.False(Level.Instance.UnderWater);
		oxygen = p.Oxygen;
		Play.Do("wait 0.5");
		// At the surface oxygen comes back about 4 per second, so 0.5 s give 2.
		Assert.InRange(p.Oxygen - oxygen, 1.95f, 2.05f);
		Assert.DoesNotContain("oxygenBar: ", Play.Do("wait 2", "show"));

		// With no food and 4 health, the game moves to Action within 1.5 s and then to Lose after
		// 3 more.
		p.Satiety = 0;
		p.Health = 4;
		Assert.Contains("state: Action", Play.Do("wait 1.5", "show"));
		Assert.True(Game.Instance.actionGUI.activeSelf);
		screen = Play.Do("wait 3", "show");
		Assert.Contains("state: Lose", screen);
		Assert.Contains("[menuButton]", screen);
		Assert.Contains("[newGameButton]", Play.Do("key Escape", "show"));
	}

	[Fact]
	public void StickWalksLookTurnsJumpJumpsButNothingMovesWhileCrafting()
	{
		Play.NewGame();
		Transform t = Play.Player.transform;
		Play.Do("stick 0 1", "wait 1", "stick 0 0");
		Assert.InRange(t.position.z, 23.8f, 24.2f);
		Play.Do("look 90 0", "stick 0 1", "wait 0.5", "stick 0 0");
		Assert.Equal(90f, t.eulerAngles.y, 2);
		Assert.InRange(t.position.x, 21.8f, 22.2f);
		Play.Do("click jumpButton", "wait 0.2");
		// 0.2 s after the jump the player is above 0.3, and within 1 more second it is back on the
		// ground at 0.
		Assert.True(t.position.y > 0.3f);
		Play.Do("wait 1");
		Assert.Equal(0f, t.position.y, 3);

		// Two torches, 2 s each.
		Play.Give(10002, 2);
		Play.Give(10003, 2);
		// One click on countIncButton raises the count to two torches, 4 s of crafting in all.
		Play.Do("click bagButton", "click commonCraftButton", "click RecipeCell", "click countIncButton", "click craftButton");
		Vector3 before = t.position;
		Play.Do("stick 0 1", "look 30 0", "click jumpButton", "wait 1");
		// While crafting, the held stick, the look and the jump all leave the player as it was.
		Assert.Equal(before, t.position);
		Assert.Equal(90f, t.eulerAngles.y, 2);
		// Once the 4 s of crafting end, the still-held stick moves the player along +x, since it
		// faces 90 degrees.
		Play.Do("wait 3.5");
		Assert.Equal(2, Play.Count(100001));
		Assert.True(t.position.x > before.x + 0.5f);
	}

	[Fact]
	public void MapButtonShowsAfterASaveThatUsedTheMapAndTheMapStopsTime()
	{
		Assert.DoesNotContain("[mapButton]", Play.NewGame());
		// Saved and loaded again in the same run.
		SavedData.mapUsed = true;
		Play.Do("click pauseButton", "click savesButton", "click saveButton2");
		Assert.Matches(@"\[loadButton2\] ""\d+/", Play.Do("click menuButton", "click continueButton", "show"));
		Play.Do("click loadButton2");
		Assert.Contains("[mapButton]", WaitForPlay());
		UITween pulse = Game.Instance.gameUI.mapButton.GetComponent<UITween>();
		// Turned on by hand so the test can check that opening or closing the map turns it off.
		pulse.Enabled = true;
		float day = Level.Instance.dayTimer;
		string screen = Play.Do("click mapButton", "wait 1", "show");
		Assert.Contains("state: Map", screen);
		Assert.Contains("[closeMapButton]", screen);
		// With the map open the day timer does not advance.
		Assert.Equal(day, Level.Instance.dayTimer);
		Assert.Contains("state: Game", Play.Do("key Escape", "show"));
		Assert.False(pulse.Enabled);
		pulse.Enabled = true;
		Assert.Contains("state: Game", Play.Do("click mapButton", "click closeMapButton", "show"));
		Assert.False(pulse.Enabled);
		// A new game in the same run has no map.
		Assert.DoesNotContain("[mapButton]", Play.Do("click pauseButton", "click menuButton", "click newGameButton", "wait 2", "show"));
	}

	[Fact]
	public void DayTimerRunsInPlayStandsInPauseWrapsAndPacesTheAnimals()
	{
		Play.Start();
		Play.Do("click newGameButton");
		WaitFor(() => Level.Instance != null);
		// Animals from 0.7 to 0.9 of the day only.
		foreach (AnimalData kind in GameHost.Find("AnimalController").GetComponent<AnimalController>().animalData)
		{
			// Spawn weight is 0 up to 0.6 of the day, 1 from 0.7 to 0.9 and 0 again from 0.95, so
			// no animals appear at the start of a game.
			kind.animalTiming = new AnimationCurve(new Keyframe(0.6f, 0f), new Keyframe(0.7f, 1f), new Keyframe(0.9f, 1f), new Keyframe(0.95f, 0f));
		}
		Level level = Level.Instance;
		Play.Do("wait 2");
		Assert.InRange(level.dayTimer, 301f, 302.1f);
		Assert.Equal(0, Animals());
		float day = level.dayTimer;
		Play.Do("click pauseButton", "wait 1");
		// A paused second leaves the day timer where it was.
		Assert.Equal(day, level.dayTimer);
		Play.Do("click playButton");
		level.dayTimer = level.dayLength - 0.5f;
		Play.Do("wait 1");
		// Half a second before the end of the day, one more second wraps the timer to about 0.5.
		Assert.InRange(level.dayTimer, 0.4f, 0.6f);
		Assert.Equal(0, Animals());
		level.dayTimer = 0.8f * level.dayLength;
		Play.Do("wait 1");
		// At 0.8 of the day one second is enough to spawn two animals.
		Assert.Equal(2, Animals());
	}

	/// <summary>
	/// Health and Daytime are fractions (0.5 loads as 50 health, and 0.25 as 150 s, a quarter of a
	/// 600 s day); item 99999 is not in the catalogue; each building entry is x:y:z followed by
	/// three angles, and each garden entry adds its timer.
	/// </summary>
	const string HandSave = "<Save><Map>found</Map><Player><Position>12.5;0;-7.25</Position><Rotation>270</Rotation>" +
		"<Health>0.5</Health><Satiety>40</Satiety><Oxygen>7</Oxygen></Player><Daytime>0.25</Daytime>" +
		"<Inventory><Bag><Item id=\"10002\" count=\"4\" /><Item id=\"99999\" count=\"1\" /><Item id=\"50003\" count=\"1\"><durability>8</durability></Item></Bag>" +
		"<Character><RightHand><Item id=\"30201\" count=\"1\"><durability>12.5</durability></Item></RightHand>" +
		"<LeftHand><Item id=\"100001\" count=\"1\"><time>30</time></Item></LeftHand><Ammo><Item id=\"40001\" count=\"9\" /></Ammo></Character></Inventory>" +
		"<Buildings><Building type=\"1\">2:0:3:0:90:0;6:0:3:0:0:0;</Building><Building type=\"42\">9:0:9:0:0:0;</Building><Building type=\"6\">;</Building></Buildings>" +
		"<Gardens><Garden type=\"1\">0:0:0:0:0:0:12.5;4:0:0:0:45:0:99;</Garden></Gardens>" +
		"<Trees>1,1,0,10;2,0,3,4;3,0,9,4;</Trees></Save>";

	[Fact]
	public void LoadReadsEachSeparatorSkipsOptionalPartsAndRescalesCounts()
	{
		Play.Start();
		// The first Start clears the prefs file and the second keeps it, so the hand-written save
		// reaches the new run from disk.
		PlayerPrefs.SetString("Save0", HandSave);
		Play.Start(keepPrefs: true);
		// An empty slot loads nothing.
		Assert.Contains("[loadButton1] \"--------------\"", Play.Do("click continueButton", "click loadButton1", "show"));
		Play.Do("click loadButton0");
		string screen = WaitForPlay();
		PlayerController p = Play.Player;
		Assert.Contains("[mapButton]", screen);
		Assert.Equal(12.5f, p.transform.position.x, 3);
		Assert.Equal(-7.25f, p.transform.position.z, 3);
		Assert.Equal(270f, p.transform.eulerAngles.y, 2);
		Assert.Equal(50f, p.Health, 0.01f);
		Assert.Equal(40f, p.Satiety, 0.01f);
		Assert.Equal(7f, p.Oxygen, 0.1f);
		Assert.Equal(150f, Level.Instance.dayTimer, 0.1f);
		// The unknown item 99999 is dropped, and the items after it keep their order.
		Assert.Equal(new List<string> { "10002x4", "50003x1" }, Bag());
		Assert.Equal(8f, ((ITEM_ARMOUR)p.inventory.items[1]).durability);
		Assert.Equal(12.5f, ((ITEM_WEAPON)p.weapons.RightHand).durability);
		// The torch's saved 30 s of burn time has run down slightly during loading.
		Assert.InRange(((ITEM_TORCH)p.weapons.LeftHand).time, 29.8f, 30f);
		Assert.Equal(9, p.weapons.Ammo.count);

		Building building = Building.Instance;
		// Type 1 entries load as walls, each with its position and yaw.
		Assert.Equal(new[] { new Vector3(2, 0, 3), new Vector3(6, 0, 3) }, building.walls.Select(w => w.position));
		Assert.Equal(90f, building.walls[0].eulerAngles.y, 2);
		Assert.Equal(new Vector3(9, 0, 9), Assert.Single(building.floors).position);
		// The type 6 entry holds only ";" and so adds no doors.
		Assert.Empty(building.doors);
		Assert.Equal(2, building.gardens.Count);
		Assert.Equal(12.5f, building.gardens[0].timer, 0.05f);
		Assert.Equal(45f, building.gardens[1].transform.eulerAngles.y, 2);
		Play.Do("wait 0.1");
		// A saved timer of 99 is already past the end of growth, so the garden reports IsEnd after
		// a frame.
		Assert.True(building.gardens[1].IsEnd);

		LocationController location = LocationController.Instance;
		Assert.True(location.trees.dictionary[1].destroyed);
		// The fourth tree field is the count the wood was out of: 3 of 4 becomes 8 of 10, while 9
		// of 4 ends at the full 10.
		Assert.Equal(8, location.trees.dictionary[2].woodCount);
		Assert.Equal(10, location.trees.dictionary[3].woodCount);
		// The save has no stones part, so every stone keeps its full count of 15.
		Assert.All(location.stones.dictionary.Values, stone => Assert.Equal(15, stone.stoneCount));
	}

	[Fact]
	public void StatsClampAtTheirBoundsAndWarnBelowTheirThresholds()
	{
		Play.NewGame();
		PlayerController p = Play.Player;
		GameUI ui = Game.Instance.gameUI;
		p.Health = 250;
		// Health is clamped at 100.
		Assert.Equal(100f, p.Health);
		p.Health = 90;
		Assert.Equal(0.5f, ui.redRect.color.a, 4);
		p.Health = 30;
		// At exactly 30 health nothing is highlighted; the warning starts only below 30 and clears
		// again at 31.
		Assert.False(ui.healthBarHighlight.activeSelf);
		Assert.Equal(1f, ui.redRect.color.a);
		p.Health = 29.9f;
		Assert.True(ui.healthBarHighlight.activeSelf && ui.healthBarTweener.Enabled);
		p.Health = 31;
		Assert.False(ui.healthBarHighlight.activeSelf || ui.healthBarTweener.Enabled);

		p.Satiety = 150;
		Assert.Equal(100f, p.Satiety);
		p.Satiety = 35;
		// Satiety warns only below 35.
		Assert.False(ui.satietyBarHighlight.activeSelf);
		p.Satiety = 34.9f;
		Assert.True(ui.satietyBarHighlight.activeSelf && ui.satietyBarTweener.Enabled);
		p.Satiety = -5;
		Assert.Equal(0f, p.Satiety);

		p.Oxygen = 30;
		// Oxygen is clamped at 20, and the bar stays hidden while oxygen is full.
		Assert.Equal(20f, p.Oxygen);
		Assert.False(ui.oxygenBarGO.activeSelf);
		p.Oxygen = 19.8f;
		Assert.True(ui.oxygenBarGO.activeSelf);
		// At 19.8 the bar shows with a fill of 19.8/20 = 0.99, yet 19.9 hides it again, so the bar
		// shows only somewhere below 19.9.
		Assert.Equal(0.99f, ui.oxygenBar.fillAmount, 4);
		p.Oxygen = 19.9f;
		Assert.False(ui.oxygenBarGO.activeSelf);
		p.Oxygen = -1;
		Assert.Equal(0f, p.Oxygen);

		p.Health = -10;
		Assert.Equal(0f, p.Health);
		// Health clamped to 0 puts the game in Action at once.
		Assert.Equal(Game.GameState.Action, Game.Instance.state);
	}
}
