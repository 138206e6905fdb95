// Attacks, the bow and crossbow, animals, world streaming and the boomerang, played through the
// host's scenes: one test per job, then the rules they rest on.
using System.Collections.Generic;
using Survival;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests share the host's scene and singletons, so each one begins with Play.NewGame. Damage
/// checks allow a band of 0.8 to 1.2 times the expected hit: for example, a 20-damage arrow takes
/// 16 to 24 off the deer's 30 health.
/// </summary>
public class CombatTests
{
	/// <summary>
	/// These are scene points the tests rely on: the tree worked as trees.dictionary[1], the stone
	/// worked as stones.dictionary[1], and the place where the deer comes back.
	/// </summary>
	static readonly Vector3 treeAt = new Vector3(20f, 0f, 32f), stoneAt = new Vector3(24f, 0f, 31f), deerPoint = new Vector3(8f, 0f, 44f);

	static LocationController Location => LocationController.Instance;
	static Weapons Hands => Play.Player.weapons;

	/// <summary>Puts the item with this id from the bag on, as the bag's equip button does.</summary>
	static void Equip(int id)
	{
		// Opens the bag first and closes it afterwards, so callers start and end in play;
		// InventoryTests has its own Equip, which expects the bag to be open already.
		Play.Do("click bagButton");
		Play.Select(id);
		Play.Do("click equipButton", "click closeBagButton");
	}

	/// <summary>Stands the player at a point, looking level at another.</summary>
	static void Stand(Vector3 at, Vector3 lookAt)
	{
		Play.Player.transform.position = at;
		// Yaw is the atan2 of the x and z offsets: from (20, 0, 30.5) to the tree at (20, 0, 32)
		// it is 0, facing +z, and a target straight to +x gives 90.
		Play.Player.fps.SetYRotation(Mathf.Atan2(lookAt.x - at.x, lookAt.z - at.z) * Mathf.Rad2Deg);
	}

	/// <summary>The live scenery object so named (any, for null) standing at a point, or null.</summary>
	static GameObject At(string name, Vector3 point) => Play.All<Renderer>().Find(r => (name == null || r.gameObject.name == name) && Vector3.Distance(r.transform.position, point) < 0.1f)?.gameObject;

	/// <summary>
	/// Returns the name of the clip last recorded on the host's UISounds source, such as
	/// Sounds/tree after a blow on a tree.
	/// </summary>
	static string LastSound() => GameHost.Find("UISounds").GetComponent<AudioSource>().lastPlayed.name;

	/// <summary>
	/// Takes Clone() of the catalogue entry, so tests can put items straight into the hand slots
	/// without going through the bag.
	/// </summary>
	static ITEM Item(int id) => System.Array.Find(ITEMS_DB.Instance.items, i => i.item.ID == id).item.Clone();

	#region Melee
	[Fact]
	public void HoldingAttackWithTheAxeChopsATreeUntilItFalls()
	{
		Play.NewGame();
		Equip(30201);
		ITEM_WEAPON axe = (ITEM_WEAPON)Hands.RightHand;
		// Walks 2.4 s towards the pine, draws the weapon and holds attack for 2.2 s; the Pine
		// label and a +1 to +3 yield show that the tree was struck.
		string screen = Play.Do("stick 0 1", "wait 2.4", "stick 0 0", "click weaponButton", "press attackButton", "wait 2.2", "show");
		Assert.Contains("text: \"Pine\"", screen);
		Assert.Matches("text: \"\\+[1-3]\"", screen);
		// Three swings at the axe's pace of 0.8 s, each wearing it by 0.3.
		Assert.Equal(149.1f, axe.durability, 3);
		// Holding on for 12 s more fells the tree: ten wood and ten bark in all, and its model
		// leaves the scene.
		screen = Play.Do("wait 12", "release attackButton", "show");
		Assert.Equal(10, Play.Count(10002));
		Assert.Equal(10, Play.Count(10003));
		Assert.DoesNotContain("Tree_LOD 3.4m ahead", screen);
		Assert.Null(At("Tree_LOD", treeAt));
	}

