// The Game scene, built in code as the engine's scene file would hold it: the Game object with its
// panels and UI first (its Awake must come first), then the level, the player, building, the
// location with its trees, stones, bushes and animals, the inventory screens and the terrain with
// a lake.
using System.Collections.Generic;
using Survival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Assembles the Game scene from plain objects and components in a fixed order. Build starts with
/// the Game root, its panels and their buttons, then makes the Level and animal controller, the
/// player with camera, weapons and torch, the Building script, the location with its placement
/// points, the inventory screens and finally the ground. Later steps take objects made by earlier
/// ones: the animal controller keeps the Level, and Building and the inventory UI hold the player's
/// inventory. Layer numbers tie parts together: ground boxes go on 11, which is also Building's
/// terrain layer and part of the player's ground mask. Placement points and the lake are laid out
/// from two fixed fields, the start and the lake centre.
/// </summary>
static class GameScene
{
	/// <summary>Where the player starts, facing +z; the trees, stones and animals lie ahead.</summary>
	static readonly Vector3 start = new Vector3(20f, 0f, 20f);

	/// <summary>The lake's centre, 25 m to the player's left at the start; it is 20 x 20 m and 3 m deep.</summary>
	static readonly Vector3 lake = new Vector3(-5f, 0f, 20f);

	public static void Build()
	{
		// The message line at the end is placed under game.gameGUI, so the Game and its panels
		// have to exist before anything else here reads them.
		Game game = BuildGame();
		Level level = new GameObject("Level").AddComponent<Level>();
		// The animal controller stores the Level it is handed, which is why the Level is created
		// on the line above.
		AnimalController animals = BuildAnimalController(level);
		PlayerController player = BuildPlayer();

		Building building = new GameObject("Building").AddComponent<Building>();
		// Terrain layer 11 is the layer every Ground box gets, and buildings layer 14 is the same
		// value given to the player's buildingsLayer; both bits are also in the player's ground
		// mask.
		building.terrainLayer = 11;
		building.buildingsLayer = 14;
		// Building, CharacterInventoryUI and the player all hold this one CharacterInventory
		// component, not copies of it.
		building.inventory = player.inventory;

		BuildLocation(animals);

		new GameObject("CharacterInventoryUI").AddComponent<CharacterInventoryUI>().inventory = player.inventory;

		InventoryMessageLine messages = new GameObject("InventoryMessageLine").AddComponent<InventoryMessageLine>();
		messages.messageObjectPrefab = Prefabs.Message();
		messages.messageField = Ui.Rect("messageField", game.gameGUI.transform);

		BuildTerrain();
	}

	#region Game and its panels
	static Game BuildGame()
	{
		GameObject root = Ui.Node("Game", null);
		Game game = root.AddComponent<Game>();
		Transform t = root.transform;
		game.gameGUI = Ui.Node("gameGUI", t);
		game.pauseGUI = Ui.Node("pauseGUI", t, false);
		game.loseGUI = Ui.Node("loseGUI", t, false);
		game.actionGUI = Ui.Node("actionGUI", t, false);
		game.mapGUI = Ui.Node("mapGUI", t, false);
		game.characterGUI = Ui.Node("characterGUI", t, false);
		game.savesGUI = Ui.Node("savesGUI", t, false);

		// game.gameUI is not created here; BuildGameUI fills the fields of the object the Game
		// already holds and hooks some buttons to this game's methods.
		BuildGameUI(game, game.gameUI, game.gameGUI.transform);

		Transform pause = game.pauseGUI.transform;
		Ui.Button("playButton", pause, game.Play);
		Ui.Button("restartButton", pause, game.Restart);
		Ui.Button("menuButton", pause, game.LoadMenu);
		Ui.Button("savesButton", pause, game.OnOpenSavesButton);

		Transform saves = game.savesGUI.transform;
		game.saveDates = Ui.Slots("saveButton", saves, game.OnSaveButton);
		Ui.Button("closeSavesButton", saves, game.OnCloseSavesButton);

		Ui.Button("closeMapButton", game.mapGUI.transform, game.OnCloseMapButton);

		// pauseGUI and loseGUI each hold a menuButton and a restartButton. GameHost matches a name
		// against the end of an object's path, so a command can pick one with
		// "pauseGUI/menuButton", and Show lists each by the shortest path end that is unique.
		Ui.Button("menuButton", game.loseGUI.transform, game.LoadMenu);
		Ui.Button("restartButton", game.loseGUI.transform, game.Restart);

		Ui.Button("closeBagButton", game.characterGUI.transform, game.OnCloseBagButton);
		BuildCharacterUI(game.characterUI, game.characterGUI.transform);
		return game;
	}

