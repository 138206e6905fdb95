/*
 * Pairs a database item with the amount a recipe needs.
 */
namespace Survival
{
	public class CraftingIngredient
	{
		public ITEMS_DB.ItemWithSprite itemInBD;
		public int count;
	}
}