	[Fact]
	public void TreeYieldsOneToThreeWoodAndBarkPerFellingThenFallsWithWhatIsLeft()
	{
		Play.NewGame();
		// Works on the tree record directly and forces its durability low, so that a single
		// HitTarget becomes the felling blow.
		Trees.TreeInstance tree = Location.trees.dictionary[1];
		Stand(treeAt - new Vector3(0f, 0f, 1.5f), treeAt);
		// An ordinary blow only wears durability, here down to between 12 and 13, and yields
		// nothing.
		Play.Player.HitTarget();
		Assert.InRange(tree.durability, 12f, 13f);
		Assert.Equal(0, Play.Count(10002));
		tree.durability = 1f;
		// The felling blow gives 1 to 3 wood with as much bark. It takes that amount from the ten
		// in woodCount and resets durability to 15.
		Play.Player.HitTarget();
		int got = Play.Count(10002);
		Assert.InRange(got, 1, 3);
		Assert.Equal(got, Play.Count(10003));
		Assert.Equal(10 - got, tree.woodCount);
		Assert.Equal(15f, tree.durability);
		tree.durability = 1f;
		tree.woodCount = 4;
		// With woodCount at 4, the last felling gives all four bark and marks the tree destroyed;
		// its model stays for about 6 s and is then gone.
		Play.Player.HitTarget();
		Assert.Equal(got + 4, Play.Count(10003));
		Assert.True(tree.destroyed);
		Assert.NotNull(At("Tree_LOD", treeAt));
		Play.Do("wait 6.1");
		Assert.Null(At("Tree_LOD", treeAt));
	}

	[Fact]
	public void StoneYieldsOneToThreeChangesItsStageAndGoesWithTheLastOnes()
	{
		Play.NewGame();
		Stones.StoneInstance stone = Location.stones.dictionary[1];
		// Stands 2.5 m back and aims 1 m above the stone's base, so the ray meets the rock.
		Stand(stoneAt - new Vector3(0f, 0f, 2.5f), stoneAt + Vector3.up);
		// One felling blow with this many left.
		void Mine(int left)
		{
			stone.durability = 1f;
			stone.stoneCount = left;
			Play.Player.HitTarget();
			Play.Do("wait 0.1");
		}
		// With twelve left the stone stays in stage 0, and the yield comes off stoneCount.
		Mine(12);
		int got = Play.Count(10001);
		Assert.InRange(got, 1, 3);
		Assert.Equal(12 - got, stone.stoneCount);
		Assert.Equal(0, stone.state);
		// Of fifteen in three models, ten left is the second stage and five the third: lower models.
		Mine(10);
		Assert.Equal(1, stone.state);
		// Each stage swaps the model, which shows in the box collider's height: 1.8 in stage 1 and
		// 1.6 in stage 2.
		Assert.Equal(1.8f, At("Stone_", stoneAt).GetComponent<BoxCollider>().size.y, 3);
		Assert.Contains("text: \"Boulder\"", Play.Do("show"));
		Mine(5);
		Assert.Equal(2, stone.state);
		Assert.Equal(1.6f, At("Stone_", stoneAt).GetComponent<BoxCollider>().size.y, 3);
		int before = Play.Count(10001);
		// With four left, the blow yields all four and removes the stone from the scene.
		Mine(4);
		Assert.Equal(before + 4, Play.Count(10001));
		Assert.True(stone.destroyed);
		Assert.Null(At("Stone_", stoneAt));
	}

