using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Widget references for one bag slot; index identifies its slot.
/// </summary>
public class CHARACTER_UI_Bag_ItemCell : MonoBehaviour {

	public RectTransform rtform;
	public ITEM item;
	public Image image;
	public Image background;
	public Text countText;
	public Button button;
	public int index;


	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}
}
