/*
 * Checks the item catalogue: each entry's num equals its index, the sampled ids all exist with
 * 100001 a torch, and every recipe and each of its ingredients resolves to a catalogue item.
 */
using System.Globalization;
using Survival;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CatalogueTests
{
	[Fact]
	public void CatalogueLoadsWithNumsAsIndexesAndEveryRecipeResolves()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		ITEMS_DB db = ITEMS_DB.Instance;
		Assert.NotEmpty(db.items);
		for (int i = 0; i < db.items.Length; i++) Assert.Equal(i, db.items[i].item.num);
		foreach (int id in new[] { 10001, 10002, 10003, 20004, 30201, 100001 })
			Assert.Contains(db.items, it => it.item.ID == id);
		Assert.IsType<ITEM_TORCH>(System.Array.Find(db.items, it => it.item.ID == 100001).item);

		Assert.NotEmpty(CRAFT.Instance.items);
		foreach (CraftingItem recipe in CRAFT.Instance.items)
		{
			Assert.NotNull(recipe.itemInBD);
			foreach (CraftingIngredient ing in recipe.ingredients) Assert.NotNull(ing.itemInBD);
		}
	}
}
