/*
 * Holds Inspector-assigned references to the game HUD, and drives the label shown for the object
 * under focus. GameUI is a plain serializable bag of controls, bars and texts that Game reaches
 * through its gameUI field. ObjectsLabel shows one label whose sprites depend on the kind of
 * object and whose fill and text are updated on each call. Sprites change only when the kind
 * changes, so the same setter can be called every frame with new progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GameUI {

	public EasyJoystick joystick;
	public EventTrigger attackButton;
	public Button actionButton;
	public Button buildButton;
	public Button сancelButton;
	public Button destroingButton;
	public Button jumpButton;
	public Button healthButton;
	public Button satietyButton;
	public Button mapButton;
	public Button bagButton;
	public Button weaponButton;

	public Image attackButtonSprite;
	public Image actionButtonSprite;
	public Image buildButtonSprite;
	public Image weaponButtonSprite;

	public Text attackButtonCountText;
	public Text buildButtonCountText;
	
	public Image torchButtonFilling;

	public Image redRect;

	public Image healthBar;
	public Image satietyBar;
	public UITween healthBarTweener;
	public GameObject healthBarHighlight;
	public UITween satietyBarTweener;
	public GameObject satietyBarHighlight;

	public Image oxygenBar;
	public GameObject oxygenBarGO;

	public GameObject aim;

	public GameObject processUI;
	public Image processProgressBar;
	public Image processImage;
	public Text processText;
	public Button skipCraftButton;
	
	public ObjectsLabel objectLabel;
}

[System.Serializable]
public class ObjectsLabel {

	/// <summary>
	/// Starts at None, the enum's default, so the first SetNone call does not hide parentGO.
	/// </summary>
	private LabelState state;
	public GameObject parentGO;

	public Image backGround;
	public Image foreGround;
	public Text text;

	public Sprite enemyBGSprite;
	public Sprite enemyFGSprite;
	public Sprite treeBGSprite;
	public Sprite treeFGSprite;
	public Sprite stoneBGSprite;
	public Sprite stoneFGSprite;
	public Sprite containerBGSprite;
	public Sprite containerFGSprite;
	public Sprite buildingBGSprite;
	public Sprite buildingFGSprite;

	public void SetNone()
	{
		// Hides the label once; repeated calls do nothing until another setter shows it again.
		if (state != LabelState.None)
		{
			state = LabelState.None;
			parentGO.SetActive(false);
		}
	}
	
	public void SetEnemy(float health, string name)
	{
		Reset(LabelState.Enemy, enemyBGSprite, enemyFGSprite);
		// fillAmount takes a 0–1 fraction, so health is expected as a ratio; Unity clamps values
		// outside that range.
		foreGround.fillAmount = health;
		text.text = name;
	}

	public void SetTree(float progress, string name)
	{
		Reset(LabelState.Tree, treeBGSprite, treeFGSprite);
		foreGround.fillAmount = progress;
		text.text = name;
	}
	
	public void SetStone(float progress, string name)
	{
		Reset(LabelState.Stone, stoneBGSprite, stoneFGSprite);
		foreGround.fillAmount = progress;
		text.text = name;
	}
	
	public void SetContainer(string name)
	{
		Reset(LabelState.Container, containerBGSprite, treeBGSprite);
		// Containers have no progress, so the bar is always shown empty.
		foreGround.fillAmount = 0;
		text.text = name;
	}

	public void SetBuilding(float progress, string name)
	{
		Reset(LabelState.Building, buildingBGSprite, buildingFGSprite);
		foreGround.fillAmount = progress;
		text.text = name;
	}

	private void Reset(LabelState newState, Sprite bg, Sprite fg)
	{
		// Sprites and visibility are set only when the kind changes; consecutive calls of one kind
		// just update fill and text in the caller.
		if (state != newState)
		{
			state = newState;
			parentGO.SetActive(true);
			backGround.sprite = bg;
			foreGround.sprite = fg;
		}
	}

	public enum LabelState
	{
		None,
		Enemy,
		Tree,
		Stone,
		Container,
		Building
	}
}
