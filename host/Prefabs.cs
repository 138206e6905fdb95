// The prefabs: those registered for Resources.Load (music and UI sounds, the pumpkin, every building
// and weapon model that the item data names) and those the scenes hold (UI cells, tree and stone
// models, animals).
using Survival;
using UnityEngine;
using UnityEngine.UI;

static class Prefabs
{
	public static void Register()
	{
		EngineHost.RegisterResource("MusicPlayer", EngineHost.Prefab(delegate
		{
			var go = new GameObject("MusicPlayer");
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = Resources.Load<AudioClip>("Sounds/music");
			source.loop = true;
			go.AddComponent<MusicPlayer>().audioSource = source;
			return go;
		}));
		EngineHost.RegisterResource("UISounds", EngineHost.Prefab(delegate
		{
			var go = new GameObject("UISounds");
			go.AddComponent<UISounds>().audioSource = go.AddComponent<AudioSource>();
			return go;
		}));
		EngineHost.RegisterResource("Farming/Pumpkin", EngineHost.Prefab(() => Model("Pumpkin")));
		foreach (ITEM_BUILDING item in ITEMS_DB.Instance.building)
		{
			string name = LastPart(item.model);
			ITEM.BuildingTYPE type = item.bType;
			EngineHost.RegisterResource(item.model, EngineHost.Prefab(() => BuildingModel(type, name)));
			EngineHost.RegisterResource(item.hlModel, EngineHost.Prefab(() => HighlightedModel(name)));
		}
		foreach (ITEM_WEAPON item in ITEMS_DB.Instance.weapon)
		{
			string name = LastPart(item.model);
			EngineHost.RegisterResource(item.model, EngineHost.Prefab(() => Model(name)));
		}
		foreach (ITEM_AMMO item in ITEMS_DB.Instance.ammo)
		{
			string name = LastPart(item.model);
			EngineHost.RegisterResource(item.model, EngineHost.Prefab(delegate
			{
				// Weapons.Shot takes the first child as the flying model and the trail from the root.
				GameObject go = Model(name);
				go.AddComponent<TrailRenderer>().enabled = false;
				Model("model").transform.SetParent(go.transform, false);
				return go;
			}));
		}
	}

	static string LastPart(string path)
	{
		return path.Substring(path.LastIndexOf('/') + 1);
	}

	public static GameObject Model(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		return box;
	}

	/// <summary>
	/// A placed building, shaped as the notes at the top of src/Survival/Buildings.cs describe, on
	/// layer 14 with the tag that Building and PlayerController look for.
	/// </summary>
	static GameObject BuildingModel(ITEM.BuildingTYPE type, string name)
	{
		GameObject go = Model(name);
		go.layer = 14;
		switch (type)
		{
		case ITEM.BuildingTYPE.Foundation:
			go.tag = "Floor";
			Box(go, new Vector3(0f, -0.25f, 0f), new Vector3(3f, 0.5f, 3f));
			break;
		case ITEM.BuildingTYPE.Wall:
			go.tag = "Wall";
			Box(go, new Vector3(0f, 1.5f, 0f), new Vector3(3f, 3f, 0.2f));
			break;
		case ITEM.BuildingTYPE.WallWithWindow:
			go.tag = "Window";
			Box(go, new Vector3(0f, 1.5f, 0f), new Vector3(3f, 3f, 0.2f));
			break;
		case ITEM.BuildingTYPE.WallWithDoor:
			// Solid at both sides of the 1.5 wide, 2.4 tall opening and above it.
			go.tag = "DoorWay";
			Box(go, new Vector3(-1.125f, 1.5f, 0f), new Vector3(0.75f, 3f, 0.2f));
			Box(go, new Vector3(1.125f, 1.5f, 0f), new Vector3(0.75f, 3f, 0.2f));
			Box(go, new Vector3(0f, 2.7f, 0f), new Vector3(1.5f, 0.6f, 0.2f));
			break;
		case ITEM.BuildingTYPE.Roof:
			go.tag = "Roof";
			Box(go, Vector3.zero, new Vector3(3f, 0.2f, 3f));
			break;
		case ITEM.BuildingTYPE.Door:
			go.tag = "Door";
			Door door = go.AddComponent<Door>();
			GameObject joint = Model("joint");
			joint.tag = "Door";
			joint.layer = 14;
			joint.transform.SetParent(go.transform, false);
			joint.transform.localPosition = new Vector3(-0.75f, 0f, 0f);
			Box(joint, new Vector3(0.75f, 1.2f, 0f), new Vector3(1.5f, 2.4f, 0.1f));
			door.joint = joint.transform;
			break;
		case ITEM.BuildingTYPE.Bonfire:
			go.tag = "Bonfire";
			Box(go, new Vector3(0f, 0.7f, 0f), new Vector3(1.2f, 1.4f, 1.2f));
			break;
		case ITEM.BuildingTYPE.Garden:
			go.tag = "Garden";
			Box(go, new Vector3(0f, -0.1f, 0f), new Vector3(1.9f, 0.2f, 1.9f));
			break;
		case ITEM.BuildingTYPE.Furnace:
			go.tag = "Furnace";
			Box(go, new Vector3(0f, 0.8f, 0f), new Vector3(1.4f, 1.6f, 1.4f));
			break;
		}
		return go;
	}

