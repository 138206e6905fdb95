/*
 * Drives the main menu: three mutually exclusive layers (main, saves, settings), settings toggles
 * and save-slot selection. Start clears old prefs when a marker key is missing, syncs the toggle
 * buttons to the stored sound and music flags, and checks which save slots exist to fill their
 * labels and show Continue. Starting a game sets Game.saveNum and loads the Loading scene, which
 * in turn loads the game.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class MainMenu : MonoBehaviour {
	
	private bool _adShown;
	
	public GameObject newGameButton;
	public GameObject continueButton;
	public GameObject soundButtonOn;
	public GameObject soundButtonOff;
	public GameObject musicButtonOn;
	public GameObject musicButtonOff;
	public GameObject shadowsButtonOn;
	public GameObject shadowsButtonOff;
	public GameObject mainLayer;
	public GameObject savesLayer;
	public GameObject settingsLayer;

	public Text[] saveDates;
	/// <summary>
	/// Slot i exists when the prefs key "Save" plus i is present; OnLoadGame checks this before
	/// loading.
	/// </summary>
	bool[] saveExist;

	void Awake()
	{
	}

	void Start () {
		
		// When the marker key is missing, every stored pref is deleted, saves included, and the
		// marker is written so this happens only once.
		if (!PlayerPrefs.HasKey("ISLAND_2.1.2"))
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt("ISLAND_2.1.2", 0);
		}

		ShowMain();

		soundButtonOn.SetActive(Sounds.SoundEnabled);
		soundButtonOff.SetActive(!Sounds.SoundEnabled);
		musicButtonOn.SetActive(Sounds.MusicEnabled);
		musicButtonOff.SetActive(!Sounds.MusicEnabled);

		Time.timeScale = 1;
		
		MusicPlayer.Instance.Enabled(Sounds.MusicEnabled);
		MusicPlayer.Instance.MaxVolume();
		Screen.sleepTimeout = -1;

		saveExist = new bool[saveDates.Length];
		bool _continueExist = false;

		for (int i = 0; i < saveDates.Length; i++)
		{
			saveExist[i] = PlayerPrefs.HasKey("Save" + i);
			saveDates[i].text = saveExist[i] ?
				PlayerPrefs.GetString("SavingTime" + i, "--------------") :
					"--------------";
			// Continue is shown when at least one slot holds a save.
			if (saveExist[i])
			{
				_continueExist = true;
			}
		}
		continueButton.SetActive(_continueExist);
	}
	void Update()
	{
		// Shows one video ad per menu load, as soon as the placement is ready.
		if (!_adShown && UnityEngine.Advertisements.Advertisement.IsReady("video"))
		{
			UnityEngine.Advertisements.Advertisement.Show("video");
			_adShown = true;
		}
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnEscapeButton();
		}
	}

	private void ShowMain()
	{
		mainLayer.SetActive(true);
		savesLayer.SetActive(false);
		settingsLayer.SetActive(false);
	}

	private void ShowSaves()
	{
		mainLayer.SetActive(false);
		savesLayer.SetActive(true);
		settingsLayer.SetActive(false);
	}

	private void ShowSettings()
	{
		mainLayer.SetActive(false);
		savesLayer.SetActive(false);
		settingsLayer.SetActive(true);
	}

	public void OnEscapeButton()
	{
		// Escape first returns from the saves or settings layer to the main layer, and only quits
		// from the main layer.
		if (!mainLayer.activeSelf)
		{
			ShowMain();
		}
		else
		{
			Application.Quit();
		}
	}

	public void OnNewGameButton()
	{
		UISounds.PlayClick();
		// -1 tells the game scene to start without a save slot.
		Game.saveNum = -1;
		Application.LoadLevel("Loading");
	}

	public void OnContinueButton()
	{
		UISounds.PlayClick();
		ShowSaves();
	}

	public void OnLoadGame(int saveNum)
	{
		// Clicking an empty slot does nothing; saveNum must index saveExist or the lookup throws.
		if (saveExist[saveNum])
		{
			UISounds.PlayClick();
			Game.saveNum = saveNum;
			Application.LoadLevel("Loading");
		}
	}

	public void OnSoundOnButton()
	{
		// Sound is turned off before PlayClick, which checks the flag, so this click is silent;
		// OnSoundOffButton sets the flag first and so plays its click.
		Sounds.SoundEnabled = false;
		UISounds.PlayClick();
		soundButtonOn.SetActive(false);
		soundButtonOff.SetActive(true);
	}
	
	public void OnSoundOffButton()
	{
		Sounds.SoundEnabled = true;
		UISounds.PlayClick();
		soundButtonOn.SetActive(true);
		soundButtonOff.SetActive(false);
	}

	public void OnMusicOnButton()
	{
		UISounds.PlayClick();
		musicButtonOn.SetActive(false);
		musicButtonOff.SetActive(true);
		Sounds.MusicEnabled = false;
		MusicPlayer.Instance.Enabled(false);
	}
	
	public void OnMusicOffButton()
	{
		UISounds.PlayClick();
		musicButtonOn.SetActive(true);
		musicButtonOff.SetActive(false);
		Sounds.MusicEnabled = true;
		MusicPlayer.Instance.Enabled(true);
	}

	/// <summary>
	/// Each shadow handler swaps the On and Off buttons, as the sound and music pairs do.
	/// </summary>
	public void OnShadowsOnButton()
	{
		UISounds.PlayClick();
		shadowsButtonOn.SetActive(false);
		shadowsButtonOff.SetActive(true);
	}
	
	public void OnShadowsOffButton()
	{
		UISounds.PlayClick();
		shadowsButtonOn.SetActive(true);
		shadowsButtonOff.SetActive(false);
	}

	public void OnMoreAppsButton()
	{
		// Opens the store's publisher search page.
		Application.OpenURL("market://search?q=pub:TORROREN");
	}

	public void OnReviewAppButton()
	{
		// Opens the store's page for this app.
		Application.OpenURL("market://details?id=com.fenvatia.survivalislandfree");
	}

	public void ShowAd()
	{
	}

	/// <summary>
	/// Restarts the music, which Play only does if music is enabled.
	/// </summary>
	void WaitingCallbackhanler ()
	{
		MusicPlayer.Instance.Play();
	}
}
