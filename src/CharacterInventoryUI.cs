/*
 * Drives the character screen: a bag grid of the inventory's items, the character's equipment
 * slots, a container looting view and two crafting panels, all reached through
 * Game.Instance.characterUI. The Mode and CommonMode setters choose the visible layer and redraw
 * it, so entry points (bag button, container opened, bonfire used) store their state first and
 * then assign Mode. Bag and container grids keep a cell list index-aligned with their item list,
 * and ResetBag and ResetContainer resize and rebind those cells after every change. Equip and
 * unequip move item objects between inventory.items and the character's weapons slots, after which
 * ResetCharacter and ResetBag repaint both views. Crafting selections build ingredient cells, and
 * the check methods compare required counts with the bag before the craft button hands the recipe
 * to the character.
 */
using System.Collections.Generic;
using UnityEngine;

using Survival;

using UnityEngine.Events;

using UnityEngine.UI;

/// <summary>
/// Needs inventory assigned in the Inspector and Game.Instance ready before Start, because Start
/// dereferences inventory.character and every UI object it wires.
/// </summary>
public class CharacterInventoryUI : MonoBehaviour {
	/// <summary>
	/// Top-level layer picked by the Mode setter: the bag, character and common craft area, a
	/// container's contents, or the extra crafting panel that OnUseBonfire opens.
	/// </summary>
	public enum InventoryMode {
		Common,
		Container,
		ExCraft
	}

	/// <summary>
	/// Sub-tab inside Common mode: equipment with the bag, or the common crafting lists.
	/// </summary>
	public enum InventoryCommonMode {
		Character,
		Craft
	}

	[HideInInspector]
	private InventoryMode mode;

	[HideInInspector]
	private InventoryCommonMode commonMode;

	/// <summary>
	/// Common crafting list currently shown. It is kept across tab switches and reapplied when the
	/// Craft tab opens; Awake starts it at Common.
	/// </summary>
	private CRAFT.CRAFT_TYPE commonCraftType;

	/// <summary>
	/// Extra crafting list currently shown; OnUseBonfire sets it to Bonfire.
	/// </summary>
	private CRAFT.CRAFT_TYPE exCraftType;

	public CharacterInventory inventory;

	/// <summary>
	/// One UI cell per entry of inventory.items, in the same order once ResetBag has run. Cells are
	/// reused and rebound rather than recreated on each redraw.
	/// </summary>
	private List<CHARACTER_UI_Bag_ItemCell> bagCells;

	/// <summary>
	/// Highlighted bag cell, or null when nothing is selected. The drop, eat, equip and build
	/// handlers all act on it.
	/// </summary>
	private CHARACTER_UI_Bag_ItemCell selectedBagCell;

	/// <summary>
	/// Container last opened through OnOpenContainer. It stays set after the screen closes, and
	/// ResetContainer does nothing while it is null.
	/// </summary>
	private Container container;

	/// <summary>
	/// When true, emptying the container destroys its component and closes the screen.
	/// </summary>
	private bool destroyContainerAfter;

	/// <summary>
	/// Index-aligned with container.items, kept so by ResetContainer.
	/// </summary>
	private List<CHARACTER_UI_Bag_ItemCell> containerCells;

	private CHARACTER_UI_CraftingItem selectedCommonCraftingItem;

	/// <summary>
	/// Number of crafts queued: 0 with nothing selected and at least 1 once a recipe is selected.
	/// It multiplies both ingredient needs and the output count.
	/// </summary>
	private int selectedCommonCraftingItemCount;

	/// <summary>
	/// Result of the last CheckCommonCraftingItem, read by OnCommonCraftButton.
	/// </summary>
	private bool commonCraftIsAvailable;

	private CHARACTER_UI_CraftingItem selectedExCraftingItem;

	/// <summary>
	/// Counterpart of selectedCommonCraftingItemCount for the extra crafting panel.
	/// </summary>
	private int selectedExCraftingItemCount;

	/// <summary>
	/// Result of the last CheckExCraftingItem, read by OnExCraftButton.
	/// </summary>
	private bool exCraftIsAvailable;

	public InventoryMode Mode
	{
		get
		{
			return mode;
		}
		set
		{
			mode = value;
			// Exactly one of the three layers is active, and the common button row shows only in
			// Common mode.
			Game.Instance.characterUI.commonLayer.SetActive(mode == InventoryMode.Common);
			Game.Instance.characterUI.containerLayer.SetActive(mode == InventoryMode.Container);
			Game.Instance.characterUI.exCraftLayer.SetActive(mode == InventoryMode.ExCraft);
			Game.Instance.characterUI.commonButtons.SetActive(mode == InventoryMode.Common);
			// Reassigning the stored sub-state makes its own setter redraw that layer. A container
			// layer is rebuilt from the container's current items.
			switch (mode)
			{
			case InventoryMode.Common:
				CommonMode = commonMode;
				break;
			case InventoryMode.ExCraft:
				ExCraftType = exCraftType;
				break;
			case InventoryMode.Container:
				ResetContainer();
				break;
			}
		}
	}

	public InventoryCommonMode CommonMode
	{
		get
		{
			return commonMode;
		}
		set
		{
			commonMode = value;
			Game.Instance.characterUI.commonCharacterSubLayer.SetActive(commonMode == InventoryCommonMode.Character);
			Game.Instance.characterUI.commonCraftSubLayer.SetActive(commonMode == InventoryCommonMode.Craft);
			// The active tab button is drawn at 80x80 and the other at 70x70.
			Game.Instance.characterUI.characterButton.GetComponent<RectTransform>().sizeDelta = (commonMode == InventoryCommonMode.Character) ? new Vector2(80f, 80f) : new Vector2(70f, 70f);
			Game.Instance.characterUI.commonCraftButton.GetComponent<RectTransform>().sizeDelta = ((commonMode == InventoryCommonMode.Craft) ? new Vector2(80f, 80f) : new Vector2(70f, 70f));
			switch (commonMode)
			{
			// Equipment and bag are redrawn from data every time this tab opens.
			case InventoryCommonMode.Character:
				ResetCharacter();
				ResetBag();
				break;
			case InventoryCommonMode.Craft:
				// Reapplying the stored type shows its list. The selection is then cleared so that
				// ingredient cells from an earlier visit are destroyed.
				CommonCraftType = commonCraftType;
				UnselectCommonCraftingItem();
				break;
			}
		}
	}

	/// <summary>
	/// Shows only the list whose type matches and draws its button at 70x70, the others at 60x60.
	/// It does not clear the current crafting selection; OnSwitchCommonCraftButton does that.
	/// </summary>
	public CRAFT.CRAFT_TYPE CommonCraftType
	{
		get
		{
			return commonCraftType;
		}
		set
		{
			commonCraftType = value;
			foreach (CHARACTER_UI_CommonCraft.CHARACTER_UI_CommonCraft_Type list in Game.Instance.characterUI.commonCraft.lists)
			{
				list.typeGO.SetActive(list.type == commonCraftType);
				list.typeButton.GetComponent<RectTransform>().sizeDelta = ((list.type == commonCraftType) ? new Vector2(70f, 70f) : new Vector2(60f, 60f));
			}
		}
	}

	/// <summary>
	/// Unlike CommonCraftType, this setter also clears the extra crafting selection, and it resizes
	/// no buttons.
	/// </summary>
	public CRAFT.CRAFT_TYPE ExCraftType
	{
		get
		{
			return exCraftType;
		}
		set
		{
			exCraftType = value;
			foreach (CHARACTER_UI_ExCraft.CHARACTER_UI_ExCraft_Type list in Game.Instance.characterUI.exCraft.lists)
			{
				list.typeGO.SetActive(list.type == exCraftType);
			}
			UnselectExCraftingItem();
		}
	}

	/// <summary>
	/// The cell lists are created here so that ResetBag and ResetContainer can run from the first
	/// Mode assignment.
	/// </summary>
	private void Awake()
	{
		bagCells = new List<CHARACTER_UI_Bag_ItemCell>();
		containerCells = new List<CHARACTER_UI_Bag_ItemCell>();
		commonCraftType = CRAFT.CRAFT_TYPE.Common;
	}

