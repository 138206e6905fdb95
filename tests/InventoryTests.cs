// The bag, equipment, crafting, the bonfire, loot, the torch and the rewarded ads, played through
// the host's scenes as a player plays them, then the rules they rest on.
using System.Text.RegularExpressions;
using Survival;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tests drive the bag through Play and read state from Weapons, the inventory and
/// CHARACTER_UI. Play.Count counts only the bag, so an item in a hand or slot is not counted.
/// </summary>
public class InventoryTests
{
	static Weapons W => Play.Player.weapons;

	static CHARACTER_UI UI => Game.Instance.characterUI;

	/// <summary>
	/// Unlike the Equip in CombatTests, this one needs the bag to be open already and leaves it
	/// open, so several items can be equipped in a row.
	/// </summary>
	static void Equip(int id)
	{
		Play.Select(id);
		Play.Do("click equipButton");
	}

	/// <summary>Turns to the target and walks up to it, as a player with the stick would.</summary>
	static void WalkTo(Transform target)
	{
		Vector3 to = target.position - Play.Player.transform.position;
		// The yaw is taken relative to the current heading, because look turns by that amount:
		// facing 0 with the target straight to +x gives 90.
		float yaw = Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg - Play.Player.transform.eulerAngles.y;
		Play.Do("look " + yaw.ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0", "stick 0 1");
		// Takes at most 400 steps of 0.05 s, or 20 s of walking, and stops within 1.8 m of the
		// target.
		for (int i = 0; i < 400 && Vector3.Distance(target.position, Play.Player.transform.position) > 1.8f; i++)
		{
			Play.Do("wait 0.05");
		}
		Play.Do("stick 0 0", "wait 0.1");
	}

	/// <summary>
	/// Pure green with no red marks an ingredient count that is met.
	/// </summary>
	static bool Green(Text text) => text.color.g == 1f && text.color.r == 0f;

	#region Bag
	[Fact]
	public void BagShowsCountsStopsTimeEatsAndDropsOnlyWhenConfirmed()
	{
		Play.NewGame();
		Play.Give(20001, 2);
		Play.Give(10001, 1);
		Play.Player.Health = 50f;
		Play.Player.Satiety = 50f;
		string bag = Play.Do("click bagButton", "wait 1", "show");
		Assert.Contains("state: Character", bag);
		Assert.Contains("satiety 50 ", bag);
		Assert.Contains("[BagCell(Clone)] _Items/Pics/RawMeat x2", bag);
		// A stack shows its count, as in x2, while a single item shows none.
		Assert.Matches(@"(?m)^\[BagCell\(Clone\)\] _Items/Pics/Stone$", bag);

		string meat = Play.Select(20001);
		Assert.Equal("_Items/Pics/RawMeat", UI.bag.itemImage.sprite.name);
		Assert.Contains("itemHP: \"2\"", meat);
		Assert.Contains("itemSP: \"10\"", meat);
		Assert.Contains("[eatingButton]", meat);
		Assert.DoesNotContain("[equipButton]", meat);
		// Raw meat gives 2 health and 10 satiety, taking 50 and 50 to 52 and 60.
		string ate = Play.Do("click eatingButton", "show");
		Assert.Contains("health 52/100 satiety 60 ", ate);
		Assert.Matches(@"(?m)^\[BagCell\(Clone\)\] _Items/Pics/RawMeat$", ate);
		// A second eat uses the last piece, and its cell goes from the bag.
		Assert.DoesNotContain("RawMeat", Play.Do("click eatingButton", "show"));
		Assert.Equal(0, Play.Count(20001));

		Play.Select(10001);
		// Delete asks for confirmation first: cancel keeps the stone, and OK removes it.
		Assert.Contains("message: \"Do you want to remove it?\"", Play.Do("click deleteButton", "show"));
		Play.Do("click cancelButton");
		Assert.Equal(1, Play.Count(10001));
		Play.Do("click deleteButton", "click okButton");
		Assert.Equal(0, Play.Count(10001));
		Assert.Contains("state: Game", Play.Do("click closeBagButton", "show"));
	}

	[Fact]
	public void SelectingShowsOnlyTheStatsAndButtonsOfTheItemsKind()
	{
		Play.NewGame();
		Play.Give(40001, 3);
		Play.Give(50003);
		Play.Give(60007);
		Play.Give(100001);
		Play.Do("click bagButton");
		// Each kind shows only its own fields: weapons show damage and durability, ammo shows
		// damage and equip, clothing shows armour, buildings show build, and the torch shows its
		// time left as a percentage.
		string axe = Play.Select(30201);
		Assert.Contains("itemDamage: \"12\"", axe);
		Assert.Contains("itemDurability: \"150 / 150\"", axe);
		Assert.DoesNotContain("itemHP", axe);
		string arrow = Play.Select(40001);
		Assert.Contains("itemDamage: \"10\"", arrow);
		Assert.DoesNotContain("itemDurability", arrow);
		Assert.Contains("[equipButton]", arrow);
		string shirt = Play.Select(50003);
		Assert.Contains("itemArmour: \"5\"", shirt);
		Assert.DoesNotContain("itemDamage", shirt);
		string bonfire = Play.Select(60007);
		Assert.Contains("[buildButton]", bonfire);
		Assert.DoesNotContain("[equipButton]", bonfire);
		string torch = Play.Select(100001);
		Assert.Contains("itemTime: \"100%\"", torch);
		Assert.Contains("[equipButton]", torch);
		Assert.Contains("[deleteButton]", torch);
	}
	#endregion

	#region Equipment
	[Fact]
	public void EquippedWeaponsAreDrawnAndTheAttackButtonShowsTheWeaponOrTheAmmo()
	{
		Play.NewGame();
		Play.Give(30501);
		Play.Give(40001, 4);
		Play.Do("click bagButton");
		Equip(40001);
		Equip(30501);
		// The bow fills both hands, and the axe held before goes back to the bag.
		Assert.Same(W.RightHand, W.LeftHand);
		Assert.Equal(30501, W.RightHand.ID);
		Assert.Equal(1, Play.Count(30201));
		string panel = Play.Do("show");
		Assert.Contains("damageCount: \"20\"", panel);
		Assert.Contains("[ammo/selectButton] _Items/Pics/Arrow x4", panel);
		// Once drawn with weaponButton, the attack button shows the arrows; a second click puts
		// the weapon away and the ammo picture goes.
		Assert.Contains("<attackButton> _Items/Pics/Arrow x4", Play.Do("click closeBagButton", "click weaponButton", "wait 1", "show"));
		Assert.DoesNotContain("<attackButton> _Items", Play.Do("click weaponButton", "show"));

		Play.Do("click bagButton");
		// Equipping the one-handed axe frees the left hand and returns the bow to the bag.
		Equip(30201);
		Assert.Null(W.LeftHand);
		Assert.Equal(1, Play.Count(30501));
		Assert.Contains("<attackButton> _Items/Pics/StoneAxe", Play.Do("click closeBagButton", "click weaponButton", "wait 1", "show"));
	}

	[Fact]
	public void HandRulesTwoHandsTakeBothATorchTakesOneFromItsStackAndABrokenWeaponStays()
	{
		Play.NewGame();
		Play.Give(30202);
		Play.Give(100001, 3);
		Play.Give(30101);
		ITEM_WEAPON broken = (ITEM_WEAPON)Play.Give(30401);
		broken.broken = true;
		Play.Do("click bagButton");
		Equip(30202);
		Assert.Same(W.RightHand, W.LeftHand);
		Assert.Equal(1, Play.Count(30201));

		// A torch takes one from its stack of 3 into the left hand, leaving 2 in the bag, and
		// sends the two-hander back to the bag.
		Equip(100001);
		Assert.Null(W.RightHand);
		Assert.Equal(100001, W.LeftHand.ID);
		Assert.Equal(1, W.LeftHand.count);
		Assert.Equal(2, Play.Count(100001));
		Assert.Equal(1, Play.Count(30202));

		Equip(30101);
		Assert.Equal(30101, W.RightHand.ID);
		Assert.Equal(100001, W.LeftHand.ID);

		// A broken weapon is refused: the hand keeps 30101 and the broken weapon stays in the bag.
		Equip(30401);
		Assert.Equal(30101, W.RightHand.ID);
		Assert.Contains(broken, Play.Player.inventory.items);

		// The two-hander again takes both hands: the torch rejoins its stack of 3 and 30101
		// returns to the bag.
		Equip(30202);
		Assert.Same(W.RightHand, W.LeftHand);
		Assert.Equal(3, Play.Count(100001));
		Assert.Equal(1, Play.Count(30101));
	}

	[Fact]
	public void AmmoMatchesItsLauncherAndTheSameAmmoMerges()
	{
		Play.NewGame();
		Play.Give(30501);
		Play.Give(30601);
		Play.Give(40001, 4);
		Play.Give(40002, 3);
		Play.Do("click bagButton");
		// With bolts equipped and then a bow, the mismatched bolts leave the ammo slot for the
		// bag, and damage stays 0 until arrows go in.
		Equip(40002);
		Equip(30501);
		Assert.Equal(30501, W.RightHand.ID);
		Assert.Null(W.Ammo);
		Assert.Equal(3, Play.Count(40002));
		Assert.Equal(0, W.damage);

		Equip(40001);
		Assert.Equal(20, W.damage);
		// Two more arrows are given and equipped after the characterButton click; they merge into
		// the slot, 4 + 2 = 6, leaving none in the bag.
		Play.Give(40001, 2);
		Play.Do("click characterButton");
		Equip(40001);
		Assert.Equal(6, W.Ammo.count);
		Assert.Equal(0, Play.Count(40001));

		// Bolts now take precedence over the bow: the bow and the six arrows return to the bag.
		Equip(40002);
		Assert.Equal(40002, W.Ammo.ID);
		Assert.Null(W.RightHand);
		Assert.Equal(1, Play.Count(30501));
		Assert.Equal(6, Play.Count(40001));

		Equip(30601);
		Assert.Equal(30, W.damage);
		// Arrows equipped with the crossbow in hand send the crossbow back to the bag.
		Equip(40001);
		Assert.Null(W.RightHand);
		Assert.Equal(1, Play.Count(30601));
	}

	[Fact]
	public void ArmourSumsSwapsBackAndEverySlotUnequipsIntoTheBag()
	{
		Play.NewGame();
		Play.Give(50001);
		Play.Give(50003);
		Play.Give(50003);
		Play.Give(100001, 2);
		Play.Give(40001, 5);
		Play.Do("click bagButton");
		Equip(50001);
		Equip(50003);
		// 50001 plus the 50003 shirt, whose armour is 5, sum to 7.
		Assert.Contains("armourCount: \"7\"", Play.Do("show"));
		ITEM first = W.Body;
		// A second shirt swaps in; the first returns to the bag and armour stays at 7.
		Equip(50003);
		Assert.NotSame(first, W.Body);
		Assert.Contains(first, Play.Player.inventory.items);
		Assert.Equal(7, W.armour);

		Equip(30201);
		Equip(100001);
		Equip(40001);
		Play.Give(40001, 2);
		// Each slot's select button offers unequip. Emptying them all sets armour to 0, the arrows
		// merge back as 5 + 2 = 7, and the torch rejoins its bag entry as a count of 2.
		foreach (string slot in new[] { "rightHand", "leftHand", "ammo", "feet", "body" })
		{
			Assert.Contains("[unequipButton]", Play.Do("click " + slot + "/selectButton", "show"));
			Play.Do("click unequipButton");
		}
		Assert.Null(W.RightHand ?? W.LeftHand ?? W.Ammo ?? W.Feet ?? W.Body);
		Assert.Equal(0, W.armour);
		Assert.Equal(7, Play.Player.inventory.items.Find(i => i.ID == 40001).count);
		Assert.Single(Play.Player.inventory.items.FindAll(i => i.ID == 100001));
		Assert.Equal(2, Play.Count(100001));

		Equip(100001);
		// After a second of play, the unequipped torch comes back as a separate entry instead of
		// merging with the other.
		Play.Do("click closeBagButton", "wait 1", "click bagButton", "click leftHand/selectButton", "click unequipButton");
		Assert.Equal(2, Play.Player.inventory.items.FindAll(i => i.ID == 100001).Count);
	}
	#endregion

	#region Crafting
	[Fact]
	public void CraftingMakesTheAmountOverTimeTakingEachUnitsIngredientsAsItStarts()
	{
		Play.NewGame();
		Play.Give(10002, 3);
		Play.Give(10003, 2);
		string tab = Play.Do("click bagButton", "click commonCraftButton", "show");
		// There is one torch recipe in the common tab, and two increments make 3 units. The 3 of
		// 10002 is met; 10003 shows 3/2, not green, and crafting is refused.
		Assert.Single(Regex.Matches(tab, @"RecipeCell\(Clone\)\] _Items/Pics/Torch"));
		Play.Do("click RecipeCell(Clone)", "click countIncButton", "click countIncButton");
		Assert.Contains("ingredientCount: \"3/3\"", Play.Do("show"));
		Assert.True(Green(UI.commonCraft.ingredientsList[0].ingredientCount));
		Assert.Equal("3/2", UI.commonCraft.ingredientsList[1].ingredientCount.text);
		Assert.False(Green(UI.commonCraft.ingredientsList[1].ingredientCount));
		Assert.Contains("state: Character", Play.Do("click craftButton", "show"));

		// Decrements stop at 1, so the count goes 3, 2, 1, 1, and then 2 after the increment.
		Play.Do("click countDecButton", "click countDecButton", "click countDecButton", "click countIncButton");
		Assert.Equal("2", UI.commonCraft.countText.text);
		Assert.True(Green(UI.commonCraft.ingredientsList[1].ingredientCount));
		// Starting takes the first unit's ingredients at once, one 10002 and one 10003, shown as
		// -1.
		string making = Play.Do("click craftButton", "show");
		Assert.Contains("state: Game", making);
		Assert.Contains("processText: \"Making: 0/2\"", making);
		Assert.Contains("text: \"-1\"", making);
		Assert.Equal(2, Play.Count(10002));
		// Progress is halfway after 1 s, so a unit takes about 2 s. Once the first unit is done,
		// the second unit's ingredients are taken, leaving the bark at 0.
		Assert.Contains("processProgressBar: 0.50", Play.Do("wait 1", "show"));
		string one = Play.Do("wait 1.1", "show");
		Assert.Contains("processText: \"Making: 1/2\"", one);
		Assert.Contains("text: \"+1\"", one);
		Assert.Equal(1, Play.Count(100001));
		Assert.Equal(0, Play.Count(10003));
		Assert.DoesNotContain("processText", Play.Do("wait 2", "show"));
		Assert.Equal(2, Play.Count(100001));
		// Both torches are made, and one 10002 is left of the three.
		Assert.Equal(1, Play.Count(10002));
	}

	[Fact]
	public void EachTabListsTheRecipesOfItsType()
	{
		Play.NewGame();
		Play.Do("click bagButton", "click commonCraftButton");
		foreach (CHARACTER_UI_CommonCraft.CHARACTER_UI_CommonCraft_Type list in UI.commonCraft.lists)
		{
			string screen = Play.Do("click " + list.type + "/typeButton", "show");
			// Each type's cell count must equal the number of recipes of that type in CRAFT.
			int recipes = System.Array.FindAll(CRAFT.Instance.items, r => r.type == list.type).Length;
			Assert.Equal(recipes, Regex.Matches(screen, @"RecipeCell\(Clone\)\]").Count);
		}
	}

	[Fact]
	public void CancelAHitAndASkipStopCraftingAndOnlyAFinishedAdSkips()
	{
		Play.NewGame();
		Play.Give(10002, 6);
		Play.Give(10003, 6);
		string craft = "click bagButton\nclick commonCraftButton\nclick RecipeCell(Clone)\nclick countIncButton\nclick countIncButton\nclick craftButton";
		Play.Do(craft.Split('\n'));
		// Cancel after 0.5 s stops crafting with no torch made, and the first unit's wood is not
		// returned, leaving 5.
		Assert.DoesNotContain("processText", Play.Do("wait 0.5", "click cancelButton", "wait 2.1", "show"));
		Assert.Equal(0, Play.Count(100001));
		Assert.Equal(5, Play.Count(10002));

		Play.Do(craft.Split('\n'));
		// A hit on the player also stops crafting.
		Play.Player.GetHit(1f);
		Assert.DoesNotContain("processText", Play.Do("wait 2.1", "show"));
		Assert.Equal(0, Play.Count(100001));

		Play.Do(craft.Split('\n'));
		// After one unit, a skip with no ready ad, or with a skipped ad, leaves it at 1/3; a
		// finished ad completes the other 2 at once.
		Play.Do("wait 2.2", "click skipCraftButton");
		Advertisement.ReadyForTest(ShowResult.Skipped);
		Assert.Contains("Making: 1/3", Play.Do("click skipCraftButton", "wait 0.1", "show"));
		Advertisement.ReadyForTest(ShowResult.Finished);
		string skipped = Play.Do("click skipCraftButton", "wait 0.1", "show");
		Assert.DoesNotContain("processText", skipped);
		Assert.Contains("text: \"+2\"", skipped);
		// The totals are 6, less one unit each for the two stopped runs and three units here,
		// which leaves 1 of each ingredient.
		Assert.Equal(3, Play.Count(100001));
		Assert.Equal(1, Play.Count(10002));
		Assert.Equal(1, Play.Count(10003));
	}
	#endregion

	[Fact]
	public void APlacedBonfireOpensItsRecipesAndCooks()
	{
		Play.NewGame();
		Play.Give(60007);
		Play.Give(20001, 2);
		Play.Do("click bagButton");
		Play.Select(60007);
		// Builds the bonfire on the ground 30 degrees down, in front of the player.
		Play.Do("click buildButton", "look 0 -30", "wait 0.5", "click buildButton");
		Assert.Contains("[actionButton] _Items/Pics/Bonfire", Play.Do("wait 0.5", "show"));
		string recipes = Play.Do("click actionButton", "show");
		// The bonfire lists cooking recipes but not the torch. Two meat make 2/2, and 6.2 s cook
		// both.
		Assert.Contains("[RecipeCell(Clone)] _Items/Pics/CookedMeat", recipes);
		Assert.Contains("[RecipeCell(Clone)] _Items/Pics/BakedPumpkin", recipes);
		Assert.DoesNotContain("Pics/Torch", recipes);
		Assert.Contains("ingredientCount: \"2/2\"", Play.Do("click RecipeCell(Clone)", "click countIncButton", "show"));
		Play.Do("click craftButton", "wait 6.2");
		Assert.Equal(2, Play.Count(20002));
		Assert.Equal(0, Play.Count(20001));
	}

	[Fact]
	public void ADeadAnimalIsLootedOneByOneOrAllAndClosesWhenEmpty()
	{
		Play.NewGame();
		Play.Give(20001, 1);
		Animal deer = Play.Animal("Deer");
		deer.GetHit(1000f);
		WalkTo(deer.transform);
		Assert.Contains("[actionButton] Pics/Hand", Play.Do("show"));
		string corpse = Play.Do("click actionButton", "show");
		Assert.Contains("name: \"Deer\"", corpse);
		Container container = deer.GetComponent<Container>();
		// There is one cell per container item; clicking the first cell takes the meat and leaves
		// only the hide.
		Assert.Equal(container.items.Count, Regex.Matches(corpse, @"ContainerCell\(Clone\)\]").Count);
		int meat = container.items.Find(i => i.ID == 20001).count, hide = container.items.Find(i => i.ID == 10004).count;

		Play.Do("click ContainerCell(Clone)");
		Assert.Equal(1 + meat, Play.Count(20001));
		Assert.Single(container.items);
		// Take all returns to play, and the emptied corpse offers no action afterwards.
		Assert.Contains("state: Game", Play.Do("click takeAllButton", "show"));
		Assert.Equal(hide, Play.Count(10004));
		Assert.DoesNotContain("[actionButton]", Play.Do("wait 0.2", "show"));

		Animal wolf = Play.Animal("Wolf");
		wolf.GetHit(1000f);
		WalkTo(wolf.transform);
		Play.Do("click actionButton");
		// Clicks cells one at a time, at most three times; the container closes itself once it is
		// empty.
		for (int i = 0; i < 3 && Game.Instance.state == Game.GameState.Character; i++)
		{
			Play.Do("click ContainerCell(Clone)");
		}
		Assert.Equal(Game.GameState.Game, Game.Instance.state);
		Assert.True(Play.Count(10004) > hide);
	}

	[Fact]
	public void ATorchLightsBurnsDownWithPlayTimeFadesAndGoesOutUnderWater()
	{
		Play.NewGame();
		ITEM_TORCH torch = (ITEM_TORCH)Play.Give(100001);
		Torch fire = Play.Player.torchScript;
		Play.Do("click bagButton");
		Equip(100001);
		Play.Do("click closeBagButton");
		Assert.True(Play.Player.torch.activeSelf);
		// The torch lights at intensity 2 with an emission rate of 10.
		Assert.Equal(2f, fire.light.intensity);
		Assert.Equal(10f, fire.flame.emissionRate);
		Play.Do("wait 3");
		// Three seconds of play take about 3 s off its time. A second with the bag open takes
		// none, and the bag shows 98%.
		Assert.InRange(torch.time, 116.9f, 117.1f);
		Assert.Contains("itemTime: \"98%\"", Play.Do("click bagButton", "wait 1", "click leftHand/selectButton", "show"));
		Assert.InRange(torch.time, 116.9f, 117.1f);

		// With 0.5 s left, the torch fades partway and then goes fully out.
		torch.time = 0.5f;
		Play.Do("click closeBagButton", "wait 0.75");
		Assert.InRange(fire.light.intensity, 0.5f, 1.9f);
		Assert.InRange(fire.flame.emissionRate, 2.5f, 9.5f);
		Play.Do("wait 1.5");
		Assert.Equal(0f, fire.light.intensity);
		Assert.Equal(0f, fire.flame.emissionRate);

		ITEM_TORCH fresh = (ITEM_TORCH)Play.Give(100001);
		Play.Do("click bagButton");
		Equip(100001);
		// A fresh torch is carried into the lake; underwater its time drops to 0 and the light
		// stays out.
		Play.Do("click closeBagButton", "look -90 0", "stick 0 1", "wait 5");
		Assert.True(Level.Instance.UnderWater);
		Assert.Equal(0f, fresh.time);
		Play.Do("wait 2");
		Assert.Equal(0f, fire.light.intensity);
	}

	[Fact]
	public void RewardedAdsRefillHealthAndSatietyOnlyWhenFinished()
	{
		Play.NewGame();
		Play.Player.Health = 40f;
		Play.Player.Satiety = 30f;
		Assert.Contains("health 40/100 satiety 30 ", Play.Do("click healthButton", "click satietyButton", "show"));
		// Before ReadyForTest no ad is shown, and skipped or failed ads change nothing.
		Assert.Equal(0, Advertisement.shown);
		foreach (ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed })
		{
			Advertisement.ReadyForTest(result);
			Assert.Contains("health 40/100 satiety 30 ", Play.Do("click healthButton", "click satietyButton", "show"));
		}
		Advertisement.ReadyForTest(ShowResult.Finished);
		// Each finished ad fills its own stat to 100. The six ads shown are two clicks each for
		// skipped and failed plus the two finished ones.
		Assert.Contains("health 100/100 satiety 30 ", Play.Do("click healthButton", "show"));
		Assert.Contains("health 100/100 satiety 100 ", Play.Do("click satietyButton", "show"));
		Assert.Equal(6, Advertisement.shown);
	}
}
