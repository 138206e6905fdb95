/*
 * Runs the in-game state machine and owns the main game screen. Start restores the save slot in
 * the static saveNum and fills the slot date labels. Each Update advances the ad cooldown, sets
 * Time.timeScale for the current state, maps Escape to that state's way back, and then activates
 * only the panel that belongs to the state. The button handlers only assign state, so a change
 * takes effect on the next Update, where timeScale and panels follow it.
 */
using UnityEngine;
using UnityEngine.UI;

using Survival;

public class Game : MonoBehaviour {

	/// <summary>
	/// Set in Awake; the scene is expected to hold one Game, and a later Awake would overwrite this
	/// reference.
	/// </summary>
	public static Game Instance;

	public enum GameState
	{
		None,
		Action,
		Game,
		Pause,
		Lose,
		Map,
		Character,
		Saves
	}

	/// <summary>
	/// Seconds since the last pause ad; while _adShown is set, further ads are held back until
	/// this passes 40.
	/// </summary>
	private float _adTime;
	/// <summary>
	/// Set by ShowAd and cleared by Update once _adTime has run out, so no more than one ad is
	/// shown per cooldown.
	/// </summary>
	private bool _adShown;

	public GameState state;

	public GameObject gameGUI;
	public GameObject pauseGUI;
	public GameObject loseGUI;
	public GameObject actionGUI;
	public GameObject mapGUI;
	public GameObject characterGUI;
	public GameObject savesGUI;

	public GameUI gameUI;
	public CHARACTER_UI characterUI;

	/// <summary>
	/// Applied every frame while the state is Lose, so changing it there takes effect at once.
	/// </summary>
	public float winAndLoseTimeScale = 1f;

	/// <summary>
	/// Static so it survives scene loads: MainMenu sets it (-1 for a new game, otherwise a slot
	/// index) before the Loading scene leads here, and Restart keeps it, so the same slot is loaded
	/// again.
	/// </summary>
	public static int saveNum;
	/// <summary>
	/// Label i shows the time of save slot i; OnSaveButton indexes this array by slot.
	/// </summary>
	public Text[] saveDates;

	void Awake()
	{
		if (ITEMS_DB.Instance == null)
		{}
		Instance = this;

		// None freezes time in Update until something moves the game into another state.
		state = GameState.None;
	}

	void Start () {
		// Music starts fading down for play; Lose raises it again.
		MusicPlayer.Instance.MinVolume();
		Screen.sleepTimeout = -1;
		SavedData.Load(saveNum, LocationController.Instance, PlayerController.Instance, Level.Instance, Building.Instance);
		gameUI.mapButton.gameObject.SetActive(SavedData.mapUsed);

		for (int i = 0; i < saveDates.Length; i++)
		{
			// The prefs key pairs with the slot index, and slots never saved show the dashed
			// placeholder.
			saveDates[i].text = PlayerPrefs.GetString("SavingTime" + i, "--------------");
		}
	}

