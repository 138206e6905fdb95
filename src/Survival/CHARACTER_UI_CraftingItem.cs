/*
 * Holds the UI references and button that show one craftable item in a list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival
{
	public class CHARACTER_UI_CraftingItem : MonoBehaviour {

		public RectTransform rtform;
		public CraftingItem craftingItem;
	    public Image itemImage;
	    public Image itemBackground;
	    public Button button;
	}
}
