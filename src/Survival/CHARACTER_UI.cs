/*
 * Holds the inspector-set references for the character screen: three top layers, tab buttons and
 * sub-layers, a dialog box, and one panel object each for the bag, the character slots, a
 * container, common crafting and exCraft. Every class here is a Serializable field holder with no
 * methods, so Unity can show and save its fields when a serialized field of that type sits on a
 * component; behavior lives in whatever code reads these fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Survival;

namespace Survival
{
	/// <summary>
	/// Root object; its fields group by screen layer, with the five panel objects below.
	/// </summary>
	[System.Serializable]
	public class CHARACTER_UI
	{
        public GameObject commonLayer;
        public GameObject exCraftLayer;
        public GameObject containerLayer;

		public GameObject commonButtons;
		public Button characterButton;
		public Button commonCraftButton;
		
		public GameObject commonCharacterSubLayer;
		public GameObject commonCraftSubLayer;

        public DialogBox dialogBox;

        public CHARACTER_UI_Bag bag;
		public CHARACTER_UI_Character character;
        public CHARACTER_UI_Container container;
        public CHARACTER_UI_CommonCraft commonCraft;
        public CHARACTER_UI_ExCraft exCraft;
	}

	/// <summary>
	/// Bag panel: the field that item cells are spawned into, the selected item preview and its
	/// stat rows, and the item action buttons.
	/// </summary>
	[System.Serializable]
	public class CHARACTER_UI_Bag
	{
		// Field
		public RectTransform field;
		public GameObject bagItemCellPrefab;

		// Select Item Desc
		public Image itemImage;
		public Sprite itemDefaultImageSprite;
		
		/// <summary>
		/// Each property row pairs a GameObject with its Text label.
		/// </summary>
		public CHARACTER_UI_Bag_Property itemDamage;
		
		public CHARACTER_UI_Bag_Property itemArmour;
		
		public CHARACTER_UI_Bag_Property itemDurability;
		
		public CHARACTER_UI_Bag_Property itemTime;
		
		public CHARACTER_UI_Bag_Property itemHP;
		
		public CHARACTER_UI_Bag_Property itemSP;

		// Buttons for item
		public Button eatingButton;
		public Button equipButton;
		public Button buildButton;
		public Button deleteButton;
		
		[System.Serializable]
		public class CHARACTER_UI_Bag_Property
		{
			public GameObject go;
			public Text text;
		}
	}

	/// <summary>
	/// Character panel: eight equipment cells plus four stat Text labels.
	/// </summary>
	[System.Serializable]
	public class CHARACTER_UI_Character
	{
		public Sprite itemDefaultImageSprite;

        public CHARACTER_UI_Character_Cell rightHand;
        public CHARACTER_UI_Character_Cell leftHand;
        public CHARACTER_UI_Character_Cell ammo;
        public CHARACTER_UI_Character_Cell feet;
        public CHARACTER_UI_Character_Cell legs;
        public CHARACTER_UI_Character_Cell body;
        public CHARACTER_UI_Character_Cell head;
        public CHARACTER_UI_Character_Cell hands;

        public Text hpCount;
        public Text stCount;
        public Text damageCount;
        public Text armourCount;

        /// <summary>
        /// CellType lists the same eight slots as the cell fields above, in the same order; its
        /// last five match the order of ArmourTYPE.
        /// </summary>
        [System.Serializable]
        public class CHARACTER_UI_Character_Cell
        {
            public enum CellType
            {
                RightHand, LeftHand, Ammo, Feet, Legs, Body, Head, Hands
            }

            public CellType type;
            public Image image;
            public Text text;

            public Button selectButton;
            public Button unequipButton;
        }
	}
	
	/// <summary>
	/// Container panel: item cell prefab and field, a take-all button and the name label.
	/// </summary>
	[System.Serializable]
	public class CHARACTER_UI_Container
	{
		public RectTransform field;
		public GameObject containerItemCellPrefab;
		public Button takeAllButton;
		public Text name;
	}

    /// <summary>
    /// Common crafting panel: one entry per craft type in lists, shared cell prefabs, and the
    /// selected recipe's image, count controls, craft button and ingredient area.
    /// </summary>
    [System.Serializable]
    public class CHARACTER_UI_CommonCraft
    {
        public Sprite itemDefaultImageSprite;

        public CHARACTER_UI_CommonCraft_Type[] lists;

        public GameObject craftingItemCellPref;
        public GameObject craftingIngredientCellPref;

        public Image craftImage;
        public Text countText;
        public Button countIncButton;
        public Button countDecButton;
        public Button craftButton;
        public RectTransform ingredientsField;
        public List<CHARACTER_UI_CraftingIngredient> ingredientsList;

        /// <summary>
        /// Unlike the exCraft type entry, this one also has its own tab button and button image.
        /// </summary>
        [System.Serializable]
        public class CHARACTER_UI_CommonCraft_Type
        {
            public GameObject typeGO;
            public CRAFT.CRAFT_TYPE type;
            public RectTransform field;
            public Button typeButton;
            public Image typeButtonImage;
            public List<CHARACTER_UI_CraftingItem> itemList;
        }
    }

    /// <summary>
    /// Same layout as the common crafting panel, but its type entries carry no tab button.
    /// </summary>
    [System.Serializable]
    public class CHARACTER_UI_ExCraft
    {
        public Sprite itemDefaultImageSprite;

        public CHARACTER_UI_ExCraft_Type[] lists;

        public GameObject craftingItemCellPref;
        public GameObject craftingIngredientCellPref;

        public Image craftImage;
        public Text countText;
        public Button countIncButton;
        public Button countDecButton;
        public Button craftButton;
        public RectTransform ingredientsField;
        public List<CHARACTER_UI_CraftingIngredient> ingredientsList;

        [System.Serializable]
        public class CHARACTER_UI_ExCraft_Type
        {
            public GameObject typeGO;
            public CRAFT.CRAFT_TYPE type;
            public RectTransform field;
            public List<CHARACTER_UI_CraftingItem> itemList;
        }
    }
}