	static void BuildGameUI(Game game, GameUI ui, Transform gui)
	{
		ui.joystick = Ui.Add<EasyJoystick>("joystick", gui);

		// The attack button is an EventTrigger, not a Button, so GameHost lists it as
		// <attackButton> and reaches it with press and release, which raise PointerDown and
		// PointerUp on it.
		ui.attackButton = Ui.Add<EventTrigger>("attackButton", gui);
		// GameHost's Hint reads the sprite of this Image first and falls back to an active
		// child's, such as attackButtonSprite, only when this one has none.
		ui.attackButton.gameObject.AddComponent<Image>();
		ui.attackButtonSprite = Ui.Add<Image>("attackButtonSprite", ui.attackButton.transform, false);
		// GameHost prints a numeric text inside a button as a count such as "x3" in the button's
		// hint, and InButton keeps the text from also getting a line of its own.
		ui.attackButtonCountText = Ui.Add<Text>("attackButtonCountText", ui.attackButtonSprite.transform, false);

		ui.weaponButton = Ui.Button("weaponButton", gui, null);
		ui.weaponButtonSprite = Ui.Add<Image>("weaponButtonSprite", ui.weaponButton.transform);

		ui.actionButton = Ui.Button("actionButton", gui, null, false);
		ui.actionButtonSprite = Ui.Add<Image>("actionButtonSprite", ui.actionButton.transform);
		ui.buildButton = Ui.Button("buildButton", gui, null, false);
		ui.buildButtonSprite = Ui.Add<Image>("buildButtonSprite", ui.buildButton.transform);
		ui.buildButtonCountText = Ui.Add<Text>("buildButtonCountText", ui.buildButton.transform);
		ui.сancelButton = Ui.Button("cancelButton", gui, null, false);
		ui.destroingButton = Ui.Button("destroingButton", gui, null, false);

		Ui.Button("pauseButton", gui, game.Pause);
		ui.mapButton = Ui.Button("mapButton", gui, game.OnShowMapButton);
		// The Image is added inside the array, so the tween's only sprite is the map button's own
		// image.
		ui.mapButton.gameObject.AddComponent<UITween>().sprites = new Image[] { ui.mapButton.gameObject.AddComponent<Image>() };

		ui.healthBar = Ui.Add<Image>("healthBar", gui);
		ui.healthBarHighlight = Ui.Node("healthBarHighlight", gui, false);
		// Each bar's tween sits on its highlight object but acts on the bar image itself.
		ui.healthBarTweener = ui.healthBarHighlight.AddComponent<UITween>();
		ui.healthBarTweener.sprites = new Image[] { ui.healthBar };
		ui.healthBarTweener.speed = 2f;
		ui.satietyBar = Ui.Add<Image>("satietyBar", gui);
		ui.satietyBarHighlight = Ui.Node("satietyBarHighlight", gui, false);
		ui.satietyBarTweener = ui.satietyBarHighlight.AddComponent<UITween>();
		ui.satietyBarTweener.sprites = new Image[] { ui.satietyBar };
		ui.satietyBarTweener.speed = 2f;

		ui.oxygenBarGO = Ui.Node("oxygenBarGO", gui, false);
		ui.oxygenBar = Ui.Add<Image>("oxygenBar", ui.oxygenBarGO.transform);
		ui.aim = Ui.Node("aim", gui, false);
		ui.redRect = Ui.Add<Image>("redRect", gui);
		// White with alpha 0, so the red rect starts fully transparent.
		ui.redRect.color = new Color(1f, 1f, 1f, 0f);

		ui.processUI = Ui.Node("processUI", gui, false);
		Transform process = ui.processUI.transform;
		ui.processProgressBar = Ui.Add<Image>("processProgressBar", process);
		ui.processImage = Ui.Add<Image>("processImage", process);
		ui.processText = Ui.Add<Text>("processText", process);
		ui.skipCraftButton = Ui.Button("skipCraftButton", process, null);

		ObjectsLabel label = ui.objectLabel;
		label.parentGO = Ui.Node("objectLabel", gui, false);
		// objectLabel is an object the GameUI already holds; only its parentGO is made here, and
		// Fill then works on the label under that node.
		Ui.Fill(label, label.parentGO.transform);

		// What is left: the jump, health, satiety and bag buttons and the torch filling.
		Ui.Fill(ui, gui);

		GameObject bannerRoot = Ui.Node("Banner", gui);
		Banner banner = bannerRoot.AddComponent<Banner>();
		// Both banner buttons call the Banner component's own methods, so the component is added
		// before they are made.
		Ui.Button("goToMarketButton", bannerRoot.transform, banner.GoToMarket);
		Ui.Button("closeBannerButton", bannerRoot.transform, banner.CloseBunner);
	}
	#endregion

