/*
 * Holds the UI references that show one crafting ingredient's image, background and count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival
{
	public class CHARACTER_UI_CraftingIngredient : MonoBehaviour {
		
		public RectTransform rtform;
		public CraftingIngredient ingredient;
		public Image ingredientImage;
		public Image ingredientBackground;
		public Text ingredientCount;
	}
}
