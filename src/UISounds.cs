using UnityEngine;

public class UISounds : MonoBehaviour {

	private static UISounds Instance;

	public AudioSource audioSource;

	private System.Collections.Generic.Dictionary<string, AudioClip> dictionary;

	/// <summary>
	/// Builds the player from the "UISounds" resource and keeps it across scene loads.
	/// </summary>
	private static void LoadInstance()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>("UISounds"));
		Instance = go.GetComponent<UISounds>();
		Instance.Init();

		DontDestroyOnLoad(go);
	}

	private void Init()
	{
		dictionary = new System.Collections.Generic.Dictionary<string, AudioClip>();
		
		// Only these names are keys; any other name passed to PlaySound throws
		// KeyNotFoundException.
		dictionary.Add("click", 		Resources.Load<AudioClip>("Sounds/click"));
		dictionary.Add("attack", 		Resources.Load<AudioClip>("Sounds/attack"));
		dictionary.Add("food", 			Resources.Load<AudioClip>("Sounds/food"));
		dictionary.Add("death", 		Resources.Load<AudioClip>("Sounds/death"));
		dictionary.Add("bag", 			Resources.Load<AudioClip>("Sounds/bag"));
		dictionary.Add("inventory", 	Resources.Load<AudioClip>("Sounds/inventory"));
		dictionary.Add("paper", 		Resources.Load<AudioClip>("Sounds/paper"));
		dictionary.Add("tree", 			Resources.Load<AudioClip>("Sounds/tree"));
		dictionary.Add("mining", 		Resources.Load<AudioClip>("Sounds/mining"));
	}
	

	/// <summary>
	/// PlayOneShot lets clips overlap.
	/// </summary>
	public void Play(string clipName)
	{
		audioSource.PlayOneShot(dictionary[clipName]);
	}
	
	/// <summary>
	/// Replaces the source clip, so it cuts off whatever was playing through it.
	/// </summary>
	private void PlayWithAudioSource(string clipName)
	{
		Instance.audioSource.clip = dictionary[clipName];
		audioSource.Play();
	}

	public static void PlayClick()
	{
		if (Sounds.SoundEnabled)
		{
			if (Instance == null)
			{ 
				LoadInstance();
			}
			Instance.PlayWithAudioSource("click");
		}
	}

	public static void PlaySound(string clipName)
	{
		if (Sounds.SoundEnabled)
		{
			if (Instance == null)
			{ 
				LoadInstance();
			}
			Instance.Play(clipName);
		}
	}

	public static void PlaySoundWithAudioSource(string clipName)
	{
		if (Sounds.SoundEnabled)
		{
			if (Instance == null)
			{ 
				LoadInstance();
			}
			Instance.PlayWithAudioSource(clipName);
		}
	}

	/// <summary>
	/// An instance placed in a scene registers itself and builds its dictionary.
	/// </summary>
	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			Init();
			DontDestroyOnLoad(gameObject);
		}
	}
}
