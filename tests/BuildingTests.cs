// Building, destroying buildings, the garden and doors, played through the host: the player starts
// at (20, 0, 20) on flat ground facing +z; pieces already standing are put there as placed ones
// are (the shapes are at the top of src/Survival/Buildings.cs).
using System.Text.RegularExpressions;
using Survival;
using UnityEngine;
using Xunit;

public class BuildingTests
{
	const int Foundation = 60001, Wall = 60002, Doorway = 60004, Roof = 60005, DoorItem = 60006, Bonfire = 60007, GardenItem = 60008, Furnace = 60009;

	/// <summary>Picks the building item id in the bag (given count of it) and clicks Build.</summary>
	static string StartPlacing(int id, int count = 1)
	{
		Play.Give(id, count);
		Play.Do("click bagButton");
		Play.Select(id);
		return Play.Do("click buildButton", "show");
	}

	/// <summary>Turns the view, gives placing a physics step and returns the preview's line of the screen.</summary>
	static string Aim(string look)
	{
		return Regex.Match(Play.Do("look " + look, "wait 0.2", "show"), "(?m)^preview .*$").Value;
	}

	static Transform Preview => Play.All<TempBuildingItem>()[0].transform;

	/// <summary>A building of the catalogue item id standing at x, y, z turned by yaw.</summary>
	static GameObject Put(int id, float x, float y, float z, float yaw = 0f)
	{
		ITEM_BUILDING item = (ITEM_BUILDING)System.Array.Find(ITEMS_DB.Instance.items, i => i.item.ID == id).item;
		return Object.Instantiate(Resources.Load<GameObject>(item.model), new Vector3(x, y, z), Quaternion.Euler(0f, yaw, 0f));
	}

	static void AssertAt(Vector3 position, int yaw, Transform t)
	{
		Assert.True((t.position - position).magnitude < 0.01f, "at " + t.position);
		Assert.Equal(yaw, Mathf.RoundToInt(t.eulerAngles.y) % 360);
	}

	[Fact]
	public void BuildFromTheBagPlacesWhereThePreviewIsGreenAndUsesOneEach()
	{
		Play.NewGame();
		string screen = StartPlacing(Foundation, 2);
		Assert.Contains("state: Game", screen);
		Assert.Contains("[buildButton] _Items/Pics/Foundation x2", screen);
		Assert.StartsWith("preview StoneFoundation(Clone) green", Aim("0 -30"));
		screen = Play.Do("click buildButton", "wait 0.2", "show");
		Assert.Contains("[buildButton] _Items/Pics/Foundation x1", screen);
		Assert.Contains("StoneFoundation(Clone) 2.8m ahead", screen);
		// Looking nearer aims at the floor's near half: the next one snaps beside it, 3 nearer.
		Assert.StartsWith("preview StoneFoundation(Clone) green", Aim("0 -10"));
		AssertAt(Building.Instance.floors[0].position - new Vector3(0f, 0f, 3f), 0, Preview);
		screen = Play.Do("click buildButton", "wait 0.2", "show");
		Assert.DoesNotContain("[buildButton]", screen);
		Assert.DoesNotContain("preview", screen);
		Assert.Equal(0, Play.Count(Foundation));
		Assert.Equal(2, Building.Instance.floors.Count);

		StartPlacing(Wall);
		Assert.Contains("preview", Aim("0 10"));
		screen = Play.Do("click cancelButton", "wait 0.2", "show");
		Assert.DoesNotContain("[buildButton]", screen);
		Assert.DoesNotContain("preview", screen);
		Assert.Equal(1, Play.Count(Wall));
		Assert.Empty(Building.Instance.walls);
	}

	[Fact]
	public void DestroyButtonRemovesTheFloorFacedWithWhatStandsOnIt()
	{
		Play.NewGame();
		GameObject floor = Put(Foundation, 20f, 0.1f, 21.6f);
		GameObject[] on = { Put(Wall, 20f, 0.1f, 23f), Put(Roof, 20f, 3.1f, 21.6f), Put(Doorway, 21.4f, 0.1f, 21.6f, 90f), Put(DoorItem, 21.4f, 0.1f, 21.6f, 90f), Put(Bonfire, 19.5f, 0.1f, 22f) };
		// The neighbour and the wall on its own side of the shared edge stay.
		GameObject[] beside = { Put(Foundation, 20f, 0.1f, 24.6f), Put(Wall, 20f, 0.1f, 23.2f, 180f) };
		string screen = Play.Do("look 0 -60", "wait 0.2", "show");
		Assert.Contains("text: \"FLOOR\"", screen);
		Play.Do("click destroingButton", "wait 0.1");
		Assert.True(floor == null);
		Assert.All(on, go => Assert.True(go == null, go.name));
		Assert.All(beside, go => Assert.True(go != null, go.name));
	}

