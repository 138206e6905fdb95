/*
 * Holds the sound and music flags and persists them in PlayerPrefs. A single private instance is
 * created on first access and reads both flags in its constructor; setters write prefs and the
 * cached field together.
 */
using UnityEngine;

public class Sounds {

	private static Sounds Instance;

	public static bool SoundEnabled
	{
		get
		{
			if (Instance == null)
			{
				Instance = new Sounds();
			}
			return Instance.soundEnabled;
		}
		set
		{
			if (Instance == null)
			{
				Instance = new Sounds();
			}

			if (value)
			{
				// Stored as 1 or -1; the constructor treats anything above 0 as on.
				PlayerPrefs.SetInt("SoundEnabled", 1);
			}
			else
			{
				PlayerPrefs.SetInt("SoundEnabled", -1);
			}

			Instance.soundEnabled = value;
		}
	}

	public static bool MusicEnabled
	{
		get
		{
			if (Instance == null)
			{
				Instance = new Sounds();
			}
			return Instance.musicEnabled;
		}
		set
		{
			if (Instance == null)
			{
				Instance = new Sounds();
			}
			
			if (value)
			{
				PlayerPrefs.SetInt("MusicEnabled", 1);
			}
			else
			{
				PlayerPrefs.SetInt("MusicEnabled", -1);
			}

			Instance.musicEnabled = value;
		}
	}

	private bool soundEnabled;
	private bool musicEnabled;

	public Sounds () {
		// A missing key reads as 1, so both flags start enabled.
		soundEnabled = PlayerPrefs.GetInt("SoundEnabled", 1) > 0;
		musicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1) > 0;
	}
}
