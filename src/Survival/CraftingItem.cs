/*
 * Describes a recipe's result, amount, time, ingredients and tool IDs.
 */
namespace Survival
{
	public class CraftingItem
	{
		public CRAFT.CRAFT_TYPE type;
		public ITEMS_DB.ItemWithSprite itemInBD;
		public int count;
		public float time;
		public CraftingIngredient[] ingredients;
		public int[] tools;
	}
}