	#region Character screens
	static void BuildCharacterUI(CHARACTER_UI ui, Transform gui)
	{
		ui.commonLayer = Ui.Node("commonLayer", gui);
		ui.commonCharacterSubLayer = Ui.Node("commonCharacterSubLayer", ui.commonLayer.transform);
		ui.commonCraftSubLayer = Ui.Node("commonCraftSubLayer", ui.commonLayer.transform, false);
		ui.exCraftLayer = Ui.Node("exCraftLayer", gui, false);
		ui.containerLayer = Ui.Node("containerLayer", gui, false);

		ui.commonButtons = Ui.Node("commonButtons", gui);
		ui.characterButton = Ui.Button("characterButton", ui.commonButtons.transform, null);
		ui.commonCraftButton = Ui.Button("commonCraftButton", ui.commonButtons.transform, null);

		GameObject box = Ui.Node("dialogBox", gui, false);
		ui.dialogBox = box.AddComponent<DialogBox>();
		ui.dialogBox.message = Ui.Add<Text>("message", box.transform);
		Ui.Button("okButton", box.transform, ui.dialogBox.OnOkButton);
		// gameGUI also holds a cancelButton; GameHost tells the two apart by path, for example
		// "dialogBox/cancelButton".
		Ui.Button("cancelButton", box.transform, ui.dialogBox.OnCancelButton);

		// Bag and character both go under commonCharacterSubLayer, while the common craft screen
		// goes under commonCraftSubLayer.
		BuildBag(ui.bag, Ui.Node("bag", ui.commonCharacterSubLayer.transform).transform);
		BuildCharacter(ui.character, Ui.Node("character", ui.commonCharacterSubLayer.transform).transform);

		Transform container = Ui.Node("container", ui.containerLayer.transform).transform;
		ui.container.field = Ui.Rect("field", container);
		ui.container.containerItemCellPrefab = Prefabs.ItemCell("ContainerCell");
		Ui.Fill(ui.container, container);

		// One recipe cell prefab and one ingredient cell prefab are made and handed to both craft
		// screens, so they share the same two objects.
		GameObject recipeCell = Prefabs.RecipeCell();
		GameObject ingredientCell = Prefabs.IngredientCell();
		BuildCommonCraft(ui.commonCraft, Ui.Node("commonCraft", ui.commonCraftSubLayer.transform).transform, recipeCell, ingredientCell);
		BuildExCraft(ui.exCraft, Ui.Node("exCraft", ui.exCraftLayer.transform).transform, recipeCell, ingredientCell);
	}