	[Fact]
	public void EachHitWearsTheWeaponByAThirdAndAWornOutOneBreaksBackIntoTheBag()
	{
		Play.NewGame();
		Sounds.SoundEnabled = true;
		Equip(30201);
		ITEM_WEAPON axe = (ITEM_WEAPON)Hands.RightHand;
		Play.Do("click weaponButton");
		Stand(treeAt - new Vector3(0f, 0f, 2f), treeAt);
		// One hit on the tree wears the axe from 150 to 149.7 and plays the tree sound.
		Play.Player.HitTarget();
		Assert.Equal(149.7f, axe.durability, 3);
		Assert.Equal("Sounds/tree", LastSound());
		// Turned away from the tree, the swing meets nothing: the axe takes no wear and the plain
		// attack sound plays.
		Stand(treeAt - new Vector3(0f, 0f, 2f), treeAt - Vector3.forward * 10f);
		Play.Player.HitTarget();
		Assert.Equal(149.7f, axe.durability, 3);
		Assert.Equal("Sounds/attack", LastSound());
		// The wolf is put 2 m ahead on that line; one hit takes 9.6 to 14.4 off its 40 health,
		// which is the axe's 12 damage times 0.8 to 1.2.
		Animal wolf = Play.Animal("Wolf");
		wolf.transform.position = treeAt - Vector3.forward * 4f;
		Play.Player.HitTarget();
		Assert.InRange(wolf.Health, 40f - 14.4f, 40f - 9.6f);
		// At 0.2 durability the next hit breaks the axe: it goes back to the bag, the right hand
		// empties and damage falls to the fist's 5.
		axe.durability = 0.2f;
		Play.Player.HitTarget();
		Assert.True(axe.broken);
		Assert.Contains(axe, Play.Player.inventory.items);
		Assert.Null(Hands.RightHand);
		Assert.Equal(5, Hands.damage);
		Assert.Contains("<attackButton> Pics/Fist", Play.Do("show"));
	}
	#endregion

	#region Bow and crossbow
	[Fact]
	public void BowShootsANockedArrowThatHurtsTheDeerAndLabelsItForFourSeconds()
	{
		Play.NewGame();
		Play.Give(30501);
		Play.Give(40001, 2);
		Equip(30501);
		Equip(40001);
		// Once drawn, the attack button shows the equipped arrows, two of them.
		Assert.Contains("<attackButton> _Items/Pics/Arrow x2", Play.Do("click weaponButton", "look -26.6 4", "show"));
		// After 0.5 s of holding, an arrow is nocked on the bow; released after 1.1 s in all, it
		// flies and uses up one arrow.
		Play.Do("press attackButton", "wait 0.5");
		Assert.NotNull(GameHost.Find("bowArrowPos/Arrow"));
		string screen = Play.Do("wait 0.6", "release attackButton", "wait 0.8", "show");
		Assert.Contains("<attackButton> _Items/Pics/Arrow x1", screen);
		Assert.Contains("text: \"Deer\"", screen);
		// The deer's health falls by 16 to 24, the bow and arrow's 20 damage within the 0.8 to 1.2
		// band.
		Assert.InRange(Play.Animal("Deer").Health, 30f - 24f, 30f - 16f);
		Assert.DoesNotContain("text: \"Deer\"", Play.Do("wait 4", "show"));
		// With the second arrow spent, the button shows the empty picture and Ammo is null.
		screen = Play.Do("press attackButton", "wait 1.1", "release attackButton", "show");
		Assert.Contains("<attackButton> Pics/ArrowEmpty x0", screen);
		Assert.Null(Hands.Ammo);
	}

	[Fact]
	public void ArrowFliesUnderGravityAndStopsOnTheGround()
	{
		Play.NewGame();
		Play.Give(30501);
		Play.Give(40001, 5);
		Equip(30501);
		Equip(40001);
		// The arrow is shot facing back along -z from z = 20, after a 1.05 s draw.
		Play.Do("click weaponButton", "look 180 0", "press attackButton", "wait 1.05", "release attackButton");
		Arrow arrow = Play.All<Arrow>()[0];
		Rigidbody body = arrow.GetComponent<Rigidbody>();
		Assert.Null(arrow.transform.parent);
		Assert.Equal(20f, arrow.damage);
		Play.Do("wait 0.2");
		// 0.2 s later it is falling faster than 1 m/s and has passed z = 15; a second after that
		// it has landed and no Arrow is left in the scene.
		Assert.True(body.velocity.y < -1f);
		Assert.True(arrow.transform.position.z < 15f);
		Play.Do("wait 1");
		Assert.Empty(Play.All<Arrow>());
	}