	/// <summary>
	/// Wires each button once. Every slot button binds a fixed CellType, and the loop over
	/// commonCraft.lists captures its own thisType per iteration, so each type button switches to
	/// its own list.
	/// </summary>
	private void Start()
	{
		Game.Instance.gameUI.bagButton.onClick.AddListener(OnOpenBagButton);
		Game.Instance.characterUI.characterButton.onClick.AddListener(delegate
		{
			OnSwitchCommonButton(InventoryCommonMode.Character);
		});
		Game.Instance.characterUI.commonCraftButton.onClick.AddListener(delegate
		{
			OnSwitchCommonButton(InventoryCommonMode.Craft);
		});
		Game.Instance.characterUI.bag.deleteButton.onClick.AddListener(OnDropButton);
		Game.Instance.characterUI.bag.eatingButton.onClick.AddListener(OnEatingButton);
		Game.Instance.characterUI.bag.equipButton.onClick.AddListener(OnEquipButton);
		Game.Instance.characterUI.bag.buildButton.onClick.AddListener(OnBuildingButton);
		Game.Instance.characterUI.character.rightHand.selectButton.onClick.AddListener(delegate
		{
			OnSelectEquipedItemButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand);
		});
		Game.Instance.characterUI.character.leftHand.selectButton.onClick.AddListener(delegate
		{
			OnSelectEquipedItemButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.LeftHand);
		});
		Game.Instance.characterUI.character.ammo.selectButton.onClick.AddListener(delegate
		{
			OnSelectEquipedItemButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Ammo);
		});
		Game.Instance.characterUI.character.feet.selectButton.onClick.AddListener(delegate
		{
			OnSelectEquipedItemButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Feet);
		});
		Game.Instance.characterUI.character.legs.selectButton.onClick.AddListener(delegate
		{
			OnSelectEquipedItemButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Legs);
		});
		Game.Instance.characterUI.character.body.selectButton.onClick.AddListener(delegate
		{
			OnSelectEquipedItemButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Body);
		});
		Game.Instance.characterUI.character.head.selectButton.onClick.AddListener(delegate
		{
			OnSelectEquipedItemButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Head);
		});
		Game.Instance.characterUI.character.rightHand.unequipButton.onClick.AddListener(delegate
		{
			OnUnequipButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand);
		});
		Game.Instance.characterUI.character.leftHand.unequipButton.onClick.AddListener(delegate
		{
			OnUnequipButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.LeftHand);
		});
		Game.Instance.characterUI.character.ammo.unequipButton.onClick.AddListener(delegate
		{
			OnUnequipButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Ammo);
		});
		Game.Instance.characterUI.character.feet.unequipButton.onClick.AddListener(delegate
		{
			OnUnequipButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Feet);
		});
		Game.Instance.characterUI.character.legs.unequipButton.onClick.AddListener(delegate
		{
			OnUnequipButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Legs);
		});
		Game.Instance.characterUI.character.body.unequipButton.onClick.AddListener(delegate
		{
			OnUnequipButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Body);
		});
		Game.Instance.characterUI.character.head.unequipButton.onClick.AddListener(delegate
		{
			OnUnequipButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Head);
		});
		foreach (CHARACTER_UI_CommonCraft.CHARACTER_UI_CommonCraft_Type thisType in Game.Instance.characterUI.commonCraft.lists)
		{
			thisType.typeButton.onClick.AddListener(delegate
			{
				OnSwitchCommonCraftButton(thisType.type);
			});
		}
		// Crafting cells must exist before any crafting tab is shown, because selection and layout
		// read each list's itemList.
		CreateCraftItems();
		// The count and craft buttons of both panels act on whichever recipe is selected in that
		// panel.
		Game.Instance.characterUI.commonCraft.countIncButton.onClick.AddListener(OnIncrementCommonCraftButtom);
		Game.Instance.characterUI.commonCraft.countDecButton.onClick.AddListener(OnDecrementCommonCraftButtom);
		Game.Instance.characterUI.commonCraft.craftButton.onClick.AddListener(OnCommonCraftButton);
		Game.Instance.characterUI.exCraft.countIncButton.onClick.AddListener(OnIncrementExCraftButtom);
		Game.Instance.characterUI.exCraft.countDecButton.onClick.AddListener(OnDecrementExCraftButtom);
		Game.Instance.characterUI.exCraft.craftButton.onClick.AddListener(OnExCraftButton);
		// The character invokes these actions to open a container or the bonfire panel, so
		// inventory.character must already be set here.
		inventory.character.openContaierAction = OnOpenContainer;
		Game.Instance.characterUI.container.takeAllButton.onClick.AddListener(TakeAllContainerItems);
		inventory.character.useBonfireAction = OnUseBonfire;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Merges into the first bag entry with the same ID by adding counts, and the passed object is
	/// then not stored. Example: a bag entry holding 10 plus an incoming 5 becomes one entry of 15.
	/// With no match the object itself is appended. Nothing is redrawn here.
	/// </summary>
	public void AddPluralItem(ITEM _item)
	{
		bool found = false;
		foreach (ITEM item in inventory.items)
		{
			if (item.ID == _item.ID)
			{
				item.count += _item.count;
				found = true;
				break;
			}
		}
		if (!found)
		{
			inventory.items.Add(_item);
		}
	}

	/// <summary>
	/// Mode first opens Common with the last sub-tab, then CommonMode forces the Character tab, so
	/// the bag always opens on equipment and bag.
	/// </summary>
	public void OnOpenBagButton()
	{
		Mode = InventoryMode.Common;
		Game.Instance.state = Game.GameState.Character;
		CommonMode = InventoryCommonMode.Character;
		UISounds.PlaySound("inventory");
	}

	public void OnSwitchCommonButton(InventoryCommonMode _mode)
	{
		CommonMode = _mode;
	}

	/// <summary>
	/// Clears the selection because the selected recipe belongs to the previous list.
	/// </summary>
	public void OnSwitchCommonCraftButton(CRAFT.CRAFT_TYPE _type)
	{
		CommonCraftType = _type;
		UnselectCommonCraftingItem();
	}

	/// <summary>
	/// Rebuilds the grid after any change to inventory.items. It clears the selection, sorts the
	/// items, trims or adds cells until the counts match, refreshes each cell, and then sizes the
	/// scroll field.
	/// </summary>
	private void ResetBag()
	{
		UnselectBagItem();
		// Sorting uses ITEM's default comparison, so cell order follows that rather than insertion
		// order.
		inventory.items.Sort();
		if (bagCells.Count > inventory.items.Count)
		{
			// Cells past the item count are destroyed. For example, 9 cells for 6 items destroys
			// cells 6, 7 and 8, and then the same range is removed from the list.
			for (int i = 0; i < bagCells.Count - inventory.items.Count; i++)
			{
				Object.Destroy(bagCells[i + inventory.items.Count].gameObject);
			}
			bagCells.RemoveRange(inventory.items.Count, bagCells.Count - inventory.items.Count);
		}
		else if (bagCells.Count < inventory.items.Count)
		{
			// New cells come from the prefab and are parented without keeping world position;
			// UpdateBagCell fills them in below.
			for (int j = bagCells.Count; j < inventory.items.Count; j++)
			{
				GameObject cellObject = Object.Instantiate(Game.Instance.characterUI.bag.bagItemCellPrefab);
				CHARACTER_UI_Bag_ItemCell cell = cellObject.GetComponent<CHARACTER_UI_Bag_ItemCell>();
				bagCells.Add(cell);
				cell.rtform.SetParent(Game.Instance.characterUI.bag.field, false);
			}
		}
		for (int k = 0; k < inventory.items.Count; k++)
		{
			UpdateBagCell(k);
		}
		// Height is 80 per row of five, with a partial row rounded up, plus 40. For 12 items: 2*80
		// + 80 + 40 = 280. For 10 items: 160 + 0 + 40 = 200. An empty bag gives 40.
		int y = inventory.items.Count / 5 * 80 + ((inventory.items.Count % 5 > 0) ? 1 : 0) * 80 + 40;
		Game.Instance.characterUI.bag.field.sizeDelta = new Vector2(0f, y);
	}

	/// <summary>
	/// Does the full refresh only when the cell holds a different item object. Otherwise it updates
	/// the count and rebinds only if the cell's index moved. A count of 1 shows no number.
	/// </summary>
	private void UpdateBagCell(int index)
	{
		if (bagCells[index].item != inventory.items[index])
		{
			bagCells[index].item = inventory.items[index];
			bagCells[index].image.sprite = ITEMS_DB.Instance.items[bagCells[index].item.num].sprite;
			bagCells[index].countText.text = ((inventory.items[index].count == 1) ? string.Empty : inventory.items[index].count.ToString());
			bagCells[index].index = index;
			// Grid of five columns, 70 apart horizontally and 80 down per row, with the first row
			// 10 down. Index 7 lands at (140, -90).
			bagCells[index].rtform.anchoredPosition = new Vector2(70 * (index % 5), -10 - 80 * (index / 5));
			// Old listeners are removed so a click selects only the current index. The lambda
			// captures this call's index parameter.
			bagCells[index].button.onClick.RemoveAllListeners();
			bagCells[index].button.onClick.AddListener(delegate
			{
				SelectBagItem(index);
			});
		}
		else
		{
			bagCells[index].countText.text = ((inventory.items[index].count == 1) ? string.Empty : inventory.items[index].count.ToString());
			// An item that shifted position after a removal or a sort is repositioned and rebound
			// here.
			if (bagCells[index].index != index)
			{
				bagCells[index].index = index;
				bagCells[index].rtform.anchoredPosition = new Vector2(70 * (index % 5), -10 - 80 * (index / 5));
				bagCells[index].button.onClick.RemoveAllListeners();
				bagCells[index].button.onClick.AddListener(delegate
				{
					SelectBagItem(index);
				});
			}
		}
	}

	/// <summary>
	/// Clears both selections first, so every detail field and action button starts hidden. It then
	/// shows only those matching the item's type. The delete button always shows.
	/// </summary>
	public void SelectBagItem(int _index)
	{
		UnselectEquippedItems();
		UnselectBagItem();
		selectedBagCell = bagCells[_index];
		selectedBagCell.background.color = new Color(0f, 0.5f, 0f, 0.78f);
		Game.Instance.characterUI.bag.itemImage.sprite = selectedBagCell.image.sprite;
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Weapon)
		{
			ITEM_WEAPON weapon = (ITEM_WEAPON)selectedBagCell.item;
			Game.Instance.characterUI.bag.itemDurability.go.SetActive(true);
			// Durability is rounded up: 12.2 of 50 shows as 13 / 50.
			Game.Instance.characterUI.bag.itemDurability.text.text = Mathf.CeilToInt(weapon.durability) + " / " + weapon.maxDurability;
		}
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Armour)
		{
			ITEM_ARMOUR armour = (ITEM_ARMOUR)selectedBagCell.item;
			Game.Instance.characterUI.bag.itemDurability.go.SetActive(true);
			Game.Instance.characterUI.bag.itemDurability.text.text = Mathf.CeilToInt(armour.durability) + " / " + armour.maxDurability;
		}
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Weapon)
		{
			Game.Instance.characterUI.bag.itemDamage.go.SetActive(true);
			Game.Instance.characterUI.bag.itemDamage.text.text = ((ITEM_WEAPON)selectedBagCell.item).damage.ToString();
		}
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Ammo)
		{
			Game.Instance.characterUI.bag.itemDamage.go.SetActive(true);
			Game.Instance.characterUI.bag.itemDamage.text.text = ((ITEM_AMMO)selectedBagCell.item).damage.ToString();
		}
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Armour)
		{
			Game.Instance.characterUI.bag.itemArmour.go.SetActive(true);
			Game.Instance.characterUI.bag.itemArmour.text.text = ((ITEM_ARMOUR)selectedBagCell.item).armour.ToString();
		}
		// The item with ID 100001 is cast to ITEM_TORCH. Its remaining time shows as a rounded-up
		// percentage; for example, time 30 of maxTime 120 gives 25%.
		if (selectedBagCell.item.ID == 100001)
		{
			ITEM_TORCH torch = (ITEM_TORCH)selectedBagCell.item;
			Game.Instance.characterUI.bag.itemTime.go.SetActive(true);
			Game.Instance.characterUI.bag.itemTime.text.text = Mathf.CeilToInt(100f * torch.time / torch.maxTime) + "%";
		}
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Food)
		{
			Game.Instance.characterUI.bag.itemHP.go.SetActive(true);
			Game.Instance.characterUI.bag.itemHP.text.text = ((ITEM_FOOD)selectedBagCell.item).HP.ToString();
		}
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Food)
		{
			Game.Instance.characterUI.bag.itemSP.go.SetActive(true);
			Game.Instance.characterUI.bag.itemSP.text.text = ((ITEM_FOOD)selectedBagCell.item).SP.ToString();
		}
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Food)
		{
			Game.Instance.characterUI.bag.eatingButton.gameObject.SetActive(true);
		}
		// Weapons, ammo, armour and the ID 100001 item get the equip button; OnEquipButton decides
		// which slot is used.
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Weapon || selectedBagCell.item.type == ITEM.ITEM_TYPE.Ammo)
		{
			Game.Instance.characterUI.bag.equipButton.gameObject.SetActive(true);
		}
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Armour)
		{
			Game.Instance.characterUI.bag.equipButton.gameObject.SetActive(true);
		}
		if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Building)
		{
			Game.Instance.characterUI.bag.buildButton.gameObject.SetActive(true);
		}
		if (selectedBagCell.item.ID == 100001)
		{
			Game.Instance.characterUI.bag.equipButton.gameObject.SetActive(true);
		}
		Game.Instance.characterUI.bag.deleteButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Restores the cell background and the default image, and hides every detail field and action.
	/// Equipped-slot selection also calls it, because both share these detail fields.
	/// </summary>
	public void UnselectBagItem()
	{
		if (selectedBagCell != null)
		{
			selectedBagCell.background.color = new Color(0f, 0f, 0f, 0.78f);
			selectedBagCell = null;
		}
		Game.Instance.characterUI.bag.itemImage.sprite = Game.Instance.characterUI.bag.itemDefaultImageSprite;
		Game.Instance.characterUI.bag.itemDamage.go.SetActive(false);
		Game.Instance.characterUI.bag.itemArmour.go.SetActive(false);
		Game.Instance.characterUI.bag.itemHP.go.SetActive(false);
		Game.Instance.characterUI.bag.itemSP.go.SetActive(false);
		Game.Instance.characterUI.bag.itemDurability.go.SetActive(false);
		Game.Instance.characterUI.bag.itemTime.go.SetActive(false);
		Game.Instance.characterUI.bag.eatingButton.gameObject.SetActive(false);
		Game.Instance.characterUI.bag.equipButton.gameObject.SetActive(false);
		Game.Instance.characterUI.bag.buildButton.gameObject.SetActive(false);
		Game.Instance.characterUI.bag.deleteButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Removal happens only through the dialog. Its OK callback reads selectedBagCell again at the
	/// moment it is pressed.
	/// </summary>
	public void OnDropButton()
	{
		if (selectedBagCell != null)
		{
			Game.Instance.characterUI.dialogBox.message.text = "Do you want to remove it?";
			Game.Instance.characterUI.dialogBox.onOkButton = DropSelectedItem;
			Game.Instance.characterUI.dialogBox.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Covers the selection having been cleared while the dialog was open.
	/// </summary>
	public void DropSelectedItem()
	{
		if (!(selectedBagCell == null))
		{
			DropBagItem(selectedBagCell);
		}
	}

	/// <summary>
	/// Removes the whole entry regardless of its count. The cell is removed from bagCells and
	/// destroyed before ResetBag, so ResetBag finds matching lengths and only rebinds the shifted
	/// cells.
	/// </summary>
	private void DropBagItem(CHARACTER_UI_Bag_ItemCell removingItem)
	{
		UnselectBagItem();
		inventory.items.Remove(removingItem.item);
		bagCells.Remove(removingItem);
		Object.Destroy(removingItem.gameObject);
		ResetBag();
	}

	/// <summary>
	/// Applies one unit's SP to Satiety and HP to Health, then decrements the count. At 0 the entry
	/// is dropped. ResetCharacter then refreshes the health and satiety text.
	/// </summary>
	public void OnEatingButton()
	{
		if (selectedBagCell != null)
		{
			inventory.character.Satiety += ((ITEM_FOOD)selectedBagCell.item).SP;
			inventory.character.Health += ((ITEM_FOOD)selectedBagCell.item).HP;
			selectedBagCell.item.count--;
			// Hides the number for counts of 1 or less, matching UpdateBagCell's display rule.
			selectedBagCell.countText.text = ((selectedBagCell.item.count > 1) ? selectedBagCell.item.count.ToString() : string.Empty);
			if (selectedBagCell.item.count < 1)
			{
				DropBagItem(selectedBagCell);
			}
			ResetCharacter();
		}
	}

	/// <summary>
	/// Calls TakeInWeapon before StartBuilding with the selected building item, then closes the
	/// screen. The item is not removed from the bag here.
	/// </summary>
	public void OnBuildingButton()
	{
		if (selectedBagCell != null)
		{
			ITEM_BUILDING building = (ITEM_BUILDING)selectedBagCell.item;
			inventory.character.TakeInWeapon();
			inventory.character.StartBuilding(building);
			Game.Instance.OnCloseBagButton();
		}
	}

	/// <summary>
	/// Shows the slot's unequip button only when the slot is occupied. The equipped item's details
	/// go into the bag's detail fields, which both selections share. An empty slot returns after
	/// clearing.
	/// </summary>
	public void OnSelectEquipedItemButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType _type)
	{
		UnselectBagItem();
		UnselectEquippedItems();
		ITEM item = null;
		switch (_type)
		{
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand:
			item = inventory.character.weapons.RightHand;
			if (inventory.character.weapons.RightHand != null)
			{
				Game.Instance.characterUI.character.rightHand.unequipButton.gameObject.SetActive(true);
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.LeftHand:
			item = inventory.character.weapons.LeftHand;
			if (inventory.character.weapons.LeftHand != null)
			{
				Game.Instance.characterUI.character.leftHand.unequipButton.gameObject.SetActive(true);
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Ammo:
			item = inventory.character.weapons.Ammo;
			if (inventory.character.weapons.Ammo != null)
			{
				Game.Instance.characterUI.character.ammo.unequipButton.gameObject.SetActive(true);
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Feet:
			item = inventory.character.weapons.Feet;
			if (inventory.character.weapons.Feet != null)
			{
				Game.Instance.characterUI.character.feet.unequipButton.gameObject.SetActive(true);
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Legs:
			item = inventory.character.weapons.Legs;
			if (inventory.character.weapons.Legs != null)
			{
				Game.Instance.characterUI.character.legs.unequipButton.gameObject.SetActive(true);
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Body:
			item = inventory.character.weapons.Body;
			if (inventory.character.weapons.Body != null)
			{
				Game.Instance.characterUI.character.body.unequipButton.gameObject.SetActive(true);
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Head:
			item = inventory.character.weapons.Head;
			if (inventory.character.weapons.Head != null)
			{
				Game.Instance.characterUI.character.head.unequipButton.gameObject.SetActive(true);
			}
			break;
		}
		if (item == null)
		{
			return;
		}
		if (item.type == ITEM.ITEM_TYPE.Weapon)
		{
			ITEM_WEAPON weapon = (ITEM_WEAPON)item;
			Game.Instance.characterUI.bag.itemDamage.go.SetActive(true);
			Game.Instance.characterUI.bag.itemDamage.text.text = weapon.damage.ToString();
			Game.Instance.characterUI.bag.itemDurability.go.SetActive(true);
			Game.Instance.characterUI.bag.itemDurability.text.text = Mathf.CeilToInt(weapon.durability) + " / " + weapon.maxDurability;
		}
		if (item.type == ITEM.ITEM_TYPE.Armour)
		{
			ITEM_ARMOUR armour = (ITEM_ARMOUR)item;
			Game.Instance.characterUI.bag.itemArmour.go.SetActive(true);
			Game.Instance.characterUI.bag.itemArmour.text.text = armour.armour.ToString();
			Game.Instance.characterUI.bag.itemDurability.go.SetActive(true);
			Game.Instance.characterUI.bag.itemDurability.text.text = Mathf.CeilToInt(armour.durability) + " / " + armour.maxDurability;
		}
		if (item.type == ITEM.ITEM_TYPE.Ammo)
		{
			ITEM_AMMO ammo = (ITEM_AMMO)item;
			Game.Instance.characterUI.bag.itemDamage.go.SetActive(true);
			Game.Instance.characterUI.bag.itemDamage.text.text = ammo.damage.ToString();
		}
		if (item.ID == 100001)
		{
			ITEM_TORCH torch = (ITEM_TORCH)item;
			Game.Instance.characterUI.bag.itemTime.go.SetActive(true);
			Game.Instance.characterUI.bag.itemTime.text.text = Mathf.CeilToInt(100f * torch.time / torch.maxTime) + "%";
		}
	}

	/// <summary>
	/// Hides all seven unequip buttons.
	/// </summary>
	private void UnselectEquippedItems()
	{
		Game.Instance.characterUI.character.rightHand.unequipButton.gameObject.SetActive(false);
		Game.Instance.characterUI.character.leftHand.unequipButton.gameObject.SetActive(false);
		Game.Instance.characterUI.character.ammo.unequipButton.gameObject.SetActive(false);
		Game.Instance.characterUI.character.feet.unequipButton.gameObject.SetActive(false);
		Game.Instance.characterUI.character.legs.unequipButton.gameObject.SetActive(false);
		Game.Instance.characterUI.character.body.unequipButton.gameObject.SetActive(false);
		Game.Instance.characterUI.character.head.unequipButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Redraws every slot from inventory.character.weapons, using the default sprite when a slot is
	/// empty, then refreshes the stat line. Sprites are looked up in ITEMS_DB by the item's num.
	/// </summary>
	private void ResetCharacter()
	{
		UnselectEquippedItems();
		if (inventory.character.weapons.RightHand != null)
		{
			Game.Instance.characterUI.character.rightHand.image.sprite = ITEMS_DB.Instance.items[inventory.character.weapons.RightHand.num].sprite;
		}
		else
		{
			Game.Instance.characterUI.character.rightHand.image.sprite = Game.Instance.characterUI.character.itemDefaultImageSprite;
		}
		if (inventory.character.weapons.LeftHand != null)
		{
			Game.Instance.characterUI.character.leftHand.image.sprite = ITEMS_DB.Instance.items[inventory.character.weapons.LeftHand.num].sprite;
			// When both hands hold the same object, as two-handed weapons and bows do, the left
			// image is drawn at half alpha.
			Game.Instance.characterUI.character.leftHand.image.color = ((inventory.character.weapons.LeftHand == inventory.character.weapons.RightHand) ? new Color(1f, 1f, 1f, 0.5f) : new Color(1f, 1f, 1f, 1f));
		}
		else
		{
			Game.Instance.characterUI.character.leftHand.image.sprite = Game.Instance.characterUI.character.itemDefaultImageSprite;
			Game.Instance.characterUI.character.leftHand.image.color = new Color(1f, 1f, 1f, 1f);
		}
		if (inventory.character.weapons.Ammo != null)
		{
			Game.Instance.characterUI.character.ammo.image.sprite = ITEMS_DB.Instance.items[inventory.character.weapons.Ammo.num].sprite;
			// The ammo count is shown as text, and the text is hidden while the slot is empty.
			Game.Instance.characterUI.character.ammo.text.text = inventory.character.weapons.Ammo.count.ToString();
			Game.Instance.characterUI.character.ammo.text.gameObject.SetActive(true);
		}
		else
		{
			Game.Instance.characterUI.character.ammo.image.sprite = Game.Instance.characterUI.character.itemDefaultImageSprite;
			Game.Instance.characterUI.character.ammo.text.gameObject.SetActive(false);
		}
		if (inventory.character.weapons.Feet != null)
		{
			Game.Instance.characterUI.character.feet.image.sprite = ITEMS_DB.Instance.items[inventory.character.weapons.Feet.num].sprite;
		}
		else
		{
			Game.Instance.characterUI.character.feet.image.sprite = Game.Instance.characterUI.character.itemDefaultImageSprite;
		}
		if (inventory.character.weapons.Legs != null)
		{
			Game.Instance.characterUI.character.legs.image.sprite = ITEMS_DB.Instance.items[inventory.character.weapons.Legs.num].sprite;
		}
		else
		{
			Game.Instance.characterUI.character.legs.image.sprite = Game.Instance.characterUI.character.itemDefaultImageSprite;
		}
		if (inventory.character.weapons.Body != null)
		{
			Game.Instance.characterUI.character.body.image.sprite = ITEMS_DB.Instance.items[inventory.character.weapons.Body.num].sprite;
		}
		else
		{
			Game.Instance.characterUI.character.body.image.sprite = Game.Instance.characterUI.character.itemDefaultImageSprite;
		}
		if (inventory.character.weapons.Head != null)
		{
			Game.Instance.characterUI.character.head.image.sprite = ITEMS_DB.Instance.items[inventory.character.weapons.Head.num].sprite;
		}
		else
		{
			Game.Instance.characterUI.character.head.image.sprite = Game.Instance.characterUI.character.itemDefaultImageSprite;
		}
		Game.Instance.characterUI.character.hpCount.text = Mathf.RoundToInt(inventory.character.Health) + " / " + Mathf.RoundToInt(inventory.character.maxHealth);
		// Satiety is shown against a fixed 100.
		Game.Instance.characterUI.character.stCount.text = Mathf.RoundToInt(inventory.character.Satiety) + " / 100";
		Game.Instance.characterUI.character.damageCount.text = inventory.character.weapons.damage.ToString();
		Game.Instance.characterUI.character.armourCount.text = inventory.character.weapons.armour.ToString();
	}

	/// <summary>
	/// Dispatches on the selected item's type, moves the object from inventory.items into a slot,
	/// and returns anything displaced to the bag. Both views are redrawn at the end. A broken
	/// weapon returns early, without the redraw.
	/// </summary>
	public void OnEquipButton()
	{
		if (selectedBagCell != null)
		{
			if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Weapon)
			{
				ITEM_WEAPON weapon = (ITEM_WEAPON)selectedBagCell.item;
				if (weapon.broken)
				{
					return;
				}
				// One-handed weapons replace only the right hand. The left hand keeps its item
				// unless it shared the right-hand object.
				if (weapon.wType == ITEM.WeaponTYPE.Dagger || weapon.wType == ITEM.WeaponTYPE.OneHandAxe || weapon.wType == ITEM.WeaponTYPE.OneHandHammer)
				{
					UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand);
					inventory.character.weapons.RightHand = weapon;
					UnselectBagItem();
					inventory.items.Remove(weapon);
					// Used is written back with its own value after the hands change; the write
					// matters here, not the value.
					inventory.character.weapons.Used = inventory.character.weapons.Used;
				}
				else if (weapon.wType == ITEM.WeaponTYPE.TwoHandAxe || weapon.wType == ITEM.WeaponTYPE.TwoHandHammer || weapon.wType == ITEM.WeaponTYPE.Spear)
				{
					// Two-handed weapons free both hands and then put the same object in both.
					// ResetCharacter and UnequipItem detect this by reference equality.
					UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand);
					UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.LeftHand);
					ITEM rightHand = (inventory.character.weapons.LeftHand = weapon);
					inventory.character.weapons.RightHand = rightHand;
					UnselectBagItem();
					inventory.items.Remove(weapon);
					inventory.character.weapons.Used = inventory.character.weapons.Used;
				}
				else if (weapon.wType == ITEM.WeaponTYPE.Bow || weapon.wType == ITEM.WeaponTYPE.Crossbow)
				{
					// Besides freeing both hands, the equipped ammo is kept only if it matches:
					// Bow needs Arrow and Crossbow needs Bolt. Ammo of another type, or a non-Ammo
					// item in the slot, goes back to the bag.
					UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand);
					UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.LeftHand);
					if (inventory.character.weapons.Ammo != null)
					{
						if (inventory.character.weapons.Ammo.type == ITEM.ITEM_TYPE.Ammo)
						{
							ITEM.AmmoTYPE aType = ((ITEM_AMMO)inventory.character.weapons.Ammo).aType;
							bool mismatched = (weapon.wType == ITEM.WeaponTYPE.Bow && aType != ITEM.AmmoTYPE.Arrow) || (weapon.wType == ITEM.WeaponTYPE.Crossbow && aType != ITEM.AmmoTYPE.Bolt);
							if (mismatched)
							{
								UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Ammo);
							}
						}
						else
						{
							UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Ammo);
						}
					}
					ITEM rightHand = (inventory.character.weapons.LeftHand = weapon);
					inventory.character.weapons.RightHand = rightHand;
					UnselectBagItem();
					inventory.items.Remove(weapon);
					inventory.character.weapons.Used = inventory.character.weapons.Used;
				}
			}
			else if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Ammo)
			{
				ITEM_AMMO ammo = (ITEM_AMMO)selectedBagCell.item;
				// Only Arrow and Bolt ammo can be equipped. Other ammo types fall through to the
				// redraw.
				if (ammo.aType == ITEM.AmmoTYPE.Arrow || ammo.aType == ITEM.AmmoTYPE.Bolt)
				{
					if (inventory.character.weapons.Ammo != null)
					{
						// With the same ID, counts merge into the equipped stack and the bag entry
						// is dropped. For example, 20 equipped plus 15 selected leaves 35
						// equipped.
						if (inventory.character.weapons.Ammo.ID == ammo.ID)
						{
							inventory.character.weapons.Ammo.count += ammo.count;
							DropBagItem(selectedBagCell);
						}
						else
						{
							UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Ammo);
							inventory.character.weapons.Ammo = ammo;
							UnselectBagItem();
							inventory.items.Remove(ammo);
						}
					}
					else
					{
						inventory.character.weapons.Ammo = ammo;
						UnselectBagItem();
						inventory.items.Remove(ammo);
					}
					// If a bow or crossbow is held and the new ammo does not fit it, the weapon
					// goes back to the bag instead of the ammo.
					if (inventory.character.weapons.RightHand != null && inventory.character.weapons.RightHand.type == ITEM.ITEM_TYPE.Weapon)
					{
						ITEM.WeaponTYPE wType = ((ITEM_WEAPON)inventory.character.weapons.RightHand).wType;
						if (wType == ITEM.WeaponTYPE.Bow)
						{
							if (ammo.aType != ITEM.AmmoTYPE.Arrow)
							{
								UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand);
							}
							inventory.character.weapons.Used = inventory.character.weapons.Used;
						}
						else if (wType == ITEM.WeaponTYPE.Crossbow)
						{
							if (ammo.aType != ITEM.AmmoTYPE.Bolt)
							{
								UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand);
							}
							inventory.character.weapons.Used = inventory.character.weapons.Used;
						}
					}
				}
			}
			else if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Armour)
			{
				ITEM_ARMOUR armour = (ITEM_ARMOUR)selectedBagCell.item;
				ITEM previousArmour = null;
				// Armour replaces the slot for its armType, and the previous piece is added
				// straight back to the bag.
				switch (armour.armType)
				{
				case ITEM.ArmourTYPE.Feet:
					previousArmour = inventory.character.weapons.Feet;
					inventory.character.weapons.Feet = armour;
					break;
				case ITEM.ArmourTYPE.Legs:
					previousArmour = inventory.character.weapons.Legs;
					inventory.character.weapons.Legs = armour;
					break;
				case ITEM.ArmourTYPE.Body:
					previousArmour = inventory.character.weapons.Body;
					inventory.character.weapons.Body = armour;
					break;
				case ITEM.ArmourTYPE.Head:
					previousArmour = inventory.character.weapons.Head;
					inventory.character.weapons.Head = armour;
					break;
				}
				UnselectBagItem();
				inventory.items.Remove(armour);
				if (previousArmour != null)
				{
					inventory.items.Add(previousArmour);
				}
			}
			else if (selectedBagCell.item.type == ITEM.ITEM_TYPE.Other && selectedBagCell.item.ID == 100001)
			{
				ITEM item = selectedBagCell.item;
				// The right hand is noted before unequipping, because freeing a left hand that
				// shares its object with the right hand empties both. Used is refreshed only in
				// that case.
				ITEM previousRightHand = inventory.character.weapons.RightHand;
				UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.LeftHand);
				UnselectBagItem();
				// From a stack, one cloned unit of count 1 is equipped and the bag entry keeps the
				// rest. For example, 3 in the bag leaves 2 there.
				if (item.count > 1)
				{
					item.count--;
					inventory.character.weapons.LeftHand = item.Clone();
					inventory.character.weapons.LeftHand.count = 1;
				}
				else
				{
					inventory.items.Remove(item);
					inventory.character.weapons.LeftHand = item;
				}
				if (inventory.character.weapons.RightHand != previousRightHand)
				{
					inventory.character.weapons.Used = inventory.character.weapons.Used;
				}
			}
		}
		// The redraw runs on every path except the broken-weapon return, including when nothing is
		// selected.
		ResetCharacter();
		ResetBag();
	}

	public void OnUnequipButton(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType _type)
	{
		// Moves the item to the bag, hides the unequip buttons, then redraws both views.
		UnequipItem(_type);
		UnselectEquippedItems();
		ResetBag();
		ResetCharacter();
	}

	/// <summary>
	/// Moves a slot's item back to inventory.items and clears the slot without redrawing; callers
	/// redraw afterwards. Empty slots are left alone.
	/// </summary>
	private void UnequipItem(CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType _type)
	{
		switch (_type)
		{
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.RightHand:
			// The right hand returns only Weapon items. A shared two-handed object is added once,
			// and both hands are cleared.
			if (inventory.character.weapons.RightHand != null && inventory.character.weapons.RightHand.type == ITEM.ITEM_TYPE.Weapon)
			{
				inventory.items.Add(inventory.character.weapons.RightHand);
				if (inventory.character.weapons.LeftHand == inventory.character.weapons.RightHand)
				{
					inventory.character.weapons.RightHand = (inventory.character.weapons.LeftHand = null);
				}
				else
				{
					inventory.character.weapons.RightHand = null;
				}
				inventory.character.weapons.Used = inventory.character.weapons.Used;
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.LeftHand:
			if (inventory.character.weapons.LeftHand != null)
			{
				if (inventory.character.weapons.LeftHand.type == ITEM.ITEM_TYPE.Weapon)
				{
					inventory.items.Add(inventory.character.weapons.LeftHand);
					if (inventory.character.weapons.LeftHand == inventory.character.weapons.RightHand)
					{
						inventory.character.weapons.RightHand = (inventory.character.weapons.LeftHand = null);
						inventory.character.weapons.Used = inventory.character.weapons.Used;
					}
					else
					{
						inventory.character.weapons.LeftHand = null;
					}
				}
				else if (inventory.character.weapons.LeftHand.type == ITEM.ITEM_TYPE.Other && inventory.character.weapons.LeftHand.ID == 100001)
				{
					ITEM_TORCH torch = (ITEM_TORCH)inventory.character.weapons.LeftHand;
					// The torch counts as unused when its time is at least 0.99999 of maxTime, so
					// values just below maxTime still qualify. An unused torch joins the first
					// unused bag entry with the same ID by incrementing its count, and its own
					// object is dropped. A partly burned one always becomes a separate entry.
					if (torch.time >= 0.99999f * torch.maxTime)
					{
						bool merged = false;
						foreach (ITEM item in inventory.items)
						{
							if (item.ID != torch.ID)
							{
								continue;
							}
							ITEM_TORCH stackTorch = (ITEM_TORCH)item;
							if (stackTorch.time >= 0.99999f * stackTorch.maxTime)
							{
								stackTorch.count++;
								merged = true;
								break;
							}
						}
						if (!merged)
						{
							inventory.items.Add(torch);
						}
					}
					else
					{
						inventory.items.Add(torch);
					}
					inventory.character.weapons.LeftHand = null;
				}
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Ammo:
			if (inventory.character.weapons.Ammo != null && inventory.character.weapons.Ammo.type == ITEM.ITEM_TYPE.Ammo)
			{
				// Ammo returns through AddPluralItem so that it merges with a bag entry of the
				// same ID. A held bow or crossbow then has Used refreshed.
				AddPluralItem(inventory.character.weapons.Ammo);
				inventory.character.weapons.Ammo = null;
				if (inventory.character.weapons.RightHand != null && inventory.character.weapons.RightHand.type == ITEM.ITEM_TYPE.Weapon)
				{
					ITEM.WeaponTYPE wType = ((ITEM_WEAPON)inventory.character.weapons.RightHand).wType;
					if (wType == ITEM.WeaponTYPE.Bow || wType == ITEM.WeaponTYPE.Crossbow)
					{
						inventory.character.weapons.Used = inventory.character.weapons.Used;
					}
				}
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Feet:
			// Armour slots go back to the bag as separate entries with no merging.
			if (inventory.character.weapons.Feet != null)
			{
				inventory.items.Add(inventory.character.weapons.Feet);
				inventory.character.weapons.Feet = null;
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Legs:
			if (inventory.character.weapons.Legs != null)
			{
				inventory.items.Add(inventory.character.weapons.Legs);
				inventory.character.weapons.Legs = null;
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Body:
			if (inventory.character.weapons.Body != null)
			{
				inventory.items.Add(inventory.character.weapons.Body);
				inventory.character.weapons.Body = null;
			}
			break;
		case CHARACTER_UI_Character.CHARACTER_UI_Character_Cell.CellType.Head:
			if (inventory.character.weapons.Head != null)
			{
				inventory.items.Add(inventory.character.weapons.Head);
				inventory.character.weapons.Head = null;
			}
			break;
		}
	}

	/// <summary>
	/// Assigned to openContaierAction in Start. The container must be stored before Mode is set,
	/// because the Mode setter calls ResetContainer, which does nothing while container is null.
	/// </summary>
	public void OnOpenContainer(Container _container, bool _destroyAfter)
	{
		container = _container;
		destroyContainerAfter = _destroyAfter;
		Game.Instance.characterUI.container.name.text = container.name;
		Mode = InventoryMode.Container;
		Game.Instance.state = Game.GameState.Character;
		UISounds.PlaySound("inventory");
	}

	/// <summary>
	/// Uses the same resize-and-rebind scheme as ResetBag, but without sorting, selection or field
	/// sizing, and its cells come from the container prefab.
	/// </summary>
	private void ResetContainer()
	{
		if (container == null)
		{
			return;
		}
		if (containerCells.Count > container.items.Count)
		{
			for (int i = 0; i < containerCells.Count - container.items.Count; i++)
			{
				Object.Destroy(containerCells[i + container.items.Count].gameObject);
			}
			containerCells.RemoveRange(container.items.Count, containerCells.Count - container.items.Count);
		}
		else if (containerCells.Count < container.items.Count)
		{
			for (int j = containerCells.Count; j < container.items.Count; j++)
			{
				GameObject cellObject = Object.Instantiate(Game.Instance.characterUI.container.containerItemCellPrefab);
				CHARACTER_UI_Bag_ItemCell cell = cellObject.GetComponent<CHARACTER_UI_Bag_ItemCell>();
				containerCells.Add(cell);
				cell.rtform.SetParent(Game.Instance.characterUI.container.field, false);
			}
		}
		for (int k = 0; k < container.items.Count; k++)
		{
			UpdateContainerCell(k);
		}
	}

	private void UpdateContainerCell(int index)
	{
		if (containerCells[index].item != container.items[index])
		{
			containerCells[index].item = container.items[index];
			containerCells[index].image.sprite = ITEMS_DB.Instance.items[containerCells[index].item.num].sprite;
			containerCells[index].countText.text = ((container.items[index].count == 1) ? string.Empty : container.items[index].count.ToString());
			containerCells[index].index = index;
			// Container grid spacing is 75 by 85, so index 6 sits at (75, -95).
			containerCells[index].rtform.anchoredPosition = new Vector2(75 * (index % 5), -10 - 85 * (index / 5));
			containerCells[index].button.onClick.RemoveAllListeners();
			containerCells[index].button.onClick.AddListener(delegate
			{
				OnSelectContainerItem(index);
			});
		}
		else
		{
			containerCells[index].countText.text = ((container.items[index].count == 1) ? string.Empty : container.items[index].count.ToString());
			if (containerCells[index].index != index)
			{
				containerCells[index].index = index;
				containerCells[index].rtform.anchoredPosition = new Vector2(75 * (index % 5), -10 - 85 * (index / 5));
				containerCells[index].button.onClick.RemoveAllListeners();
				containerCells[index].button.onClick.AddListener(delegate
				{
					OnSelectContainerItem(index);
				});
			}
		}
	}

	/// <summary>
	/// A click moves the whole entry: AddItemFromDB receives the item and its count, then the entry
	/// is removed, shifting later items down one index. If destroyContainerAfter is set and nothing
	/// remains, the Container component is destroyed and the screen closed. Otherwise the grid is
	/// rebuilt so that cell indices match again.
	/// </summary>
	public void OnSelectContainerItem(int _index)
	{
		if (container != null)
		{
			inventory.AddItemFromDB(container.items[_index], container.items[_index].count);
			container.items[_index] = null;
			container.items.RemoveAt(_index);
			if (destroyContainerAfter && container.items.Count < 1)
			{
				Object.Destroy(container);
				Game.Instance.OnCloseBagButton();
				return;
			}
			ResetContainer();
		}
	}

	public void TakeAllContainerItems()
	{
		if (container != null)
		{
			// The count is read once because the list shrinks on each pass. Items are taken from
			// the end, so each RemoveAt removes the last element.
			int count = container.items.Count;
			for (int i = 0; i < count; i++)
			{
				inventory.AddItemFromDB(container.items[container.items.Count - 1], container.items[container.items.Count - 1].count);
				container.items[container.items.Count - 1] = null;
				container.items.RemoveAt(container.items.Count - 1);
			}
			// After the loop the list is empty, so this branch is taken whenever
			// destroyContainerAfter is set.
			if (destroyContainerAfter && container.items.Count < 1)
			{
				Object.Destroy(container);
				Game.Instance.OnCloseBagButton();
				return;
			}
			ResetContainer();
		}
	}

	/// <summary>
	/// Assigned to useBonfireAction in Start. Setting Mode first reapplies the previous
	/// ExCraftType, then Bonfire is selected, which also clears any extra crafting selection.
	/// </summary>
	public void OnUseBonfire()
	{
		Mode = InventoryMode.ExCraft;
		ExCraftType = CRAFT.CRAFT_TYPE.Bonfire;
		Game.Instance.state = Game.GameState.Character;
		UISounds.PlaySound("inventory");
	}

	/// <summary>
	/// Runs once from Start. Each recipe in CRAFT.Instance.items gets a cell in every common list
	/// and every extra list of the same type, so one recipe can appear in both panels. Extra-panel
	/// cells also use the common prefab. Each list is then laid out in rows of five.
	/// </summary>
	private void CreateCraftItems()
	{
		foreach (CraftingItem item in CRAFT.Instance.items)
		{
			foreach (CHARACTER_UI_CommonCraft.CHARACTER_UI_CommonCraft_Type list in Game.Instance.characterUI.commonCraft.lists)
			{
				if (list.type == item.type)
				{
					GameObject cellObject = Object.Instantiate(Game.Instance.characterUI.commonCraft.craftingItemCellPref);
					CHARACTER_UI_CraftingItem _craftingItem = cellObject.GetComponent<CHARACTER_UI_CraftingItem>();
					_craftingItem.rtform.SetParent(list.field, false);
					_craftingItem.craftingItem = item;
					_craftingItem.itemImage.sprite = item.itemInBD.sprite;
					// _craftingItem is declared inside the loop, so each listener selects its own
					// cell.
					_craftingItem.button.onClick.AddListener(delegate
					{
						OnSelectCommonCraftingItem(_craftingItem);
					});
					list.itemList.Add(_craftingItem);
				}
			}
			foreach (CHARACTER_UI_ExCraft.CHARACTER_UI_ExCraft_Type exList in Game.Instance.characterUI.exCraft.lists)
			{
				if (exList.type == item.type)
				{
					GameObject cellObject = Object.Instantiate(Game.Instance.characterUI.commonCraft.craftingItemCellPref);
					CHARACTER_UI_CraftingItem _craftingItem = cellObject.GetComponent<CHARACTER_UI_CraftingItem>();
					_craftingItem.rtform.SetParent(exList.field, false);
					_craftingItem.craftingItem = item;
					_craftingItem.itemImage.sprite = item.itemInBD.sprite;
					_craftingItem.button.onClick.AddListener(delegate
					{
						OnSelectExCraftingItem(_craftingItem);
					});
					exList.itemList.Add(_craftingItem);
				}
			}
		}
		foreach (CHARACTER_UI_CommonCraft.CHARACTER_UI_CommonCraft_Type list in Game.Instance.characterUI.commonCraft.lists)
		{
			for (int j = 0; j < list.itemList.Count; j++)
			{
				// Row and column come from the list index: j = 7 gives row 1, column 2, placed at
				// (160, -85).
				int row = j / 5;
				int column = j - row * 5;
				list.itemList[j].rtform.anchoredPosition = new Vector2(80 * column, -85 * row);
			}
		}
		foreach (CHARACTER_UI_ExCraft.CHARACTER_UI_ExCraft_Type exList in Game.Instance.characterUI.exCraft.lists)
		{
			for (int k = 0; k < exList.itemList.Count; k++)
			{
				int row = k / 5;
				int column = k - row * 5;
				exList.itemList[k].rtform.anchoredPosition = new Vector2(80 * column, -85 * row);
			}
		}
	}

	/// <summary>
	/// Unselecting first destroys the previous ingredient cells and nulls the list, so a fresh list
	/// is created here. One cell is made per ingredient, 60 apart from left to right. The count
	/// starts at 1, and CheckCommonCraftingItem then colours the cells.
	/// </summary>
	public void OnSelectCommonCraftingItem(CHARACTER_UI_CraftingItem _item)
	{
		UnselectCommonCraftingItem();
		selectedCommonCraftingItem = _item;
		selectedCommonCraftingItem.itemBackground.color = new Color(0f, 0.5f, 0f, 0.78f);
		Game.Instance.characterUI.commonCraft.craftImage.sprite = selectedCommonCraftingItem.itemImage.sprite;
		selectedCommonCraftingItemCount = 1;
		// Shows the recipe's output for a single craft; the check below replaces it with output
		// times count.
		Game.Instance.characterUI.commonCraft.countText.text = selectedCommonCraftingItem.craftingItem.count.ToString();
		if (Game.Instance.characterUI.commonCraft.ingredientsList == null)
		{
			Game.Instance.characterUI.commonCraft.ingredientsList = new List<CHARACTER_UI_CraftingIngredient>();
		}
		foreach (CraftingIngredient ingredient in selectedCommonCraftingItem.craftingItem.ingredients)
		{
			GameObject cellObject = Object.Instantiate(Game.Instance.characterUI.commonCraft.craftingIngredientCellPref);
			CHARACTER_UI_CraftingIngredient ingredientCell = cellObject.GetComponent<CHARACTER_UI_CraftingIngredient>();
			ingredientCell.ingredient = ingredient;
			ingredientCell.ingredientCount.text = ingredientCell.ingredient.count.ToString();
			ingredientCell.ingredientImage.sprite = ingredientCell.ingredient.itemInBD.sprite;
			ingredientCell.rtform.SetParent(Game.Instance.characterUI.commonCraft.ingredientsField, false);
			ingredientCell.rtform.anchoredPosition = new Vector2(Game.Instance.characterUI.commonCraft.ingredientsList.Count * 60, 0f);
			Game.Instance.characterUI.commonCraft.ingredientsList.Add(ingredientCell);
		}
		CheckCommonCraftingItem();
	}

	/// <summary>
	/// Also ends by running the check. With nothing selected, that sets commonCraftIsAvailable back
	/// to true, so OnCommonCraftButton depends on its own selection null check.
	/// </summary>
	private void UnselectCommonCraftingItem()
	{
		commonCraftIsAvailable = false;
		if (selectedCommonCraftingItem != null)
		{
			selectedCommonCraftingItem.itemBackground.color = new Color(0f, 0f, 0f, 0.78f);
			selectedCommonCraftingItem = null;
		}
		Game.Instance.characterUI.commonCraft.craftImage.sprite = Game.Instance.characterUI.commonCraft.itemDefaultImageSprite;
		selectedCommonCraftingItemCount = 0;
		Game.Instance.characterUI.commonCraft.countText.text = "0";
		if (Game.Instance.characterUI.commonCraft.ingredientsList != null)
		{
			foreach (CHARACTER_UI_CraftingIngredient ingredientCell in Game.Instance.characterUI.commonCraft.ingredientsList)
			{
				Object.Destroy(ingredientCell.rtform.gameObject);
			}
			Game.Instance.characterUI.commonCraft.ingredientsList = null;
		}
		CheckCommonCraftingItem();
	}

	/// <summary>
	/// For each ingredient, the need is ingredient count times selected count, compared with the
	/// first bag entry of the same ID; only that first entry counts. Example: 3 per craft with
	/// count 4 needs 12, so a bag entry of 10 shows 12/10 in red and marks the recipe unavailable.
	/// With no matching entry the cell shows 12/0.
	/// </summary>
	private void CheckCommonCraftingItem()
	{
		bool available = true;
		if (selectedCommonCraftingItem != null)
		{
			foreach (CHARACTER_UI_CraftingIngredient ingredientCell in Game.Instance.characterUI.commonCraft.ingredientsList)
			{
				bool found = false;
				foreach (ITEM item in inventory.items)
				{
					if (item.ID == ingredientCell.ingredient.itemInBD.item.ID)
					{
						ingredientCell.ingredientCount.text = ingredientCell.ingredient.count * selectedCommonCraftingItemCount + "/" + item.count;
						if (item.count >= ingredientCell.ingredient.count * selectedCommonCraftingItemCount)
						{
							ingredientCell.ingredientCount.color = new Color(0f, 1f, 0f);
							ingredientCell.ingredientBackground.color = new Color(0f, 0.5f, 0f, 0.5f);
						}
						else
						{
							ingredientCell.ingredientCount.color = new Color(1f, 0f, 0f);
							ingredientCell.ingredientBackground.color = new Color(0.5f, 0f, 0f, 0.5f);
							available = false;
						}
						found = true;
						break;
					}
				}
				if (!found)
				{
					ingredientCell.ingredientCount.text = ingredientCell.ingredient.count * selectedCommonCraftingItemCount + "/0";
					ingredientCell.ingredientCount.color = new Color(1f, 0f, 0f);
					ingredientCell.ingredientBackground.color = new Color(0.5f, 0f, 0f, 0.5f);
					available = false;
				}
			}
			// Output text is the recipe count times the selected count, shown green only when
			// every ingredient suffices.
			Game.Instance.characterUI.commonCraft.countText.text = (selectedCommonCraftingItem.craftingItem.count * selectedCommonCraftingItemCount).ToString();
			Game.Instance.characterUI.commonCraft.countText.color = ((!available) ? new Color(1f, 0f, 0f) : new Color(0f, 1f, 0f));
		}
		else
		{
			// With nothing selected, the count text is reset to white.
			Game.Instance.characterUI.commonCraft.countText.color = new Color(1f, 1f, 1f);
		}
		commonCraftIsAvailable = available;
	}

	/// <summary>
	/// There is no upper limit; each step checks the ingredients again.
	/// </summary>
	public void OnIncrementCommonCraftButtom()
	{
		if (selectedCommonCraftingItem != null)
		{
			selectedCommonCraftingItemCount++;
			CheckCommonCraftingItem();
		}
	}

	/// <summary>
	/// The count never goes below 1.
	/// </summary>
	public void OnDecrementCommonCraftButtom()
	{
		if (selectedCommonCraftingItem != null && selectedCommonCraftingItemCount > 1)
		{
			selectedCommonCraftingItemCount--;
			CheckCommonCraftingItem();
		}
	}

	/// <summary>
	/// Passes the recipe and multiplier to the character's CraftItem and closes the screen. This
	/// class does not remove ingredients itself.
	/// </summary>
	public void OnCommonCraftButton()
	{
		if (selectedCommonCraftingItem != null && commonCraftIsAvailable)
		{
			inventory.character.skipCraft = false;
			inventory.character.CraftItem(selectedCommonCraftingItem.craftingItem, selectedCommonCraftingItemCount);
			Game.Instance.OnCloseBagButton();
		}
	}

	/// <summary>
	/// Follows the same flow as common crafting, but on the exCraft panel with its own ingredient
	/// prefab and field.
	/// </summary>
	public void OnSelectExCraftingItem(CHARACTER_UI_CraftingItem _item)
	{
		UnselectExCraftingItem();
		selectedExCraftingItem = _item;
		selectedExCraftingItem.itemBackground.color = new Color(0f, 0.5f, 0f, 0.78f);
		Game.Instance.characterUI.exCraft.craftImage.sprite = selectedExCraftingItem.itemImage.sprite;
		selectedExCraftingItemCount = 1;
		Game.Instance.characterUI.exCraft.countText.text = selectedExCraftingItem.craftingItem.count.ToString();
		if (Game.Instance.characterUI.exCraft.ingredientsList == null)
		{
			Game.Instance.characterUI.exCraft.ingredientsList = new List<CHARACTER_UI_CraftingIngredient>();
		}
		foreach (CraftingIngredient ingredient in selectedExCraftingItem.craftingItem.ingredients)
		{
			GameObject cellObject = Object.Instantiate(Game.Instance.characterUI.exCraft.craftingIngredientCellPref);
			CHARACTER_UI_CraftingIngredient ingredientCell = cellObject.GetComponent<CHARACTER_UI_CraftingIngredient>();
			ingredientCell.ingredient = ingredient;
			ingredientCell.ingredientCount.text = ingredientCell.ingredient.count.ToString();
			ingredientCell.ingredientImage.sprite = ingredientCell.ingredient.itemInBD.sprite;
			ingredientCell.rtform.SetParent(Game.Instance.characterUI.exCraft.ingredientsField, false);
			ingredientCell.rtform.anchoredPosition = new Vector2(Game.Instance.characterUI.exCraft.ingredientsList.Count * 60, 0f);
			Game.Instance.characterUI.exCraft.ingredientsList.Add(ingredientCell);
		}
		CheckExCraftingItem();
	}

	/// <summary>
	/// Mirrors UnselectCommonCraftingItem, including leaving exCraftIsAvailable true when nothing
	/// is selected.
	/// </summary>
	private void UnselectExCraftingItem()
	{
		exCraftIsAvailable = false;
		if (selectedExCraftingItem != null)
		{
			selectedExCraftingItem.itemBackground.color = new Color(0f, 0f, 0f, 0.78f);
			selectedExCraftingItem = null;
		}
		Game.Instance.characterUI.exCraft.craftImage.sprite = Game.Instance.characterUI.exCraft.itemDefaultImageSprite;
		selectedExCraftingItemCount = 0;
		Game.Instance.characterUI.exCraft.countText.text = "0";
		if (Game.Instance.characterUI.exCraft.ingredientsList != null)
		{
			foreach (CHARACTER_UI_CraftingIngredient ingredientCell in Game.Instance.characterUI.exCraft.ingredientsList)
			{
				Object.Destroy(ingredientCell.rtform.gameObject);
			}
			Game.Instance.characterUI.exCraft.ingredientsList = null;
		}
		CheckExCraftingItem();
	}

	/// <summary>
	/// Applies the same rule as CheckCommonCraftingItem: the need is ingredient count times
	/// selectedExCraftingItemCount, compared with the first bag entry of the same ID.
	/// </summary>
	private void CheckExCraftingItem()
	{
		bool available = true;
		if (selectedExCraftingItem != null)
		{
			foreach (CHARACTER_UI_CraftingIngredient ingredientCell in Game.Instance.characterUI.exCraft.ingredientsList)
			{
				bool found = false;
				foreach (ITEM item in inventory.items)
				{
					if (item.ID == ingredientCell.ingredient.itemInBD.item.ID)
					{
						ingredientCell.ingredientCount.text = ingredientCell.ingredient.count * selectedExCraftingItemCount + "/" + item.count;
						if (item.count >= ingredientCell.ingredient.count * selectedExCraftingItemCount)
						{
							ingredientCell.ingredientCount.color = new Color(0f, 1f, 0f);
							ingredientCell.ingredientBackground.color = new Color(0f, 0.5f, 0f, 0.5f);
						}
						else
						{
							ingredientCell.ingredientCount.color = new Color(1f, 0f, 0f);
							ingredientCell.ingredientBackground.color = new Color(0.5f, 0f, 0f, 0.5f);
							available = false;
						}
						found = true;
						break;
					}
				}
				if (!found)
				{
					ingredientCell.ingredientCount.text = ingredientCell.ingredient.count * selectedExCraftingItemCount + "/0";
					ingredientCell.ingredientCount.color = new Color(1f, 0f, 0f);
					ingredientCell.ingredientBackground.color = new Color(0.5f, 0f, 0f, 0.5f);
					available = false;
				}
			}
			Game.Instance.characterUI.exCraft.countText.text = (selectedExCraftingItem.craftingItem.count * selectedExCraftingItemCount).ToString();
			Game.Instance.characterUI.exCraft.countText.color = ((!available) ? new Color(1f, 0f, 0f) : new Color(0f, 1f, 0f));
		}
		else
		{
			Game.Instance.characterUI.exCraft.countText.color = new Color(1f, 1f, 1f);
		}
		exCraftIsAvailable = available;
	}

	/// <summary>
	/// There is no upper limit; each step checks the ingredients again.
	/// </summary>
	public void OnIncrementExCraftButtom()
	{
		if (selectedExCraftingItem != null)
		{
			selectedExCraftingItemCount++;
			CheckExCraftingItem();
		}
	}

	/// <summary>
	/// The count never goes below 1.
	/// </summary>
	public void OnDecrementExCraftButtom()
	{
		if (selectedExCraftingItem != null && selectedExCraftingItemCount > 1)
		{
			selectedExCraftingItemCount--;
			CheckExCraftingItem();
		}
	}

	/// <summary>
	/// Requires a selection and a passing check, then hands the recipe and multiplier to CraftItem
	/// and closes the screen.
	/// </summary>
	public void OnExCraftButton()
	{
		if (selectedExCraftingItem != null && exCraftIsAvailable)
		{
			inventory.character.skipCraft = false;
			inventory.character.CraftItem(selectedExCraftingItem.craftingItem, selectedExCraftingItemCount);
			Game.Instance.OnCloseBagButton();
		}
	}
}