	static void BuildBag(CHARACTER_UI_Bag bag, Transform parent)
	{
		bag.field = Ui.Rect("field", parent);
		bag.bagItemCellPrefab = Prefabs.ItemCell("BagCell");
		bag.itemImage = Ui.Add<Image>("itemImage", parent);
		bag.itemDamage = Property("itemDamage", parent);
		bag.itemArmour = Property("itemArmour", parent);
		bag.itemDurability = Property("itemDurability", parent);
		bag.itemTime = Property("itemTime", parent);
		bag.itemHP = Property("itemHP", parent);
		bag.itemSP = Property("itemSP", parent);
		// The item buttons: eating, equip, build, delete.
		Ui.Fill(bag, parent);
	}

	/// <summary>A stat row whose object is its text, so the row reads as "itemDamage: ...".</summary>
	static CHARACTER_UI_Bag.CHARACTER_UI_Bag_Property Property(string name, Transform parent)
	{
		Text text = Ui.Add<Text>(name, parent, false);
		// The row's go is the text's own object, so showing or hiding the row shows or hides the
		// text itself.
		return new CHARACTER_UI_Bag.CHARACTER_UI_Bag_Property { go = text.gameObject, text = text };
	}

	static void BuildCharacter(CHARACTER_UI_Character character, Transform parent)
	{
		character.rightHand = Cell("rightHand", CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand, parent);
		character.leftHand = Cell("leftHand", CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.LeftHand, parent);
		character.ammo = Cell("ammo", CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Ammo, parent);
		character.feet = Cell("feet", CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Feet, parent);
		character.legs = Cell("legs", CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Legs, parent);
		character.body = Cell("body", CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Body, parent);
		character.head = Cell("head", CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Head, parent);
		// The stat texts and the empty-cell sprite.
		Ui.Fill(character, parent);
	}

	/// <summary>An equipment cell: its picture and count on the select button, the unequip button hidden.</summary>
	static CHARACTER_UI_Character.CHARACTER_UI_Character_Cell Cell(string name, CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType type, Transform parent)
	{
		// Every cell reuses the names selectButton, unequipButton and text, so the group named
		// after the slot is what makes paths unique, such as "rightHand/selectButton".
		Transform group = Ui.Node(name, parent).transform;
		var cell = new CHARACTER_UI_Character.CHARACTER_UI_Character_Cell { type = type };
		cell.selectButton = Ui.Button("selectButton", group, null);
		// The picture sits on the select button's own object, which is the first place GameHost's
		// Hint looks for a sprite; a numeric text child shows there as a count.
		cell.image = cell.selectButton.gameObject.AddComponent<Image>();
		cell.text = Ui.Add<Text>("text", cell.selectButton.transform);
		cell.unequipButton = Ui.Button("unequipButton", group, null, false);
		return cell;
	}

	/// <summary>One tab per recipe type but Bonfire, which the extra craft layer lists.</summary>
	static void BuildCommonCraft(CHARACTER_UI_CommonCraft craft, Transform parent, GameObject recipeCell, GameObject ingredientCell)
	{
		var lists = new List<CHARACTER_UI_CommonCraft.CHARACTER_UI_CommonCraft_Type>();
		// Enum.GetValues walks every CRAFT_TYPE in declared order, so each new value of the enum
		// gets its own tab here with no other change.
		foreach (CRAFT.CRAFT_TYPE type in System.Enum.GetValues(typeof(CRAFT.CRAFT_TYPE)))
		{
			if (type == CRAFT.CRAFT_TYPE.Bonfire)
			{
				continue;
			}
			Transform tab = Ui.Node(type.ToString(), parent).transform;
			var list = new CHARACTER_UI_CommonCraft.CHARACTER_UI_CommonCraft_Type { type = type, itemList = new List<CHARACTER_UI_CraftingItem>() };
			list.typeButton = Ui.Button("typeButton", tab, null);
			list.typeButtonImage = list.typeButton.gameObject.AddComponent<Image>();
			// The sprite path is "Pics/" followed by the type's name as ToString gives it.
			list.typeButtonImage.sprite = Resources.Load<Sprite>("Pics/" + type);
			list.typeGO = Ui.Node("typeGO", tab);
			list.field = Ui.Rect("field", list.typeGO.transform);
			lists.Add(list);
		}
		craft.lists = lists.ToArray();
		craft.craftingItemCellPref = recipeCell;
		craft.craftingIngredientCellPref = ingredientCell;
		Ui.Fill(craft, parent);
	}