	[Fact]
	public void CrossbowShootsOnlyWhenItsEventsHaveReloadedAndArmedIt()
	{
		Play.NewGame();
		Play.Give(30601);
		Play.Give(40002, 2);
		Equip(40002);
		Equip(30601);
		// While attack is held, by 0.3 s the bolt sits in the crossbow but none has flown; by 0.6
		// s one has been shot with 30 damage, leaving one of the two.
		Play.Do("click weaponButton", "look 180 0", "press attackButton", "wait 0.3");
		Assert.NotNull(GameHost.Find("crossbowBoltModelPos/Bolt"));
		Assert.Empty(Play.All<Arrow>());
		Play.Do("wait 0.3");
		Arrow bolt = Play.All<Arrow>()[0];
		Assert.Equal(30f, bolt.damage);
		Assert.Equal(1, Hands.Ammo.count);
		// The shot's own clip reloads and arms again before the next one.
		Play.Do("wait 1.3");
		// There is still one after 1.3 s more; the second shot goes within the next 0.4 s and
		// empties the ammo slot.
		Assert.Equal(1, Hands.Ammo.count);
		string screen = Play.Do("wait 0.4", "release attackButton", "show");
		Assert.Contains("<attackButton> Pics/BoltEmpty x0", screen);
		Assert.Null(Hands.Ammo);
	}

	[Fact]
	public void RangedDamageIsTheWeaponsPlusMatchingAmmoAndNothingWithout()
	{
		// Sets the slots directly. Bow with arrows gives 20, bow with bolts 0, crossbow with bolts
		// 30, and crossbow with arrows or with no ammo 0; 30101 gives its own 10 with no ammo.
		Play.NewGame();
		Hands.Ammo = Item(40001);
		Hands.RightHand = Item(30501);
		Assert.Equal(20, Hands.damage);
		Hands.Ammo = Item(40002);
		Assert.Equal(0, Hands.damage);
		Hands.RightHand = Item(30601);
		Assert.Equal(30, Hands.damage);
		Hands.Ammo = Item(40001);
		Assert.Equal(0, Hands.damage);
		Hands.Ammo = null;
		Assert.Equal(0, Hands.damage);
		Hands.RightHand = Item(30101);
		Assert.Equal(10, Hands.damage);
	}
	#endregion

	#region Animals
	[Fact]
	public void WolfChasesAndBitesThePlayerThenDiesIntoALootContainer()
	{
		Play.NewGame();
		Play.Give(30202);
		Equip(30202);
		// Turning 28 degrees, walking for 4.5 s and then standing for 8 s lets the wolf reach 1.3
		// m and bite.
		string screen = Play.Do("look 28 0", "stick 0 1", "wait 4.5", "stick 0 0", "wait 8", "show");
		Assert.Contains("Wolf(Clone) 1.3m ahead", screen);
		Assert.True(Play.Player.Health < 100f);
		// Six seconds of holding attack with 30202 kill the wolf. The corpse then offers the hand
		// action, which opens a container named Wolf that holds Hide.
		screen = Play.Do("click weaponButton", "press attackButton", "wait 6", "release attackButton", "show");
		Assert.True(Play.Animal("Wolf").IsDead);
		Assert.Contains("[actionButton] Pics/Hand", screen);
		screen = Play.Do("click actionButton", "show");
		Assert.Contains("name: \"Wolf\"", screen);
		Assert.Contains("_Items/Pics/Hide", screen);
	}

	[Fact]
	public void WolfKilledWhileBitingBitesNoMore()
	{
		Play.NewGame();
		Animal wolf = Play.Animal("Wolf");
		// A bite is started 1.2 m ahead and the wolf is killed 0.1 s in; a second later the
		// player's health is still the full 100.
		wolf.transform.position = Play.Player.transform.position + Vector3.forward * 1.2f;
		wolf.Attack(Play.Player.transform);
		Play.Do("wait 0.1");
		wolf.GetHit(1000f);
		Play.Do("wait 1");
		Assert.Equal(100f, Play.Player.Health);
	}

