/*
 * Plays background music across scenes and fades its volume between two levels. Instance creates
 * the player from a Resources prefab when none exists, and Start keeps it alive across scene
 * loads. MaxVolume and MinVolume only choose a target; Update moves the volume 0.5 per second
 * toward it, so from 1 to the default 0.2 takes 1.6 seconds.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour {
	
	private static MusicPlayer instance;

	public AudioSource audioSource;

	/// <summary>
	/// True while a fade is in progress; Update clears it when the volume reaches the target.
	/// </summary>
	private bool volumeChanging;
	private bool isOn;

	/// <summary>
	/// Fade starts from full volume.
	/// </summary>
	private float volume = 1f;

	[Range(0, 1)]
	public float maxVolume = 1f;
	[Range(0, 1)]
	public float minVolume = 0.2f;

	public static MusicPlayer Instance
	{
		get {
			if (instance == null)
			{
				// Instantiates the "MusicPlayer" prefab from Resources, which must hold a
				// MusicPlayer component.
				GameObject go = (GameObject)Instantiate(Resources.Load("MusicPlayer"));
				instance = go.GetComponent<MusicPlayer>();
			}
			return instance;
		}
	}

	void Avake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void Start () {
		DontDestroyOnLoad(this);
	}
	void Update()
	{
		if (volumeChanging)
		{
			if (isOn)
			{
				// Time.deltaTime is scaled, so the fade stops while Time.timeScale is 0.
				volume += Time.deltaTime * 0.5f;
				if (volume > maxVolume)
				{
					volume = maxVolume;
					volumeChanging = false;
				}
				audioSource.volume = volume;
			}
			else
			{
				volume -= Time.deltaTime * 0.5f;
				if (volume < minVolume)
				{
					volume = minVolume;
					volumeChanging = false;
				}
				audioSource.volume = volume;
			}
		}
	}

	public void MaxVolume()
	{
		isOn = true;
		volumeChanging = true;
	}

	public void MinVolume()
	{
		isOn = false;
		volumeChanging = true;
	}

	public void Enabled(bool value)
	{
		// Muting and stopping are both applied, so disabled music stays silent even if Play is
		// called later.
		audioSource.mute = !value;
		if (value)
		{
			audioSource.Play();
		}
		else
		{
			audioSource.Stop();
		}
	}
	
	public void Pause()
	{
		audioSource.Pause();
	}

	public void Play()
	{
		if (Sounds.MusicEnabled)
		{
			audioSource.Play();
		}
	}
}