	static void BuildExCraft(CHARACTER_UI_ExCraft craft, Transform parent, GameObject recipeCell, GameObject ingredientCell)
	{
		// Only the Bonfire type gets a tab here, the one BuildCommonCraft skips.
		Transform tab = Ui.Node("Bonfire", parent).transform;
		var list = new CHARACTER_UI_ExCraft.CHARACTER_UI_ExCraft_Type { type = CRAFT.CRAFT_TYPE.Bonfire, itemList = new List<CHARACTER_UI_CraftingItem>() };
		list.typeGO = Ui.Node("typeGO", tab);
		list.field = Ui.Rect("field", list.typeGO.transform);
		craft.lists = new CHARACTER_UI_ExCraft.CHARACTER_UI_ExCraft_Type[] { list };
		craft.craftingItemCellPref = recipeCell;
		craft.craftingIngredientCellPref = ingredientCell;
		Ui.Fill(craft, parent);
	}
	#endregion

	#region Player
	static PlayerController BuildPlayer()
	{
		var root = new GameObject("Player");
		// The player is a root, so the camera's local (0, 1.6, 0) puts the eye at (20, 1.6, 20) in
		// the world.
		root.transform.position = start;
		PlayerController player = root.AddComponent<PlayerController>();
		FirstPersonController fps = root.AddComponent<FirstPersonController>();
		CharacterInventory inventory = root.AddComponent<CharacterInventory>();
		inventory.character = player;

		GameObject eye = Child("MainCamera", root.transform, new Vector3(0f, 1.6f, 0f));
		// The MainCamera tag is what lets Camera.main return this camera, which GameHost.Show uses
		// for the view and preview lines.
		eye.tag = "MainCamera";
		eye.AddComponent<Camera>();
		// This sphere is also handed to the player as sphereForCast; GameHost's InView skips
		// objects that share the camera's root, so it does not list the player's own collider.
		SphereCollider sphere = eye.AddComponent<SphereCollider>();
		sphere.radius = 0.3f;
		fps.cameraTransform = eye.transform;
		// Bits 11 and 14 give 2048 | 16384 = 18432, the terrain layer of every Ground box plus the
		// buildings layer.
		fps.groundMask = (1 << 11) | (1 << 14);

		// The weapon holder and every weapon position below are children of the eye, so they move
		// and turn with the camera.
		GameObject hands = Child("Weapons", eye.transform, Vector3.zero);
		Weapons weapons = hands.AddComponent<Weapons>();
		weapons.animator = hands.AddComponent<Animator>();
		AddPlayerStates(weapons.animator);
		weapons.character = player;
		weapons.fistSprite = Resources.Load<Sprite>("Pics/Fist");
		Transform e = eye.transform;
		// Positions are in the camera's local space, where x is right, y up and z ahead: (0.3,
		// -0.3, 0.5) sits right of, below and in front of the eye, and the bow at x = -0.2 sits to
		// the left.
		weapons.daggerPos = Child("daggerPos", e, new Vector3(0.3f, -0.3f, 0.5f)).transform;
		weapons.oneHandPos = Child("oneHandPos", e, new Vector3(0.35f, -0.3f, 0.5f)).transform;
		weapons.spearPos = Child("spearPos", e, new Vector3(0.3f, -0.35f, 0.4f)).transform;
		weapons.hammerPos = Child("hammerPos", e, new Vector3(0.35f, -0.35f, 0.5f)).transform;
		weapons.bowPos = Child("bowPos", e, new Vector3(-0.2f, -0.2f, 0.5f)).transform;
		weapons.bowArrowPos = Child("bowArrowPos", e, new Vector3(0f, -0.1f, 0.6f)).transform;
		weapons.crossbowPos = Child("crossbowPos", e, new Vector3(0.1f, -0.25f, 0.5f)).transform;
		weapons.crossbowBoltModelPos = Child("crossbowBoltModelPos", e, new Vector3(0.1f, -0.2f, 0.6f)).transform;
		weapons.crossbowBoltShotPos = Child("crossbowBoltShotPos", e, new Vector3(0f, -0.1f, 0.8f)).transform;

		GameObject torch = Child("torch", e, new Vector3(-0.3f, -0.3f, 0.5f));
		Torch torchScript = torch.AddComponent<Torch>();
		torchScript.light = torch.AddComponent<Light>();
		torchScript.flame = torch.AddComponent<ParticleSystem>();
		torchScript.flameRate = 10f;
		// The torch is switched off only after its light and flame are added, so it starts hidden
		// with its parts in place.
		torch.SetActive(false);

		player.waterHeight = -1f;
		player.fps = fps;
		player.maxHealth = 100f;
		player.weapons = weapons;
		player.arrowVelocity = 40f;
		player.boltVelocity = 50f;
		player.enemiesLayer = 15;
		player.treesLayer = 12;
		player.stonesLayer = 13;
		player.containerLayer = 16;
		// buildingsLayer 14 is the same value Building uses, and the sphere is the camera's own
		// collider.
		player.buildingsLayer = 14;
		player.sphereForCast = sphere;
		player.inventory = inventory;
		player.torch = torch;
		player.torchScript = torchScript;
		return player;
	}