	[Fact]
	public void HitAnimalsFightBackOrFleeAsTheirKindSays()
	{
		Play.NewGame();
		Animal wolf = Play.Animal("Wolf"), deer = Play.Animal("Deer");
		Vector3 player = Play.Player.transform.position;
		// Both animals are about 19.8 m away, 14 m along each of two axes. Hit once, the wolf
		// closes to under 17 m and the deer flees beyond 21 m.
		wolf.transform.position = player + new Vector3(14f, 0f, 14f);
		deer.transform.position = player + new Vector3(-14f, 0f, 14f);
		Play.Do("wait 0.1");
		wolf.GetHit(1f);
		deer.GetHit(1f);
		Play.Do("wait 1");
		Assert.True(Vector3.Distance(player, wolf.transform.position) < 17f);
		Assert.True(Vector3.Distance(player, deer.transform.position) > 21f);
		// Hit from beyond the leave distance, even the wolf runs off.
		wolf.transform.position = player + new Vector3(0f, 0f, 30f);
		Play.Do("wait 0.1");
		wolf.GetHit(1f);
		Play.Do("wait 1");
		Assert.True(Vector3.Distance(player, wolf.transform.position) > 31f);
	}

	[Fact]
	public void CorpseGoesAfterTheRemoveTimeAndTheAnimalComesBackAsTheDayAndFacingAllow()
	{
		Play.NewGame();
		// Shortens the entry at index 1 of animalData to 1 s before removal and 1 s before
		// respawn.
		AnimalData data = Location.animalController.animalData[1];
		data.removeTime = 1f;
		data.spawnTime = 1f;
		Animal deer = Play.Animal("Deer");
		deer.GetHit(100f);
		Container corpse = deer.GetComponent<Container>();
		// Once dead, the deer moves to layer 16, and its Container holds 1 to 3 of 20001 and 1 to
		// 2 of 10004.
		Assert.Equal(16, deer.gameObject.layer);
		Assert.InRange(corpse.items.Find(i => i.ID == 20001).count, 1, 3);
		Assert.InRange(corpse.items.Find(i => i.ID == 10004).count, 1, 2);
		Play.Do("wait 1.2");
		Assert.Null(Play.Animal("Deer"));
		// A timing curve that is 0 all day keeps the deer from coming back.
		data.animalTiming = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));
		Play.Do("wait 2");
		Assert.Null(Play.Animal("Deer"));
		// With the curve at 1, the deer still stays away while the player is turned to yaw 180; it
		// reappears at deerPoint once the player is turned back to 0.
		data.animalTiming = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
		Play.Player.fps.SetYRotation(180f);
		Play.Do("wait 1");
		Assert.Null(Play.Animal("Deer"));
		Play.Player.fps.SetYRotation(0f);
		Play.Do("wait 0.5");
		Assert.Equal(deerPoint, Play.Animal("Deer").transform.position);
	}

	[Fact]
	public void FarAnimalsHideAndShowAgainNearer()
	{
		Play.NewGame();
		Animal deer = Play.Animal("Deer");
		// At 78 m and at 72 m from the deer it stays hidden with its skin renderer off; at 60 m it
		// shows again.
		Play.Player.transform.position = deerPoint - new Vector3(0f, 0f, 78f);
		Play.Do("wait 0.5");
		Assert.True(deer.isHidded);
		Assert.False(deer.skin.enabled);
		Play.Player.transform.position = deerPoint - new Vector3(0f, 0f, 72f);
		Play.Do("wait 0.5");
		Assert.True(deer.isHidded);
		Play.Player.transform.position = deerPoint - new Vector3(0f, 0f, 60f);
		Play.Do("wait 0.5");
		Assert.False(deer.isHidded);
		Assert.True(deer.skin.enabled);
	}
	#endregion

	#region World streaming
	[Fact]
	public void SceneryStreamsAroundThePlayerAndFelledOrMinedOutNeverComesBack()
	{
		// The first tree and stone are felled and mined out with one blow each, by setting their
		// durability and count to 1 first.
		string screen = Play.NewGame();
		Assert.Contains("Tree_LOD 12.2m ahead", screen);
		Assert.Contains("Stone_ 11.7m 20° right", screen);
		Location.trees.dictionary[1].durability = 1f;
		Location.trees.dictionary[1].woodCount = 1;
		Location.stones.dictionary[1].durability = 1f;
		Location.stones.dictionary[1].stoneCount = 1;
		Stand(treeAt - new Vector3(0f, 0f, 1.5f), treeAt);
		Play.Player.HitTarget();
		Stand(stoneAt - new Vector3(0f, 0f, 2.5f), stoneAt + Vector3.up);
		Play.Player.HitTarget();
		Stand(new Vector3(20f, 0f, 20f), treeAt);
		// After walking back for 3 s and then moving to z = -700, no Tree or Stone is left; on
		// return the others come back, but not those two.
		Play.Do("stick 0 -1", "wait 3", "stick 0 0");
		Play.Player.transform.position = new Vector3(20f, 0f, -700f);
		Play.Do("wait 0.5");
		Assert.Empty(Play.All<Stone>());
		Assert.Empty(Play.All<Tree>());
		Play.Player.transform.position = new Vector3(20f, 0f, 20f);
		screen = Play.Do("wait 0.5", "show");
		Assert.DoesNotContain("Tree_LOD 12.2m ahead", screen);
		Assert.DoesNotContain("Stone_ 11.7m 20° right", screen);
		Assert.Contains("Tree_LOD 16.0m 18° left", screen);
		Assert.Contains("Stone_ 19.3m 21° left", screen);
		// The next tree, at (15, 0, 35), is streamed in with its Tree component.
		Assert.NotNull(At("Tree_LOD", new Vector3(15f, 0f, 35f)).GetComponent<Tree>());
	}

	[Fact]
	public void TreesTakeTheDetailTheirDistanceAsksAndShadowsOnlyNear()
	{
		Play.NewGame();
		// Near the tree it casts shadows; from z = 0, 32 m off, it keeps its Tree component but
		// casts no shadows.
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, At("Tree_LOD", treeAt).GetComponent<Renderer>().shadowCastingMode);
		Play.Player.transform.position = new Vector3(20f, 0f, 0f);
		Play.Do("wait 0.1");
		GameObject tree = At("Tree_LOD", treeAt);
		Assert.NotNull(tree.GetComponent<Tree>());
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, tree.GetComponent<Renderer>().shadowCastingMode);
		// Outside the 3 x 3 chunks round the player, within 500 m: the far model, no shadows.
		Play.Player.transform.position = new Vector3(20f, 0f, -300f);
		Play.Do("wait 0.1");
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, At("FarTree", treeAt).GetComponent<Renderer>().shadowCastingMode);
		Assert.Null(At("Tree_LOD", treeAt));
		// From z = -10 some model stands at the tree's spot without a Tree component; from z =
		// -700 nothing stands there.
		Play.Player.transform.position = new Vector3(20f, 0f, -10f);
		Play.Do("wait 0.1");
		Assert.Null(At(null, treeAt).GetComponent<Tree>());
		Play.Player.transform.position = new Vector3(20f, 0f, -700f);
		Play.Do("wait 0.1");
		Assert.Null(At(null, treeAt));
	}

	[Fact]
	public void StonesKeepToTheNearChunksAndBushesToSeventyMetres()
	{
		Play.NewGame();
		// From z = -35, the bush at (17, 0, 30) is 65.1 m off and shows, while the one at (23, 0,
		// 37) is 72.1 m off and does not.
		Play.Player.transform.position = new Vector3(20f, 0f, -35f);
		Play.Do("wait 0.1");
		Assert.NotNull(At("Bush", new Vector3(17f, 0f, 30f)));
		Assert.Null(At("Bush", new Vector3(23f, 0f, 37f)));
		// At z = -75 the stone remains, without shadows, and the near bush, now 105 m off, is
		// gone; at z = -150 the stone is gone too.
		Play.Player.transform.position = new Vector3(20f, 0f, -75f);
		Play.Do("wait 0.1");
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, At("Stone_", stoneAt).GetComponent<Renderer>().shadowCastingMode);
		Assert.Null(At("Bush", new Vector3(17f, 0f, 30f)));
		Play.Player.transform.position = new Vector3(20f, 0f, -150f);
		Play.Do("wait 0.1");
		Assert.Null(At("Stone_", stoneAt));
	}

	[Fact]
	public void ChunkMaskTakesTheNeighboursFacingThePlayersChunk()
	{
		// For the arguments 3, 4, 1, 0, the mask lists three near groups, each with its group
		// indexes and a 2 x 2 grid of chosen chunks, and spans groups (3, 3) to (4, 4).
		var mask = new LocationChunksMask(3, 4, 1, 0);
		Assert.Equal(new int[] { 4, 4 }, mask.nearGroups[0].groupIndexes);
		Assert.Equal(new bool[,] { { true, true }, { false, false } }, mask.nearGroups[0].chunks);
		Assert.Equal(new int[] { 3, 3 }, mask.nearGroups[1].groupIndexes);
		Assert.Equal(new bool[,] { { false, true }, { false, true } }, mask.nearGroups[1].chunks);
		Assert.Equal(new int[] { 4, 3 }, mask.nearGroups[2].groupIndexes);
		Assert.Equal(new bool[,] { { false, true }, { false, false } }, mask.nearGroups[2].chunks);
		Assert.Equal(new int[] { 3, 3 }, mask.minGroupIndex);
		Assert.Equal(new int[] { 4, 4 }, mask.maxGroupIndex);
	}
	#endregion

	#region Boomerang
	/// <summary>
	/// Builds a boomerang by hand at the camera. It has no gravity, a model child, and one trail
	/// switched off, so the test can see StartBoomerang turn the trail on. Layer 15 is its enemy
	/// layer and is also among the layers it collides with.
	/// </summary>
	static Boomerang Throw(Vector3 velocity, float lifeTime)
	{
		var go = new GameObject("Boomerang");
		go.transform.position = Camera.main.transform.position;
		go.AddComponent<Rigidbody>().useGravity = false;
		Boomerang boomerang = go.AddComponent<Boomerang>();
		boomerang.model = new GameObject("model");
		boomerang.model.transform.SetParent(go.transform, false);
		var trail = new GameObject("trail");
		trail.transform.SetParent(go.transform, false);
		boomerang.trails = new TrailRenderer[] { trail.AddComponent<TrailRenderer>() };
		boomerang.trails[0].enabled = false;
		trail.SetActive(false);
		boomerang.lifeTime = lifeTime;
		boomerang.enemyLayer = 15;
		boomerang.collisionLayers = new int[] { 11, 12, 13, 14, 15 };
		boomerang.damage = 10f;
		boomerang.StartBoomerang(velocity);
		return boomerang;
	}

	[Fact]
	public void BoomerangSpinsToTheDeerHurtsItAndEnds()
	{
		Play.NewGame();
		Animal deer = Play.Animal("Deer");
		// Thrown at 20 m/s toward a point 0.75 m above the deer's base, with 5 s of life.
		Boomerang boomerang = Throw((deer.transform.position + Vector3.up * 0.75f - Camera.main.transform.position).normalized * 20f, 5f);
		Play.Do("wait 0.1");
		Assert.True(boomerang.trails[0].enabled);
		Assert.NotEqual(Quaternion.identity, boomerang.model.transform.localRotation);
		Play.Do("wait 1.5");
		// Within 1.6 s it has hit the deer, hurt it by its 10 damage times 0.8 to 1.2, shown the
		// label and destroyed itself, so the Unity null check is true.
		Assert.True(boomerang == null);
		Assert.InRange(deer.Health, 30f - 12f, 30f - 8f);
		Assert.Contains("text: \"Deer\"", Play.Do("show"));
	}

	[Fact]
	public void BoomerangEndsWhenItsLifeRunsOut()
	{
		Play.NewGame();
		// Thrown up and back, clear of anything it could hit; with a 1 s life it is still alive at
		// 0.9 s and gone by 1.1 s.
		Boomerang boomerang = Throw(new Vector3(0f, 5f, -5f), 1f);
		Play.Do("wait 0.9");
		Assert.False(boomerang == null);
		Play.Do("wait 0.2");
		Assert.True(boomerang == null);
	}
	#endregion
}