	/// <summary>The placement preview: tinted renderers and no collider, so the aim rays pass it.</summary>
	static GameObject HighlightedModel(string name)
	{
		GameObject go = Model(name);
		var material = new Material();
		material.SetColor("_TintColor", new Color(0f, 1f, 0f, 0.5f));
		MeshRenderer renderer = go.GetComponent<MeshRenderer>();
		renderer.sharedMaterials = new Material[] { material };
		go.AddComponent<TempBuildingItem>().renderers = new Renderer[] { renderer };
		return go;
	}

	/// <summary>
	/// A UI prefab: a root named name with T, set up by setUp, whose other unset references become
	/// children named after their fields.
	/// </summary>
	static GameObject UiPrefab<T>(string name, System.Action<T, RectTransform> setUp) where T : Component
	{
		return EngineHost.Prefab(delegate
		{
			GameObject root = Ui.Node(name, null);
			T component = root.AddComponent<T>();
			setUp(component, (RectTransform)root.transform);
			Ui.Fill(component, root.transform);
			return root;
		});
	}

	/// <summary>A bag or container cell: the button and background on the root, so a click on the cell selects it.</summary>
	public static GameObject ItemCell(string name)
	{
		return UiPrefab<CHARACTER_UI_Bag_ItemCell>(name, delegate(CHARACTER_UI_Bag_ItemCell cell, RectTransform root)
		{
			cell.rtform = root;
			cell.background = root.gameObject.AddComponent<Image>();
			cell.button = root.gameObject.AddComponent<Button>();
		});
	}

	public static GameObject RecipeCell()
	{
		return UiPrefab<CHARACTER_UI_CraftingItem>("RecipeCell", delegate(CHARACTER_UI_CraftingItem cell, RectTransform root)
		{
			cell.rtform = root;
			cell.itemBackground = root.gameObject.AddComponent<Image>();
			cell.button = root.gameObject.AddComponent<Button>();
		});
	}

	public static GameObject IngredientCell()
	{
		return UiPrefab<CHARACTER_UI_CraftingIngredient>("IngredientCell", delegate(CHARACTER_UI_CraftingIngredient cell, RectTransform root)
		{
			cell.rtform = root;
			cell.ingredientBackground = root.gameObject.AddComponent<Image>();
		});
	}

	/// <summary>A pickup message that fades in, stays and fades out over its 7 s.</summary>
	public static GameObject Message()
	{
		return UiPrefab<InventoryMessage>("Message", delegate(InventoryMessage message, RectTransform root)
		{
			message.rtform = root;
			message.opacityCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(6f, 1f), new Keyframe(7f, 0f));
		});
	}

	/// <summary>A tree's near model: its trunk on the trees layer.</summary>
	public static GameObject TreeModel()
	{
		return EngineHost.Prefab(delegate
		{
			GameObject go = Model("Tree");
			go.layer = 12;
			CapsuleCollider trunk = go.AddComponent<CapsuleCollider>();
			trunk.center = new Vector3(0f, 4f, 0f);
			trunk.height = 8f;
			trunk.radius = 0.3f;
			return go;
		});
	}

	/// <summary>A tree's far model, which casts no shadow.</summary>
	public static GameObject FarTreeModel()
	{
		return EngineHost.Prefab(delegate
		{
			GameObject go = Model("FarTree");
			go.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			return go;
		});
	}

	/// <summary>A stone model at one stage of mining; later stages are lower.</summary>
	public static GameObject StoneModel(int stage)
	{
		return EngineHost.Prefab(delegate
		{
			GameObject go = Model("Stone" + stage);
			go.layer = 13;
			float height = 2f - 0.2f * stage;
			Box(go, new Vector3(0f, height * 0.5f, 0f), new Vector3(2f, height, 2f));
			return go;
		});
	}

	public static GameObject BushModel()
	{
		return EngineHost.Prefab(() => Model("Bush"));
	}

	/// <summary>
	/// An animal on the enemies layer. The body is kinematic: the stand-in has no collision
	/// response, and the agent moves it. The "Hitting" state lands the bite halfway through;
	/// "Death" ends whatever plays.
	/// </summary>
	public static GameObject AnimalModel(string name, AnimalCharacteristics.BehaviorType behavior, float maxHealth, float damage, float speed, AnimalAward[] awards)
	{
		return EngineHost.Prefab(delegate
		{
			var go = new GameObject(name);
			go.layer = 15;
			Animal animal = go.AddComponent<Animal>();
			animal.name = name;
			animal.characteristics.behavior = behavior;
			animal.maxHealth = maxHealth;
			animal.aggressionDistance = 12f;
			animal.leaveDistance = 25f;
			animal.walkRadius = 8f;
			animal.damage = damage;
			animal.awards = awards;
			animal.containerLayer = 16;
			animal.skin = go.AddComponent<SkinnedMeshRenderer>();
			go.AddComponent<Rigidbody>().isKinematic = true;
			CapsuleCollider body = go.AddComponent<CapsuleCollider>();
			body.center = new Vector3(0f, 0.75f, 0f);
			body.height = 1.5f;
			body.radius = 0.5f;
			NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
			agent.speed = speed;
			agent.stoppingDistance = 1f;
			go.AddComponent<ThirdPersonCharacter>();
			Animator animator = go.AddComponent<Animator>();
			animator.AddState("Hitting", 1f, (0.5f, "HitTarget"), (0.95f, "EndHitting"));
			animator.AddState("Death", 1f);
			return go;
		});
	}

	public static AnimalAward Award(int id, int min, int max)
	{
		return new AnimalAward { ID = id, minCount = min, maxCount = max };
	}
}
