/*
 * Plays interface sound effects through a shared, scene-surviving instance. The instance comes
 * either from an object placed in a scene (Awake) or, on first use, from the "UISounds" prefab in
 * Resources; either way Init loads nine named clips from Resources/Sounds. The static entry points
 * do nothing when sound is disabled. Play layers a clip over anything playing, while
 * PlayWithAudioSource replaces the source's current clip.
 */
using UnityEngine;

public class UISounds : MonoBehaviour {

	private static UISounds Instance;

	public AudioSource audioSource;

	/// <summary>
	/// Keyed by short names; lookups with any other name throw KeyNotFoundException.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, AudioClip> clips;

	private static void LoadInstance()
	{
		GameObject go = Instantiate(Resources.Load<GameObject>("UISounds"));
		Instance = go.GetComponent<UISounds>();
		Instance.Init();

		// Keeps the created object across scene loads so it is loaded only once.
		DontDestroyOnLoad(go);
	}

	private void Init()
	{
		clips = new System.Collections.Generic.Dictionary<string, AudioClip>();
		
		clips.Add("click", 		Resources.Load<AudioClip>("Sounds/click"));
		clips.Add("attack", 		Resources.Load<AudioClip>("Sounds/attack"));
		clips.Add("food", 			Resources.Load<AudioClip>("Sounds/food"));
		clips.Add("death", 		Resources.Load<AudioClip>("Sounds/death"));
		clips.Add("bag", 			Resources.Load<AudioClip>("Sounds/bag"));
		clips.Add("inventory", 	Resources.Load<AudioClip>("Sounds/inventory"));
		clips.Add("paper", 		Resources.Load<AudioClip>("Sounds/paper"));
		clips.Add("tree", 			Resources.Load<AudioClip>("Sounds/tree"));
		clips.Add("mining", 		Resources.Load<AudioClip>("Sounds/mining"));
	}
	

	public void Play(string clipName)
	{
		// PlayOneShot lets the clip overlap sounds already playing on the source.
		audioSource.PlayOneShot(clips[clipName]);
	}
	
	private void PlayWithAudioSource(string clipName)
	{
		// Assigning the clip and calling Play cuts off whatever that source was playing, so quick
		// clicks restart rather than stack.
		Instance.audioSource.clip = clips[clipName];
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
		// Only the first instance registers; later scene instances keep their own dictionaries but
		// are never used by the static methods.
		if (Instance == null)
		{
			Instance = this;
			Init();
			DontDestroyOnLoad(gameObject);
		}
	}
}