	/// <summary>
	/// The states Weapons plays, each a little shorter than the weapon's delay between attacks;
	/// the attacks land partway through, as the clips' events do.
	/// </summary>
	static void AddPlayerStates(Animator animator)
	{
		// The take-out states all last 0.5 and carry no events.
		foreach (string state in new string[] { "None", "TakeOut", "TakeOut_Hands", "TakeOut_Dagger", "TakeOut_OneHand", "TakeOut_Hammer", "TakeOut_Spear", "TakeOut_Bow" })
		{
			animator.AddState(state, 0.5f);
		}
		// The crossbow's take-out is the only one with events: Reload at 0.2 and ReadyToShot at
		// 0.5 of its 0.6.
		animator.AddState("TakeOut_Crossbow", 0.6f, (0.2f, "Reload"), (0.5f, "ReadyToShot"));
		foreach (string state in new string[] { "Attack_1_Hands", "Attack_2_Hands", "Attack_1_Dagger", "Attack_2_Dagger" })
		{
			// Hands and dagger share one timing: 0.45 long with HitTarget at 0.2.
			animator.AddState(state, 0.45f, (0.2f, "HitTarget"));
		}
		animator.AddState("Attack_1_OneHand", 0.75f, (0.35f, "HitTarget"));
		animator.AddState("Attack_2_OneHand", 0.75f, (0.35f, "HitTarget"));
		// The hammer's hit comes at 0.7 of 1.4, halfway through, while the spear's comes earlier,
		// at 0.6.
		animator.AddState("Attack_Hammer", 1.4f, (0.7f, "HitTarget"));
		animator.AddState("Attack_Spear", 1.4f, (0.6f, "HitTarget"));
		animator.AddState("Attack_Bow", 1.7f, (1f, "Shot"));
		animator.AddState("Attack_Crossbow", 1.7f, (0.8f, "Reload"), (1.5f, "ReadyToShot"));
	}
	#endregion

	#region World
	static AnimalController BuildAnimalController(Level level)
	{
		AnimalController controller = new GameObject("AnimalController").AddComponent<AnimalController>();
		controller.levelScript = level;
		GameObject wolf = Prefabs.AnimalModel("Wolf", AnimalCharacteristics.BehaviorType.Aggressive, 40f, 8f, 3.5f,
			new AnimalAward[] { Prefabs.Award(20001, 1, 2), Prefabs.Award(10004, 1, 1) });
		GameObject deer = Prefabs.AnimalModel("Deer", AnimalCharacteristics.BehaviorType.Afraid, 30f, 0f, 4f,
			new AnimalAward[] { Prefabs.Award(20001, 1, 3), Prefabs.Award(10004, 1, 2) });
		// Each entry pairs an AnimalType with its model; the same two types name the point lists
		// the location gets, so each kind has both a model and a place to appear.
		controller.animalData = new AnimalData[] { AnimalKind(Animals.AnimalType.Wolf, wolf), AnimalKind(Animals.AnimalType.Deer, deer) };
		return controller;
	}

