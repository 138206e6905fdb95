/*
 * Lazily builds a single in-memory item catalogue from the XML text asset "_Items/ITEMS" loaded
 * through Resources. The private constructor reads seven XML sections in a fixed order (resources,
 * food, weapons, ammo, armour, buildings, other) into typed arrays, giving each item a running num
 * that counts across sections. It then copies every item into the combined items array in that
 * same order and pairs each with a Sprite loaded from its picture path, so items[k].item.num
 * equals k. Callers reach all of this through Instance, which runs the constructor on first
 * access.
 */
using UnityEngine;
using System;
using System.Xml;

public class ITEMS_DB {
	/// <summary>
	/// Holds the catalogue once built; stays null until Instance is first read.
	/// </summary>
	private static ITEMS_DB instance;
	
	/// <summary>
	/// Each section array keeps its items in XML document order; an item's index here is its
	/// position within the section, while its num is its position in items.
	/// </summary>
	public ITEM[] resources;
	public ITEM_FOOD[] food;
	public ITEM_WEAPON[] weapon;
	public ITEM_AMMO[] ammo;
	public ITEM_ARMOUR[] armour;
	public ITEM_BUILDING[] building;
	public ITEM[] other;
	
	/// <summary>
	/// The asset must exist and hold well-formed XML. Every attribute and child node read below is
	/// dereferenced and parsed without checks, so a missing one or a non-numeric value makes the
	/// constructor throw.
	/// </summary>
	private ITEMS_DB() {
		TextAsset itemsAsset = (TextAsset)Resources.Load("_Items/ITEMS");
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(itemsAsset.text);
		
		// Used only to split the comma-separated food stats.
		char[] delimiters = new char[] {','};
		// Running offset of the current section within items. After each section it grows by that
		// section's count. For example, with 3 resources and 2 food items, food gets nums 3 and 4
		// and weapons start at 5.
		int num = 0;
		
		// READ RESOURCES
		XmlNodeList resourcesList = xml.SelectNodes("ITEMS/RESOURCES/Item");
		resources = new ITEM[resourcesList.Count];
		for (int i=0; i<resources.Length; ++i) {
			resources[i] = new ITEM();
			resources[i].ID = int.Parse(resourcesList[i].Attributes["ID"].InnerText);
			// Resources come first, so their offset is zero and num is just i.
			resources[i].num = i;
			resources[i].name = resourcesList[i].Attributes["name"].InnerText;
			resources[i].picture = "_Items/Pics/" + resourcesList[i].Attributes["picture"].InnerText;
			resources[i].type = ITEM.ITEM_TYPE.Resource;
		}
		num += resources.Length;
		
		// READ FOOD
		XmlNodeList foodList = xml.SelectNodes("ITEMS/FOOD/Item");
		food = new ITEM_FOOD[foodList.Count];
		for (int i=0; i<food.Length; ++i) {
			food[i] = new ITEM_FOOD();
			food[i].ID = int.Parse(foodList[i].Attributes["ID"].InnerText);
			food[i].num = num + i;
			food[i].name = foodList[i].Attributes["name"].InnerText;
			food[i].picture = "_Items/Pics/" + foodList[i].Attributes["picture"].InnerText;
			food[i].type = ITEM.ITEM_TYPE.Food;
			// The node's text holds "HP,SP". For example, "20,5" gives HP 20 and SP 5. Extra
			// fields are ignored, and fewer than two makes the indexing throw.
			String foodStatsText = foodList[i].InnerText;
			String[] foodStats = foodStatsText.Split(delimiters);
			food[i].HP = int.Parse(foodStats[0]);
			food[i].SP = int.Parse(foodStats[1]);
		}
		num += food.Length;
		
		// READ WEAPONS
		XmlNodeList weaponList = xml.SelectNodes("ITEMS/WEAPONS/Item");
		weapon = new ITEM_WEAPON[weaponList.Count];
		for (int i=0; i<weapon.Length; ++i) {
			weapon[i] = new ITEM_WEAPON();
			weapon[i].ID = int.Parse(weaponList[i].Attributes["ID"].InnerText);
			weapon[i].num = num + i;
			weapon[i].name = weaponList[i].Attributes["name"].InnerText;
			weapon[i].picture = "_Items/Pics/" + weaponList[i].Attributes["picture"].InnerText;
			weapon[i].type = ITEM.ITEM_TYPE.Weapon;
			string type = weaponList[i].SelectSingleNode("type").InnerText;
			// The match is exact and case-sensitive. A string that matches no branch leaves wType
			// at its default value.
			if (type == "Dagger")
			    weapon[i].wType = ITEM.WeaponTYPE.Dagger;
			else if (type == "OneHandAxe")
			    weapon[i].wType = ITEM.WeaponTYPE.OneHandAxe;
            else if (type == "TwoHandAxe")
			    weapon[i].wType = ITEM.WeaponTYPE.TwoHandAxe;
            else if (type == "OneHandHammer")
			    weapon[i].wType = ITEM.WeaponTYPE.OneHandHammer;
            else if (type == "TwoHandHammer")
			    weapon[i].wType = ITEM.WeaponTYPE.TwoHandHammer;
            else if (type == "Spear")
			    weapon[i].wType = ITEM.WeaponTYPE.Spear;
            else if (type == "Bow")
			    weapon[i].wType = ITEM.WeaponTYPE.Bow;
            else if (type == "Crossbow")
			    weapon[i].wType = ITEM.WeaponTYPE.Crossbow;
			// A new weapon starts at full durability, so both fields get the parsed value.
			weapon[i].durability = weapon[i].maxDurability = int.Parse(weaponList[i].SelectSingleNode("durability").InnerText);
			weapon[i].damage = int.Parse(weaponList[i].SelectSingleNode("damage").InnerText);
			weapon[i].treeDamage = int.Parse(weaponList[i].SelectSingleNode("tree_damage").InnerText);
			weapon[i].stoneDamage = int.Parse(weaponList[i].SelectSingleNode("stone_damage").InnerText);
			weapon[i].model = "_Items/Weapons/" + weaponList[i].SelectSingleNode("model").InnerText;
			weapon[i].broken = false;
		}
		num += weapon.Length;
		
		// READ AMMO
		XmlNodeList ammoList = xml.SelectNodes("ITEMS/AMMO/Item");
		ammo = new ITEM_AMMO[ammoList.Count];
		for (int i=0; i<ammo.Length; ++i) {
			ammo[i] = new ITEM_AMMO();
			ammo[i].ID = int.Parse(ammoList[i].Attributes["ID"].InnerText);
			ammo[i].num = num + i;
			ammo[i].name = ammoList[i].Attributes["name"].InnerText;
			ammo[i].picture = "_Items/Pics/" + ammoList[i].Attributes["picture"].InnerText;
			ammo[i].type = ITEM.ITEM_TYPE.Ammo;
			string type = ammoList[i].SelectSingleNode("type").InnerText;
			// As with weapons, an unmatched type string leaves aType at its default.
			if (type == "Arrow")
			    ammo[i].aType = ITEM.AmmoTYPE.Arrow;
			else if (type == "Bolt")
			    ammo[i].aType = ITEM.AmmoTYPE.Bolt;
			ammo[i].damage = int.Parse(ammoList[i].SelectSingleNode("damage").InnerText);
			ammo[i].model = "_Items/Weapons/Ammo/" + ammoList[i].SelectSingleNode("model").InnerText;
		}
		num += ammo.Length;
		
		// READ ARMOUR
		XmlNodeList armourList = xml.SelectNodes("ITEMS/ARMOUR/Item");
		armour = new ITEM_ARMOUR[armourList.Count];
		for (int i=0; i<armour.Length; ++i) {
			armour[i] = new ITEM_ARMOUR();
			armour[i].ID = int.Parse(armourList[i].Attributes["ID"].InnerText);
			armour[i].num = num + i;
			armour[i].name = armourList[i].Attributes["name"].InnerText;
			armour[i].picture = "_Items/Pics/" + armourList[i].Attributes["picture"].InnerText;
			armour[i].type = ITEM.ITEM_TYPE.Armour;
			string type = armourList[i].SelectSingleNode("type").InnerText;
			// These are separate ifs rather than an else-if chain. Because the strings are
			// distinct, at most one matches, and an unmatched string leaves armType at its
			// default.
			if (type == "Feet")
			    armour[i].armType = ITEM.ArmourTYPE.Feet;
			if (type == "Legs")
			    armour[i].armType = ITEM.ArmourTYPE.Legs;
			if (type == "Body")
			    armour[i].armType = ITEM.ArmourTYPE.Body;
			if (type == "Head")
			    armour[i].armType = ITEM.ArmourTYPE.Head;
			if (type == "Hands")
			    armour[i].armType = ITEM.ArmourTYPE.Hands;
			armour[i].durability = armour[i].maxDurability = int.Parse(armourList[i].SelectSingleNode("durability").InnerText);
			armour[i].armour = int.Parse(armourList[i].SelectSingleNode("armour").InnerText);
			armour[i].broken = false;
		}
		num += armour.Length;
		
		// READ BUILDINGS
		XmlNodeList buildingList = xml.SelectNodes("ITEMS/BUILDINGS/Item");
		building = new ITEM_BUILDING[buildingList.Count];
		for (int i=0; i<building.Length; ++i) {
			building[i] = new ITEM_BUILDING();
			building[i].ID = int.Parse(buildingList[i].Attributes["ID"].InnerText);
			building[i].num = num + i;
			building[i].name = buildingList[i].Attributes["name"].InnerText;
			building[i].picture = "_Items/Pics/" + buildingList[i].Attributes["picture"].InnerText;
			building[i].type = ITEM.ITEM_TYPE.Building;
			string type = buildingList[i].SelectSingleNode("type").InnerText;
			if (type == "Foundation")
			    building[i].bType = ITEM.BuildingTYPE.Foundation;
			else if (type == "Wall")
			    building[i].bType = ITEM.BuildingTYPE.Wall;
            else if (type == "WallWithWindow")
			    building[i].bType = ITEM.BuildingTYPE.WallWithWindow;
            else if (type == "WallWithDoor")
			    building[i].bType = ITEM.BuildingTYPE.WallWithDoor;
            else if (type == "Roof")
			    building[i].bType = ITEM.BuildingTYPE.Roof;
            else if (type == "Door")
			    building[i].bType = ITEM.BuildingTYPE.Door;
            else if (type == "Bonfire")
			    building[i].bType = ITEM.BuildingTYPE.Bonfire;
            else if (type == "Garden")
			    building[i].bType = ITEM.BuildingTYPE.Garden;
            else if (type == "Furnace")
			    building[i].bType = ITEM.BuildingTYPE.Furnace;
			// The normal and highlighted models share the same file name from the model node. Only
			// the folder differs, so both assets must exist under matching names.
			building[i].model = "_Items/Buildings/" + buildingList[i].SelectSingleNode("model").InnerText;
			building[i].hlModel = "_Items/Buildings/Highlighted/" + buildingList[i].SelectSingleNode("model").InnerText;
		}
		num += building.Length;
		
		// READ OTHER
		XmlNodeList otherList = xml.SelectNodes("ITEMS/OTHER/Item");
		other = new ITEM[otherList.Count];
		for (int i=0; i<other.Length; ++i) {
			int ID = int.Parse(otherList[i].Attributes["ID"].InnerText);
			
			// Only ID 100001 is built as an ITEM_TORCH, with an extra time child node. Every other
			// entry in this section becomes a plain ITEM with the common fields only.
			if (ID == 100001) {
				// The torch's time and maxTime both start at the parsed value. InvariantCulture
				// makes a value such as "1.5" parse the same way whatever the system locale is.
				other[i] = new ITEM_TORCH();
				other[i].ID = ID;
				other[i].num = num + i;
				other[i].name = otherList[i].Attributes["name"].InnerText;
				other[i].picture = "_Items/Pics/" + otherList[i].Attributes["picture"].InnerText;
				other[i].type = ITEM.ITEM_TYPE.Other;
				((ITEM_TORCH)other[i]).time = ((ITEM_TORCH)other[i]).maxTime = float.Parse(otherList[i].SelectSingleNode("time").InnerText, System.Globalization.CultureInfo.InvariantCulture);
			} else {
				other[i] = new ITEM();
				other[i].ID = ID;
				other[i].num = num + i;
				other[i].name = otherList[i].Attributes["name"].InnerText;
				other[i].picture = "_Items/Pics/" + otherList[i].Attributes["picture"].InnerText;
				other[i].type = ITEM.ITEM_TYPE.Other;
			}
		}
		num += other.Length;
		
		// At this point num is the total item count, so items is sized exactly. num is then reset
		// so it can be reused as the write offset for each section below.
		items = new ItemWithSprite[num];
		num = 0;
		
		// These loops must follow the same section order as the reading above. Otherwise an
		// entry's index in items would no longer equal its item's num.
		for (int i=0; i<resources.Length; ++i) {
			items[i] = new ItemWithSprite();
			items[i].item = resources[i];
			// Resources.Load returns null when no Sprite exists at the path, so an entry's sprite
			// can be null.
			items[i].sprite = Resources.Load<Sprite>(items[i].item.picture);
		}
		num += resources.Length;
		for (int i=0; i<food.Length; ++i) {
			items[num+i] = new ItemWithSprite();
			items[num+i].item = food[i];
			items[num+i].sprite = Resources.Load<Sprite>(items[num+i].item.picture);
		}
		num += food.Length;
		for (int i=0; i<weapon.Length; ++i) {
			items[num+i] = new ItemWithSprite();
			items[num+i].item = weapon[i];
			items[num+i].sprite = Resources.Load<Sprite>(items[num+i].item.picture);
		}
		num += weapon.Length;
		for (int i=0; i<ammo.Length; ++i) {
			items[num+i] = new ItemWithSprite();
			items[num+i].item = ammo[i];
			items[num+i].sprite = Resources.Load<Sprite>(items[num+i].item.picture);
		}
		num += ammo.Length;
		for (int i=0; i<armour.Length; ++i) {
			items[num+i] = new ItemWithSprite();
			items[num+i].item = armour[i];
			items[num+i].sprite = Resources.Load<Sprite>(items[num+i].item.picture);
		}
		num += armour.Length;
		for (int i=0; i<building.Length; ++i) {
			items[num+i] = new ItemWithSprite();
			items[num+i].item = building[i];
			items[num+i].sprite = Resources.Load<Sprite>(items[num+i].item.picture);
		}
		num += building.Length;
		for (int i=0; i<other.Length; ++i) {
			items[num+i] = new ItemWithSprite();
			items[num+i].item = other[i];
			items[num+i].sprite = Resources.Load<Sprite>(items[num+i].item.picture);
		}
		num += other.Length;
	}
	
	/// <summary>
	/// The first read runs the whole XML parse and sprite loading; later reads return the cached
	/// object.
	/// </summary>
	public static ITEMS_DB Instance {
		get {
			if (instance == null)
				instance = new ITEMS_DB();
			return instance;
		}
	}
	
	/// <summary>
	/// Pairs an item definition with its preloaded icon, so callers need not load the sprite
	/// themselves.
	/// </summary>
	public class ItemWithSprite {
		public ITEM item;
		public Sprite sprite;
	}
	
	/// <summary>
	/// Filled by the constructor with every item from all sections, indexed by num.
	/// </summary>
	public ItemWithSprite[] items;
}
