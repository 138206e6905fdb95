/*
 * Writes the survival game state into one XML string in PlayerPrefs and rebuilds the game from
 * that string. Save collects the map flag, the player's position, yaw, health, satiety and oxygen,
 * the time of day, bag and equipped items, placed buildings, gardens, and changed trees and
 * stones. Load reads the same element paths back in the same text layouts, so an element renamed
 * or reformatted in one must change in the other. Items go through AddItemData and LoadItemData,
 * and buildings through AddBuildingsData. Load only adds to the player's inventory and the
 * building lists, so those are expected to start empty; LoadDefault sets up a fresh start when a
 * slot holds no save.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using UnityEngine;
using Buildings;

namespace Survival{
	public class SavedData: System.Object{	
		/// <summary>
		/// Shared by Save, Load and LoadDefault: it is written out as used or notused, restored on
		/// load, and reset to false for a fresh start.
		/// </summary>
		public static bool mapUsed;

		public SavedData (){}
		
		/// <summary>
		/// Builds the whole document in memory and writes to PlayerPrefs only at the end, under the
		/// keys Save plus saveNum and SavingTime plus saveNum, so slot 1 goes to Save1 and
		/// SavingTime1. Load never reads timeStr back.
		/// </summary>
		public static void Save(int saveNum, string timeStr, LocationController _location, PlayerController player, Level _level, Building _building){
			XmlDocument doc = new XmlDocument();		
			XmlElement root = doc.CreateElement("Save");
			doc.AppendChild(root);
			
			XmlElement mapUsage = doc.CreateElement("Map");
			root.AppendChild(mapUsage);
			mapUsage.InnerText = mapUsed?"used":"notused";
			
			XmlElement playerNode = doc.CreateElement("Player");
			root.AppendChild(playerNode);
			
			XmlElement playerPosition = doc.CreateElement("Position");
			playerNode.AppendChild(playerPosition);
			// Stored as x;y;z with four decimals each, which Load splits on the semicolon. Only
			// the yaw is kept below, because Load restores rotation through the controller's Y
			// rotation alone.
			playerPosition.InnerText = player.transform.position.x.ToString("F4")+";"+player.transform.position.y.ToString("F4")+";"+player.transform.position.z.ToString("F4");
			
			XmlElement playerRotation = doc.CreateElement("Rotation");
			playerNode.AppendChild(playerRotation);
			playerRotation.InnerText = player.transform.rotation.eulerAngles.y.ToString("F4");
			
			XmlElement playerHealth = doc.CreateElement("Health");
			playerNode.AppendChild(playerHealth);
			// Saved as a fraction of maxHealth, not as hit points: 75 of 100 becomes 0.7500, and
			// Load multiplies it by whatever maxHealth is at load time.
			playerHealth.InnerText = (player.Health/player.maxHealth).ToString("F4");
			
			XmlElement playerSatiety = doc.CreateElement("Satiety");
			playerNode.AppendChild(playerSatiety);
			playerSatiety.InnerText = player.Satiety.ToString("F4");
			
			XmlElement playerOxygen = doc.CreateElement("Oxygen");
			playerNode.AppendChild(playerOxygen);
			playerOxygen.InnerText = player.Oxygen.ToString("F4");
			
			XmlElement dayValue = doc.CreateElement("Daytime");
			root.AppendChild(dayValue);
			// Also a fraction, of dayLength, so a changed day length keeps the same point in the
			// day. LoadDefault sets the timer to the equivalent of 0.5.
			dayValue.InnerText = (_level.dayTimer/_level.dayLength).ToString("F4");
			
			//Inventory
			XmlElement inventory = doc.CreateElement("Inventory");
			root.AppendChild(inventory);
			
			
			//Bag
			XmlElement bag = doc.CreateElement("Bag");
			inventory.AppendChild(bag);
			
			// Every bag item is written in list order as an Item under Bag, and Load appends them
			// back in that same order.
			foreach(ITEM item in player.inventory.items){
				AddItemData(item, doc, bag);
			}
			
			XmlElement character = doc.CreateElement("Character");
			inventory.AppendChild(character);
			
			// A two-handed weapon is held as the same object in both hands. The reference check in
			// the next test writes it once, under RightHand, and Load puts it back in LeftHand
			// based on its weapon type.
			if(player.weapons.RightHand != null){
				XmlElement rightHand = doc.CreateElement("RightHand");
				character.AppendChild(rightHand);
				AddItemData(player.weapons.RightHand, doc, rightHand);
				
				if(player.weapons.LeftHand != null && player.weapons.LeftHand != player.weapons.RightHand){
					XmlElement leftHand = doc.CreateElement("LeftHand");
					character.AppendChild(leftHand);
					AddItemData(player.weapons.LeftHand, doc, leftHand);	
				}
			}else if(player.weapons.LeftHand != null){
				XmlElement leftHand = doc.CreateElement("LeftHand");
				character.AppendChild(leftHand);
				AddItemData(player.weapons.LeftHand, doc, leftHand);					
			}
			
			// An empty slot gets no element, and Load then leaves that slot as it was.
			if(player.weapons.Ammo != null){
				XmlElement ammo = doc.CreateElement("Ammo");
				character.AppendChild(ammo);
				AddItemData(player.weapons.Ammo, doc, ammo);					
			}
			
			if(player.weapons.Feet != null){
				XmlElement feet = doc.CreateElement("Feet");
				character.AppendChild(feet);
				AddItemData(player.weapons.Feet, doc, feet);				
			}
			if(player.weapons.Legs != null){
				XmlElement legs = doc.CreateElement("Legs");
				character.AppendChild(legs);
				AddItemData(player.weapons.Legs, doc, legs);				
					
			}
			if(player.weapons.Body != null){
				XmlElement body = doc.CreateElement("Body");
				character.AppendChild(body);
				AddItemData(player.weapons.Body, doc, body);			
			}
			if(player.weapons.Head != null) {
				XmlElement head = doc.CreateElement("Head");
				character.AppendChild(head);
				AddItemData(player.weapons.Head, doc, head);					
			}

			//Buildings
			XmlElement buildings = doc.CreateElement("Buildings");
			root.AppendChild(buildings);
			
			
			// An empty list gets no Building element at all, so Load simply finds fewer Building
			// nodes.
			if(_building.floors.Count > 0){
				AddBuildingsData(BuildingType.Floor, _building.floors, doc, buildings);
			}
			if(_building.walls.Count > 0){
				AddBuildingsData(BuildingType.Wall, _building.walls, doc, buildings);
			}
			if(_building.wallWindows.Count > 0){
				AddBuildingsData(BuildingType.WallWindow, _building.wallWindows, doc, buildings);
			}
			if(_building.wallDoors.Count > 0){
				AddBuildingsData(BuildingType.WallDoor, _building.wallDoors, doc, buildings);
			}
			if(_building.roofs.Count > 0){
				AddBuildingsData(BuildingType.Roof, _building.roofs, doc, buildings);
			}
			if(_building.doors.Count > 0){
				AddBuildingsData(BuildingType.Door, _building.doors, doc, buildings);
			}
			if(_building.bonfires.Count > 0){
				AddBuildingsData(BuildingType.Bonfire, _building.bonfires, doc, buildings);
			}
			if(_building.furnaces.Count > 0){
				AddBuildingsData(BuildingType.Furnace, _building.furnaces, doc, buildings);
			}
			
			XmlElement gardens = doc.CreateElement("Gardens");
			root.AppendChild(gardens);

			// Only one Garden element is written, with the literal type 1, and Load casts that
			// attribute back to a PlantType. Gardens of any type other than Pumpkin fall through
			// the switch and are skipped.
			XmlElement pumpkin = doc.CreateElement("Garden");
			pumpkin.SetAttribute("type",1.ToString());
			gardens.AppendChild(pumpkin);

			string pumpkinPlants = string.Empty;
			
			foreach(Garden g in _building.gardens){
				if(g == null) continue;

				XmlElement node = null;
				switch (g.Type){
					case Garden.PlantType.Pumpkin: 
						node = pumpkin;
						break;
				}

				if(node == null) continue;

				// Each garden adds x:y:z:rx:ry:rz:timer; with four decimals for the transform and
				// two for the growth timer. These are the seven fields Load reads by index.
				pumpkinPlants = pumpkinPlants + g.transform.position.x.ToString("F4")+":"+g.transform.position.y.ToString("F4")+":"+g.transform.position.z.ToString("F4")+":";
				pumpkinPlants = pumpkinPlants + g.transform.rotation.eulerAngles.x.ToString("F4")+":"+g.transform.rotation.eulerAngles.y.ToString("F4")+":"+g.transform.rotation.eulerAngles.z.ToString("F4")+":";
				pumpkinPlants = pumpkinPlants + g.timer.ToString("F2") + ";";
			}

			pumpkin.InnerText = pumpkinPlants;

			XmlElement trees = doc.CreateElement("Trees");
			root.AppendChild(trees);
			
			string treesStr = string.Empty;
			// Only trees that differ from their initial state are written, each as
			// key,destroyed,count,max. For example, key 12 with 3 of 5 wood left gives 12,0,3,5;
			// and a felled tree with max 5 gives 12,1,0,5;. Untouched trees are left out and keep
			// whatever state the location already has when loading.
			foreach (KeyValuePair<int, Trees.TreeInstance> item in _location.trees.dictionary){
				if(item.Value.destroyed){
					treesStr += item.Key.ToString()+",1,0,"+item.Value.maxWoodCount.ToString()+";";
				}else if(item.Value.woodCount != item.Value.maxWoodCount){
					treesStr += item.Key.ToString()+",0,"+item.Value.woodCount.ToString()+","+item.Value.maxWoodCount.ToString()+";";
				}
			}
			// With nothing to record, the element stays empty, and Load treats that as no changes.
			if(treesStr != string.Empty){
				trees.InnerText = treesStr;	
			}
			
			XmlElement stones = doc.CreateElement("Stones");
			root.AppendChild(stones);
			
			string stonesStr = string.Empty;
			// Uses the same key,destroyed,count,max record as trees, filled with stone counts.
			foreach (KeyValuePair<int, Stones.StoneInstance> item in _location.stones.dictionary){
				if(item.Value.destroyed){
					stonesStr += item.Key.ToString()+",1,0,"+item.Value.maxStoneCount.ToString()+";";
				}else if(item.Value.stoneCount != item.Value.maxStoneCount){
					stonesStr += item.Key.ToString()+",0,"+item.Value.stoneCount.ToString()+","+item.Value.maxStoneCount.ToString()+";";
				}
			}
			if(stonesStr != string.Empty){
				stones.InnerText = stonesStr;	
			}


			PlayerPrefs.SetString("Save"+saveNum.ToString(), doc.OuterXml);
			PlayerPrefs.SetString("SavingTime"+saveNum.ToString(), timeStr);
		}

		/// <summary>
		/// Writes one Building element per type, holding every transform as x:y:z:rx:ry:rz; with
		/// four decimals. The type attribute is the enum's integer value, which Load casts back to
		/// choose the list and the prefab.
		/// </summary>
		private static void AddBuildingsData(BuildingType type, List<Transform> tforms, XmlDocument doc, XmlElement element){
			XmlElement node = doc.CreateElement("Building");
			element.AppendChild(node);
			node.SetAttribute("type",((int)type).ToString());

			string txt = string.Empty;
			foreach(Transform tform in tforms){
				txt = txt + tform.position.x.ToString("F4")+":"+tform.position.y.ToString("F4")+":"+tform.position.z.ToString("F4")+":";
				txt = txt + tform.rotation.eulerAngles.x.ToString("F4")+":"+tform.rotation.eulerAngles.y.ToString("F4")+":"+tform.rotation.eulerAngles.z.ToString("F4")+";";
			}

			node.InnerText = txt;
		}
		
	
		/// <summary>
		/// Every item gets id and count attributes. Weapons and armour also get a durability child,
		/// and the Other item with ID 100001 gets a time child; LoadItemData reads these back for
		/// the same types.
		/// </summary>
		private static void AddItemData(ITEM _item, XmlDocument xmlDoc, XmlElement element){
			XmlElement itemNode = xmlDoc.CreateElement("Item");
			element.AppendChild(itemNode);
			itemNode.SetAttribute("id",_item.ID.ToString());
			itemNode.SetAttribute("count",_item.count.ToString());
			
			if(_item.type == ITEM.ITEM_TYPE.Weapon || _item.type == ITEM.ITEM_TYPE.Armour){
				XmlElement durability = xmlDoc.CreateElement("durability");
				itemNode.AppendChild(durability);
				durability.InnerText = (_item.type == ITEM.ITEM_TYPE.Weapon)?((ITEM_WEAPON)_item).durability.ToString("F4"):((ITEM_ARMOUR)_item).durability.ToString("F4");
			}
			
			if(_item.type == ITEM.ITEM_TYPE.Other && _item.ID == 100001){ //torch
				XmlElement time = xmlDoc.CreateElement("time");
				itemNode.AppendChild(time);
				time.InnerText = ((ITEM_TORCH)_item).time.ToString("F4");
			}
		}
		
		/// <summary>
		/// Finds the first database entry with the saved id by a linear scan and uses a clone of it
		/// rather than the entry itself. It then overwrites count, and durability or torch time,
		/// from the node. Returns null when no entry has that id: the bag loop skips null, but the
		/// equipment slots assign it as is.
		/// </summary>
		private static ITEM LoadItemData(XmlNode itemNode){
			int id = int.Parse(itemNode.Attributes["id"].InnerText);
			int count= int.Parse(itemNode.Attributes["count"].InnerText);

			foreach(ITEMS_DB.ItemWithSprite item in ITEMS_DB.Instance.items){
				if(item.item.ID == id){
					ITEM newItem = item.item.Clone();
					newItem.count = count;
					
					if(newItem.type == ITEM.ITEM_TYPE.Weapon){
						XmlNode dur = itemNode.SelectSingleNode("durability");
						((ITEM_WEAPON)newItem).durability = float.Parse(dur.InnerText);
					}
					if(newItem.type == ITEM.ITEM_TYPE.Armour){
						XmlNode dur = itemNode.SelectSingleNode("durability");
						((ITEM_ARMOUR)newItem).durability = float.Parse(dur.InnerText);
					}
					if(newItem.type == ITEM.ITEM_TYPE.Other && newItem.ID == 100001){
						XmlNode time = itemNode.SelectSingleNode("time");
						((ITEM_TORCH)newItem).time = float.Parse(time.InnerText);
					}
					
					return newItem;
				}
			}
			
			return null;
		}
		
		public static void Load(int saveNum, LocationController _location, PlayerController player, Level _level, Building _building){
			if(saveNum < 0 && saveNum > 2){
				LoadDefault(player, _level);
				return;
			}
			
			// A missing key returns the empty string, which sends the slot to LoadDefault in the
			// else branch at the end.
			string text = PlayerPrefs.GetString("Save"+saveNum.ToString(), string.Empty);
			if(text != string.Empty){
				char[] charSeparators = new char[] {';'};
				
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(text);
				
				string mapUsage = doc.SelectSingleNode("Save/Map").InnerText;
				// Any text other than notused, including an unexpected value, counts as used.
				mapUsed = mapUsage!= "notused";
				
				string pos = doc.SelectSingleNode("Save/Player/Position").InnerText;
				string rot = doc.SelectSingleNode("Save/Player/Rotation").InnerText;
				
				string health = doc.SelectSingleNode("Save/Player/Health").InnerText;
				string satiety = doc.SelectSingleNode("Save/Player/Satiety").InnerText;
				string oxygen = doc.SelectSingleNode("Save/Player/Oxygen").InnerText;
				
				string[] posVal = pos.Split(charSeparators,System.StringSplitOptions.RemoveEmptyEntries);
				
				// Expects the x;y;z layout from Save; a value with fewer than three parts throws
				// on the index.
				player.transform.position = new Vector3(float.Parse(posVal[0]), float.Parse(posVal[1]), float.Parse(posVal[2]));
				FirstPersonController controller = player.GetComponent<FirstPersonController>();

				controller.SetYRotation(float.Parse(rot));
				// Health comes back as a fraction times the current maxHealth, while satiety and
				// oxygen are stored and restored as raw values.
				player.Health = float.Parse(health)*player.maxHealth;
				player.Satiety = float.Parse(satiety);
				player.Oxygen = float.Parse(oxygen);
				
				string time = doc.SelectSingleNode("Save/Daytime").InnerText;
				// The saved fraction is scaled by the current dayLength, for example 0.25 of a 600
				// second day gives a timer of 150.
				_level.dayTimer = _level.dayLength*float.Parse(time);
				
				XmlNodeList itemsToLoadFromBag = doc.SelectNodes("Save/Inventory/Bag/Item");
				foreach(XmlNode itemNode in itemsToLoadFromBag){
					ITEM newItem = LoadItemData(itemNode);
					if(newItem != null){
						// Items are appended, so a bag that is not empty before Load ends up
						// holding both sets.
						player.inventory.items.Add(newItem);
					}
				}
				
				XmlNodeList rightHand = doc.SelectNodes("Save/Inventory/Character/RightHand/Item");
				if(rightHand.Count > 0){
					player.weapons.RightHand = LoadItemData(rightHand[0]);

					// For a two-handed axe or hammer, a bow or a crossbow, the same object is
					// assigned to LeftHand, matching how Save wrote it only once. A separate
					// LeftHand node, read next, replaces that assignment.
					if(player.weapons.RightHand != null && player.weapons.RightHand.type == ITEM.ITEM_TYPE.Weapon){
						ITEM_WEAPON wp = (ITEM_WEAPON)player.weapons.RightHand;
						if(wp.wType == ITEM.WeaponTYPE.TwoHandAxe || wp.wType == ITEM.WeaponTYPE.TwoHandHammer || wp.wType == ITEM.WeaponTYPE.Bow || wp.wType == ITEM.WeaponTYPE.Crossbow){
							player.weapons.LeftHand = player.weapons.RightHand;
						}
					}
				}
				
				XmlNodeList leftHand = doc.SelectNodes("Save/Inventory/Character/LeftHand/Item");
				if(leftHand.Count > 0){
					player.weapons.LeftHand = LoadItemData(leftHand[0]);
				}	
				
				XmlNodeList ammo = doc.SelectNodes("Save/Inventory/Character/Ammo/Item");
				if(ammo.Count > 0){
					player.weapons.Ammo = LoadItemData(ammo[0]);
				}
				
				XmlNodeList feet = doc.SelectNodes("Save/Inventory/Character/Feet/Item");
				if(feet.Count > 0){
					player.weapons.Feet = LoadItemData(feet[0]);
				}	
				
				XmlNodeList legs = doc.SelectNodes("Save/Inventory/Character/Legs/Item");
				if(legs.Count > 0){
					player.weapons.Legs = LoadItemData(legs[0]);
				}
				
				XmlNodeList body = doc.SelectNodes("Save/Inventory/Character/Body/Item");
				if(body.Count > 0){
					player.weapons.Body = LoadItemData(body[0]);
				}	
				
				XmlNodeList head = doc.SelectNodes("Save/Inventory/Character/Head/Item");
				if(head.Count > 0){
					player.weapons.Head = LoadItemData(head[0]);
				}
				
				char[] recordSeparators = new char[] {';'};
				char[] fieldSeparators = new char[] {':'};
				
				// Each Building node holds records of six colon-separated numbers. Each record
				// instantiates the prefab for its type from Resources and adds the new transform
				// to the matching list, so the next Save writes it out again.
				XmlNodeList buildingsNode = doc.SelectNodes("Save/Buildings/Building");
				foreach(XmlNode bnode in buildingsNode){
					BuildingType _type = (BuildingType)int.Parse(bnode.Attributes["type"].InnerText);

					string buildingData = bnode.InnerText;

					// These starting values stay in place when the saved type matches no case, so
					// such records are rebuilt as stone foundations in the floors list.
					List<Transform> bList = _building.floors;
					string path = "_Items/Buildings/StoneFoundation";

					switch (_type){
						case BuildingType.Floor: bList = _building.floors; path = "_Items/Buildings/StoneFoundation"; break;
						case BuildingType.Wall: bList = _building.walls; path = "_Items/Buildings/WoodWall"; break;
						case BuildingType.WallWindow: bList = _building.wallWindows; path = "_Items/Buildings/WoodWallWindow"; break;
						case BuildingType.WallDoor: bList = _building.wallDoors; path = "_Items/Buildings/WoodWallDoorway"; break;
						case BuildingType.Roof: bList = _building.roofs; path = "_Items/Buildings/Roof"; break;
						case BuildingType.Door: bList = _building.doors; path = "_Items/Buildings/Door"; break;
						case BuildingType.Bonfire: bList = _building.bonfires; path = "_Items/Buildings/Bonfire"; break;
						case BuildingType.Furnace: bList = _building.furnaces; path = "_Items/Buildings/Furnace"; break;
					}

					string[] data = buildingData.Split(recordSeparators, StringSplitOptions.RemoveEmptyEntries);
					// Splitting with RemoveEmptyEntries drops the empty piece after the last
					// semicolon, and an empty element yields no records, so no object is spawned.
					if(data.Length > 0 && data[0] != string.Empty){
						foreach(string element in data){
							string[] tformData = element.Split(fieldSeparators, StringSplitOptions.RemoveEmptyEntries);
							Vector3 position = new Vector3(float.Parse(tformData[0]), float.Parse(tformData[1]), float.Parse(tformData[2]));
							Vector3 eulerAngles = new Vector3(float.Parse(tformData[3]), float.Parse(tformData[4]), float.Parse(tformData[5]));
						
							GameObject build = GameObject.Instantiate(Resources.Load<GameObject>(path));
							build.transform.position = position;
							build.transform.eulerAngles = eulerAngles;
							bList.Add(build.transform);
						}
					}
				}

				XmlNodeList gardensNode = doc.SelectNodes("Save/Gardens/Garden");
				foreach(XmlNode gnode in gardensNode){
					Garden.PlantType _type = (Garden.PlantType)int.Parse(gnode.Attributes["type"].InnerText);
					string gardenData = gnode.InnerText;
					
					string[] data = gardenData.Split(recordSeparators, StringSplitOptions.RemoveEmptyEntries);
					if(data.Length > 0 && data[0] != string.Empty){
						foreach(string element in data){
							string[] tformData = element.Split(fieldSeparators, StringSplitOptions.RemoveEmptyEntries);
							Vector3 position = new Vector3(float.Parse(tformData[0]), float.Parse(tformData[1]), float.Parse(tformData[2]));
							Vector3 eulerAngles = new Vector3(float.Parse(tformData[3]), float.Parse(tformData[4]), float.Parse(tformData[5]));
							float _timer = float.Parse(tformData[6]);
							// The Garden component is added after spawning, and its Type and timer
							// are set before Reset is called on it.
							GameObject gardenObj = GameObject.Instantiate(Resources.Load<GameObject>("_Items/Buildings/Garden"), position, Quaternion.Euler(eulerAngles));
							Garden garden = gardenObj.AddComponent<Garden>();
							_building.gardens.Add(garden);
							garden.Type = _type;
							garden.timer = _timer;
							garden.Reset();
						}
					}
				}

				// Read without a null check, so the Trees element must be present in the save.
				string treesData = doc.SelectSingleNode("Save/Trees").InnerText;
				
				if(treesData != string.Empty){
					char[] treeRecordSeparators = new char[] {';'};
					char[] treeFieldSeparators = new char[] {','};
					
					string[] trees = treesData.Split(treeRecordSeparators,System.StringSplitOptions.RemoveEmptyEntries);
					
					foreach(string tree in trees){
						string[] treeData =  tree.Split(treeFieldSeparators,System.StringSplitOptions.RemoveEmptyEntries);
						int treeKey = int.Parse(treeData[0]);
						
						// Each saved key must exist in the location's tree dictionary, because the
						// indexer is used directly.
						Trees.TreeInstance treeInst = _location.trees.dictionary[treeKey];
						
						bool destroyed = int.Parse(treeData[1])>0;
						
						if(destroyed){
							treeInst.destroyed = true;
							treeInst.woodCount = 0;
						}else{
							int woodCount =  int.Parse(treeData[2]);
							int maxCount = int.Parse(treeData[3]);
							
							// When the tree's max count differs from the saved one, the remaining
							// share is scaled and rounded up. For example, 3 of 5 against a new
							// max of 8 gives ceil(4.8) = 5, then clamped to 0..8.
							if(maxCount == treeInst.maxWoodCount){
								treeInst.woodCount = woodCount;
							}else{
								treeInst.woodCount = Mathf.Clamp(Mathf.CeilToInt((float)woodCount/(float)maxCount*treeInst.maxWoodCount), 0, treeInst.maxWoodCount);
							}
						}
					}
				}
				
				
				XmlNode stonesNode = doc.SelectSingleNode("Save/Stones");
				// A save without a Stones element leaves all stones as they are.
				if(stonesNode != null){
					string stonesData = stonesNode.InnerText;
					
					if(stonesData != string.Empty){
						char[] stoneRecordSeparators = new char[] {';'};
						char[] stoneFieldSeparators = new char[] {','};
						
						string[] stones = stonesData.Split(stoneRecordSeparators,System.StringSplitOptions.RemoveEmptyEntries);
						
						foreach(string stone in stones){
							string[] stoneData =  stone.Split(stoneFieldSeparators,System.StringSplitOptions.RemoveEmptyEntries);
							int stoneKey = int.Parse(stoneData[0]);
							
							Stones.StoneInstance stoneInst = _location.stones.dictionary[stoneKey];
							
							bool destroyed = int.Parse(stoneData[1])>0;
							
							if(destroyed){
								stoneInst.destroyed = true;
								stoneInst.stoneCount = 0;
							}else{
								int stoneCount =  int.Parse(stoneData[2]);
								int maxCount = int.Parse(stoneData[3]);
								
								if(maxCount == stoneInst.maxStoneCount){
									stoneInst.stoneCount = stoneCount;
								}else{
									// Uses the same proportional scaling as trees: 3 of 4 against
									// a new max of 10 gives ceil(7.5) = 8, clamped to 0..10.
									stoneInst.stoneCount = Mathf.Clamp(Mathf.CeilToInt((float)stoneCount/(float)maxCount*stoneInst.maxStoneCount), 0, stoneInst.maxStoneCount);
								}
								
								int _state = 0;
								// Picks the first model stage i whose threshold max -
								// (i+1)*eachCount is below the current count. For example, with
								// max 9, count 5 and 3 models, eachCount is 3: at i=0 the
								// threshold is 6 and 5 is not above it; at i=1 it is 3, 5 is
								// above it, so the loop ends with state 1, as mining gives. If no
								// stage matches, state ends on the last
								// model.
								int eachCount = stoneInst.maxStoneCount/stoneInst.models.Length;
								for (int i = 0; i < stoneInst.models.Length; i++) {
									_state = i;
									if(stoneInst.stoneCount > stoneInst.maxStoneCount - (i+1)*eachCount){
										break;
									}	
								}
								
								stoneInst.state = _state;
							}
						}
					}
				}
			
				
			}else{
				LoadDefault(player, _level);
			}
		}
		
		
		/// <summary>
		/// Runs when the slot holds no save. Every database entry whose ID is 30201 is cloned with
		/// count 1 and appended, so the bag is expected to be empty beforehand. The day starts at
		/// its midpoint, which is 0.5 in the fraction Save writes.
		/// </summary>
		public static void LoadDefault(PlayerController player, Level _level){
			player.Health = player.maxHealth;
			player.Satiety = 100;
			player.Oxygen = 20;
			
			foreach(ITEMS_DB.ItemWithSprite item in ITEMS_DB.Instance.items){
				if(item.item.ID == 30201){
					ITEM newItem = item.item.Clone();
					newItem.count = 1;
					player.inventory.items.Add(newItem);
				}
			}
			
			mapUsed = false;
			_level.dayTimer = _level.dayLength*0.5f;
		}
	}
}