	[Fact]
	public void GardenGrowsAPumpkinInAMinuteThatTheActionButtonHarvests()
	{
		Play.NewGame();
		StartPlacing(GardenItem);
		Assert.StartsWith("preview Garden(Clone) green", Aim("0 -40"));
		Play.Do("click buildButton");
		Garden garden = Assert.Single(Building.Instance.gardens);
		Assert.Equal("Pumpkin", garden.plant.name);
		string screen = Play.Do("look 0 -20", "wait 30", "show");
		Assert.Contains("text: \"GARDEN\"", screen);
		Assert.DoesNotContain("[actionButton]", screen);
		Assert.InRange(garden.plant.localScale.x, 0.4f, 0.6f);
		screen = Play.Do("wait 31", "show");
		Assert.Contains("[actionButton] _Items/Pics/PumpkinGarden", screen);
		screen = Play.Do("click actionButton", "show");
		Assert.Equal(1, Play.Count(20004));
		Assert.Contains("text: \"+1\"", screen);
		Assert.False(garden.IsEnd);
		Assert.True(garden.plant.localScale.x < 0.1f);
		Assert.DoesNotContain("[actionButton]", Play.Do("wait 0.1", "show"));
	}

	[Fact]
	public void ActionButtonOpensADoorAwayFromThePlayerAndClosesIt()
	{
		Play.NewGame();
		Put(Doorway, 20f, 0f, 21.2f);
		Door door = Put(DoorItem, 20f, 0f, 21.2f).GetComponent<Door>();
		Assert.Contains("[actionButton] _Items/Pics/Door", Play.Do("wait 0.1", "show"));
		Play.Do("click actionButton", "wait 1");
		Assert.Equal(Door.DoorState.Opened, door.state);
		// The leaf's free edge swung from the hinge's line to 1.5 beyond it, away from the player.
		Assert.True(door.joint.TransformPoint(1.5f, 0f, 0f).z > 22.6f);
		// Turned to the open leaf, the same button closes it.
		Assert.Contains("[actionButton] _Items/Pics/Door", Play.Do("look -20 0", "wait 0.1", "show"));
		Play.Do("click actionButton", "wait 1");
		Assert.Equal(Door.DoorState.Closed, door.state);
		Assert.True(Mathf.Abs(door.joint.TransformPoint(1.5f, 0f, 0f).z - 21.2f) < 0.01f);
	}

	[Fact]
	public void FoundationStandsOnTerrainWithCornersWithin14OrSnapsBesideAFreeFloorSide()
	{
		Play.NewGame();
		// Facing the lake's shore, whose steps go down 0.75 each 2 m from x = 5: corners three steps
		// apart (1.5) are too uneven, two steps apart it stands 0.1 above the higher one.
		Play.Player.transform.position = new Vector3(6f, 0f, 20f);
		StartPlacing(Foundation);
		Assert.StartsWith("preview StoneFoundation(Clone) red", Aim("-90 -46"));
		Assert.StartsWith("preview StoneFoundation(Clone) green", Aim("0 10"));
		Assert.Equal(-0.65f, Preview.position.y, 3);
		// Nor on a wall.
		Put(Wall, 4.5f, -0.75f, 20f, 90f);
		Assert.StartsWith("preview StoneFoundation(Clone) red", Aim("0 0"));

		Play.Player.transform.position = new Vector3(20f, 0f, 20f);
		GameObject floor = Put(Foundation, 20f, 0.1f, 23.5f, 30f);
		// Aimed at the ground short of a floor, it snaps to the floor's near side, turned as it is.
		Assert.StartsWith("preview StoneFoundation(Clone) green", Aim("90 -5"));
		Vector3 beside = floor.transform.TransformPoint(0f, 0f, -3f);
		AssertAt(beside, 30, Preview);
		// That side taken, it may not.
		Put(Foundation, beside.x, beside.y, beside.z, 30f);
		Assert.StartsWith("preview StoneFoundation(Clone) red", Aim("0 0"));
	}

	[Fact]
	public void WallStandsOnAFreeFloorEdgeTurnedAwayFromItsCentre()
	{
		Play.NewGame();
		GameObject floor = Put(Foundation, 20f, 0.1f, 22.2f, 90f);
		// A garden is no floor.
		Put(GardenItem, 18.3f, 0f, 20f);
		StartPlacing(Wall);
		Assert.StartsWith("preview WoodWall(Clone) red", Aim("-90 -30"));
		// The far half of the floor, its -x side in the floor's own turn.
		Assert.StartsWith("preview WoodWall(Clone) green", Aim("90 18"));
		AssertAt(floor.transform.TransformPoint(-1.4f, 0f, 0f), 0, Preview);
		// A doorway on the neighbour's side of the shared edge fills the slot.
		Put(Foundation, 20f, 0.1f, 25.2f, 90f);
		Put(Doorway, 20f, 0.1f, 23.8f, 180f);
		Assert.StartsWith("preview WoodWall(Clone) red", Aim("0 0"));
	}