	void Update()
	{
		// Time.deltaTime is scaled, and Pause, Map, Character, Saves and None set timeScale to 0,
		// so the 40-second cooldown only counts running play time.
		if (_adShown)
		{
			if (_adTime < 40)
			{
				_adTime += Time.deltaTime;
			}
			else
			{
				_adTime = 0;
				_adShown = false;
			}
		}
		switch (state)
		{
		case GameState.None:
			// The tolerance checks avoid rewriting timeScale every frame once it already holds 0
			// or 1.
			if (Time.timeScale > 0.00001f)
			{
				Time.timeScale = 0f;
			}
			break;
		case GameState.Action:
			if (Time.timeScale < 0.99999f)
			{
				Time.timeScale = 1f;
			}
			break;
		case GameState.Game:
			if (Time.timeScale < 0.99999f)
			{
				Time.timeScale = 1f;
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Pause();
			}
			break;
		case GameState.Pause:
			if (Time.timeScale > 0.00001f)
			{
				Time.timeScale = 0f;
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Play();
			}
			break;
		case GameState.Lose:
			Time.timeScale = winAndLoseTimeScale;
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				LoadMenu();
			}
			break;
		case GameState.Map:
			if (Time.timeScale > 0.00001f)
			{
				Time.timeScale = 0f;
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnCloseMapButton();
			}
			break;
		case GameState.Character:
			if (Time.timeScale > 0.00001f)
			{
				Time.timeScale = 0f;
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnCloseBagButton();
			}
			break;
		case GameState.Saves:
			if (Time.timeScale > 0.00001f)
			{
				Time.timeScale = 0f;
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnCloseSavesButton();
			}
			break;
		}
		// Runs after the switch, so a state set by an Escape handler above already shows its panel
		// this frame.
		ShowGUI();
	}

	void FixedUpdate () {
		switch (state)
		{
		case GameState.Game:
			break;
		}
	}

	private void ShowGUI()
	{
		ShowSomeGUI(GameState.Game, gameGUI);
		ShowSomeGUI(GameState.Pause, pauseGUI);
		ShowSomeGUI(GameState.Lose, loseGUI);
		ShowSomeGUI(GameState.Action, actionGUI);
		ShowSomeGUI(GameState.Map, mapGUI);
		ShowSomeGUI(GameState.Character, characterGUI);
		ShowSomeGUI(GameState.Saves, savesGUI);
	}

	/// <summary>
	/// SetActive is called only when the panel's active flag differs from what the state needs, so
	/// steady frames make no calls. For example, in Pause only pauseGUI is active and each of the
	/// other six panels is off.
	/// </summary>
	private void ShowSomeGUI(GameState _state, GameObject _gui)
	{
		if (state == _state && !_gui.activeSelf)
		{
			_gui.SetActive(true);
		}
		else if (state != _state && _gui.activeSelf)
		{
			_gui.SetActive(false);
		}
	}

	public void Lose()
	{
		// The guard keeps MaxVolume from being called again on repeated Lose calls.
		if (state != GameState.Lose)
		{
			state = GameState.Lose;
			MusicPlayer.Instance.MaxVolume();
		}
	}

	public void Play()
	{
		UISounds.PlayClick();
		state = GameState.Game;
	}

	public void Pause()
	{
		UISounds.PlayClick();
		state = GameState.Pause;
		// A pause shows an ad about half the time, and then only if ShowAd's cooldown and
		// readiness checks pass.
		if (Random.Range(0f, 1f) > 0.5f)
		{
			ShowAd();
		}
	}

	public void Restart()
	{
		UISounds.PlayClick();
		Application.LoadLevel("Loading");
	}

	public void LoadMenu()
	{
		UISounds.PlayClick();
		Application.LoadLevel("MainMenu");
	}

	public void OnCancelBuildingButton()
	{
		if (Building.Instance != null)
		{
			Building.Instance.Cancel();
		}
	}

	public void OnOpenSavesButton()
	{
		state = GameState.Saves;
	}

	public void OnCloseSavesButton()
	{
		state = GameState.Pause;
	}

	public void OnSaveButton(int slot)
	{
		// Date and time are joined with " - "; the same string is saved with the slot and shown on
		// its label.
		string time = System.DateTime.Now.ToShortDateString() + " - " + System.DateTime.Now.ToShortTimeString();
		SavedData.Save(slot,
		               time,
		               LocationController.Instance, PlayerController.Instance, Level.Instance, Building.Instance);
		// slot must be a valid index into saveDates.
		saveDates[slot].text = time;
		OnCloseSavesButton();
	}

	public void OnCloseBagButton()
	{
		state = GameState.Game;
		UISounds.PlaySound("inventory");
	}

	public void OnShowMapButton()
	{
		// The map opens only from normal play; in any other state the call does nothing.
		if (state == GameState.Game)
		{
			state = GameState.Map;
			UISounds.PlaySound("paper");
		}
	}

	public void OnCloseMapButton()
	{
		state = GameState.Game;
		// Stops the tween on the map button when the map closes.
		gameUI.mapButton.gameObject.GetComponent<UITween>().Enabled = false;
		UISounds.PlaySound("paper");
	}

	public void OnStopBuildingButton()
	{
		state = Game.GameState.Game;
		UISounds.PlayClick();
	}

	public void ShowAd()
	{
		// Needs both a finished cooldown and a ready video placement; if either is missing,
		// nothing happens and no cooldown starts.
		if (!_adShown && UnityEngine.Advertisements.Advertisement.IsReady("video"))
		{
			UnityEngine.Advertisements.Advertisement.Show("video");
			_adShown = true;
		}
	}

}