	/// <summary>Animals of this kind may all be out at any time of day.</summary>
	static AnimalData AnimalKind(Animals.AnimalType type, GameObject prefab)
	{
		// animalInstances starts empty, and the timing curve stays at 1 from time 0 to time 1.
		return new AnimalData
		{
			type = type,
			animalPrefab = prefab,
			animalTiming = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)),
			animalInstances = new List<AnimalPair>(),
			removeTime = 30f,
			spawnTime = 60f
		};
	}

	static void BuildLocation(AnimalController animals)
	{
		var root = new GameObject("LocationController");
		// Twenty chunks of 50 m make 1000 m along each axis, the same width as the ground, which
		// runs from -500 to 500.
		root.transform.position = new Vector3(-500f, 0f, -500f);
		LocationController location = root.AddComponent<LocationController>();
		location.xCount = 20;
		location.zCount = 20;
		location.chunkSize = 50f;

		// The tree points land at (20, 0, 32), (15, 0, 35) and (26, 0, 39), all ahead of the
		// player in +z.
		location.trees.input = new Trees.TreesInput[]
		{
			new Trees.TreesInput
			{
				name = "Pine",
				maxWoodCount = 10,
				durability = 15,
				shadowDistance = 30,
				lods = new Trees.TreesInput.treeLOD[]
				{
					new Trees.TreesInput.treeLOD { prefab = Prefabs.TreeModel(), distance = 40 },
					new Trees.TreesInput.treeLOD { prefab = Prefabs.FarTreeModel(), distance = 500 }
				},
				parentTForm = Points("Trees", "Tree_", 1, new Vector3(0f, 0f, 12f), new Vector3(-5f, 0f, 15f), new Vector3(6f, 0f, 19f)),
				fallingAngleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(3f, 90f))
			}
		};
		location.stones.input = new Stones.StonesInput[]
		{
			new Stones.StonesInput
			{
				name = "Boulder",
				maxStoneCount = 15,
				durability = 10,
				shadowDistance = 30,
				models = new GameObject[] { Prefabs.StoneModel(0), Prefabs.StoneModel(1), Prefabs.StoneModel(2) },
				parentTForm = Points("Stones", "Stone_", 1, new Vector3(4f, 0f, 11f), new Vector3(-7f, 0f, 18f))
			}
		};
		location.bushes.input = new Bushes.BushesInput[]
		{
			new Bushes.BushesInput
			{
				// Every placement point, bushes included, lies at x of 8 or more, east of the
				// lake's edge at x = 5, so all of them stand on flat ground at y = 0.
				prefab = Prefabs.BushModel(),
				parentTForm = Points("Bushes", "Bush_", 1, new Vector3(-3f, 0f, 10f), new Vector3(3f, 0f, 17f), new Vector3(-9f, 0f, 13f))
			}
		};

		Animals points = new GameObject("Animals").AddComponent<Animals>();
		// Wolf and deer points share the "Animal_" prefix; starting the deer at 2 names its point
		// Animal_0002, apart from the wolf's Animal_0001.
		points.pointLists = new PointList[]
		{
			new PointList { type = Animals.AnimalType.Wolf, parentOfPoints = Points("WolfPoints", "Animal_", 1, new Vector3(14f, 0f, 26f)) },
			new PointList { type = Animals.AnimalType.Deer, parentOfPoints = Points("DeerPoints", "Animal_", 2, new Vector3(-12f, 0f, 24f)) }
		};
		location.animalsScript = points;
		location.animalController = animals;
	}

	/// <summary>
	/// Placement points, offsets from the start, named prefix + a four-digit id from firstId on,
	/// as the scripts read the id from the name.
	/// </summary>
	static Transform Points(string parentName, string prefix, int firstId, params Vector3[] offsets)
	{
		// The parent is a root at the world origin, so each child's local position is also its
		// world position.
		Transform parent = new GameObject(parentName).transform;
		for (int i = 0; i < offsets.Length; i++)
		{
			// "D4" pads the id to four digits: with firstId 1, the third offset gives "Tree_0003"
			// at start + (6, 0, 19) = (26, 0, 39).
			Child(prefix + (firstId + i).ToString("D4"), parent, start + offsets[i]);
		}
		return parent;
	}

	/// <summary>
	/// Flat ground with its top at y = 0 around the lake, on the terrain layer. The lake's shore
	/// goes down in steps of 0.75 m, low enough to walk up again, to a bottom at y = -3; a trigger
	/// on the water layer marks the water.
	/// </summary>
	static void BuildTerrain()
	{
		Transform terrain = new GameObject("Terrain").transform;
		const float far = 500f, half = 10f;
		// With the lake at (-5, 20) and half 10, the hole spans x from -15 to 5 and z from 10 to
		// 30.
		float x0 = lake.x - half, x1 = lake.x + half, z0 = lake.z - half, z1 = lake.z + half;
		// The first two boxes cover full strips west and east of the hole; the next two cover x
		// -15..5 south and north of it, leaving exactly the 20 x 20 m hole open.
		Ground(terrain, -far, x0, -far, far, 0f);
		Ground(terrain, x1, far, -far, far, 0f);
		Ground(terrain, x0, x1, -far, z0, 0f);
		Ground(terrain, x0, x1, z1, far, 0f);
		for (int step = 0; step < 3; step++)
		{
			// Each step is a 2 m wide ring: step 0 runs from 8 to 10 m out with its top at -0.75,
			// step 1 from 6 to 8 at -1.5, step 2 from 4 to 6 at -2.25.
			float outer = half - 2f * step, inner = outer - 2f, top = -0.75f * (step + 1);
			// The north and south strips span the ring's full outer width, and the east and west
			// strips only the inner length, so corners are covered once without overlap.
			Ground(terrain, lake.x - outer, lake.x + outer, lake.z + inner, lake.z + outer, top);
			Ground(terrain, lake.x - outer, lake.x + outer, lake.z - outer, lake.z - inner, top);
			Ground(terrain, lake.x + inner, lake.x + outer, lake.z - inner, lake.z + inner, top);
			Ground(terrain, lake.x - outer, lake.x - inner, lake.z - inner, lake.z + inner, top);
		}
		// The bottom fills the 8 x 8 m left inside the last ring, one more 0.75 m down from -2.25
		// to -3.
		Ground(terrain, lake.x - 4f, lake.x + 4f, lake.z - 4f, lake.z + 4f, -3f);

		GameObject water = Child("Lake", null, new Vector3(lake.x, -1.5f, lake.z));
		water.layer = 4;
		// A box 3 m tall centred at y = -1.5 fills y from -3 to 0 over the same 20 x 20 m as the
		// hole.
		Prefabs.Box(water, Vector3.zero, new Vector3(2f * half, 3f, 2f * half)).isTrigger = true;
	}

	/// <summary>A box of ground spanning x0..x1 and z0..z1, its top at top, 10 m deep.</summary>
	static void Ground(Transform parent, float x0, float x1, float z0, float z1, float top)
	{
		// The centre sits 5 m below top and the box is 10 m tall, so its upper face is exactly at
		// top; for example, step 0's north strip is centred at (-5, -5.75, 29) and sized 20 x 10 x
		// 2.
		GameObject go = Child("Ground", parent, new Vector3((x0 + x1) * 0.5f, top - 5f, (z0 + z1) * 0.5f));
		go.layer = 11;
		Prefabs.Box(go, Vector3.zero, new Vector3(x1 - x0, 10f, z1 - z0));
	}
	#endregion

	/// <summary>A plain object at a position in its parent's space (the world's for a root).</summary>
	static GameObject Child(string name, Transform parent, Vector3 localPosition)
	{
		var go = new GameObject(name);
		// SetParent with a null parent keeps the object a root, so the local position set next is
		// a world position.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go;
	}
}