	[Fact]
	public void RoofStandsOnAWallOrBesideARoofOverAFloor()
	{
		Play.NewGame();
		Put(Foundation, 20f, 0.1f, 22.2f);
		Put(Wall, 20f, 0.1f, 23.6f);
		StartPlacing(Roof);
		Assert.StartsWith("preview Roof(Clone) red", Aim("0 -40"));
		// On the wall, over its floor's centre; then that slot is taken.
		Assert.StartsWith("preview Roof(Clone) green", Aim("0 62"));
		AssertAt(new Vector3(20f, 3.1f, 22.2f), 0, Preview);
		Put(Roof, 20f, 3.1f, 22.2f);
		Assert.StartsWith("preview Roof(Clone) red", Aim("0 0"));
		// Aimed at the roof's near half from below: beside it there is no floor yet, then there is.
		Assert.StartsWith("preview Roof(Clone) red", Aim("0 23"));
		Put(Foundation, 20f, 0.1f, 19.2f);
		Assert.StartsWith("preview Roof(Clone) green", Aim("0 0"));
		AssertAt(new Vector3(20f, 3.1f, 19.2f), 0, Preview);
		Put(Roof, 20f, 3.1f, 19.2f);
		Assert.StartsWith("preview Roof(Clone) red", Aim("0 0"));
	}

	[Fact]
	public void DoorGoesIntoAnEmptyDoorwayOnly()
	{
		Play.NewGame();
		// A plain wall takes no door; a doorway takes one, no second.
		GameObject wall = Put(Wall, 20f, 0f, 22f);
		StartPlacing(DoorItem);
		Assert.StartsWith("preview Door(Clone) red", Aim("0 40"));
		Object.Destroy(wall);
		Put(Doorway, 20f, 0f, 22f, 180f);
		Assert.StartsWith("preview Door(Clone) green", Aim("0 0"));
		AssertAt(new Vector3(20f, 0f, 22f), 180, Preview);
		Put(DoorItem, 20f, 0f, 22f, 180f);
		Assert.StartsWith("preview Door(Clone) red", Aim("0 0"));

		// Aimed at a floor's near half: no door while no doorway stands on that edge, then into it.
		Play.Player.transform.position = new Vector3(30f, 0f, 20f);
		Put(Foundation, 30f, 0.1f, 22.2f);
		Assert.StartsWith("preview Door(Clone) red", Aim("0 -72"));
		Put(Doorway, 30f, 0.1f, 20.8f, 180f);
		Assert.StartsWith("preview Door(Clone) green", Aim("0 0"));
		AssertAt(new Vector3(30f, 0.1f, 20.8f), 180, Preview);
	}

	[Fact]
	public void BonfireAndFurnaceStandOnFlatGroundClearOfBuildingsOrOnAFloor()
	{
		Play.NewGame();
		// The ground aimed at is 1.3 from the wall: clear enough for a bonfire, not for a furnace.
		Put(Wall, 20f, 0f, 22.6f);
		StartPlacing(Bonfire);
		Assert.StartsWith("preview Bonfire(Clone) green", Aim("0 -40"));
		StartPlacing(Furnace);
		Assert.StartsWith("preview Furnace(Clone) red", Aim("0 0"));
		Put(Foundation, 20f, 0.1f, 19.5f);
		Assert.StartsWith("preview Furnace(Clone) green", Aim("180 0"));
		StartPlacing(Bonfire);
		Assert.StartsWith("preview Bonfire(Clone) green", Aim("0 0"));
		// The upright face of the lake shore's first step, from below it.
		Play.Player.transform.position = new Vector3(4f, -0.75f, 20f);
		Assert.StartsWith("preview Bonfire(Clone) red", Aim("-90 3"));
	}

	[Fact]
	public void GardenStandsOnTerrainOrSnapsBesideAFreeGardenSide()
	{
		Play.NewGame();
		GameObject garden = Put(GardenItem, 20f, 0f, 22.5f, 20f);
		// Behind the player a floor, which is no ground for a garden.
		Put(Foundation, 20f, 0.1f, 16.5f);
		StartPlacing(GardenItem);
		Assert.StartsWith("preview Garden(Clone) red", Aim("180 -26"));
		// Aimed at the ground short of a garden, it snaps to the garden's near side; then that is taken.
		Assert.StartsWith("preview Garden(Clone) green", Aim("180 -20"));
		Vector3 beside = garden.transform.TransformPoint(0f, 0f, -2f);
		AssertAt(beside, 20, Preview);
		Put(GardenItem, beside.x, beside.y, beside.z);
		Assert.StartsWith("preview Garden(Clone) red", Aim("0 0"));
	}

	[Fact]
	public void DestroyingADoorwayTakesItsDoorAndADoorGoesAlone()
	{
		Play.NewGame();
		// Ahead is a doorway's left post, behind a door in another doorway.
		GameObject doorway = Put(Doorway, 21.2f, 0f, 21f), door = Put(DoorItem, 21.2f, 0f, 21f);
		GameObject other = Put(Doorway, 20f, 0f, 19f), otherDoor = Put(DoorItem, 20f, 0f, 19f);
		Assert.Contains("text: \"DOORWAY\"", Play.Do("wait 0.1", "show"));
		Play.Do("click destroingButton", "wait 0.1");
		Assert.True(doorway == null && door == null);
		Assert.Contains("text: \"DOOR\"", Play.Do("look 180 0", "wait 0.1", "show"));
		Play.Do("click destroingButton", "wait 0.1");
		Assert.True(otherDoor == null);
		Assert.True(other != null);
	}
}
