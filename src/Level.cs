using UnityEngine;

/// <summary>
/// The level's clock and shared state, reached through the static Instance set in Awake. It starts
/// play once the level has started, and while in the Game state dayTimer runs and wraps at
/// dayLength.
/// </summary>
public class Level : MonoBehaviour
{
	public static Level Instance;

	public float dayLength = 600;
	public float dayTimer;

	/// <summary>
	/// Set by the player while its position is below the water height.
	/// </summary>
	public bool UnderWater;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		// Game.Awake leaves the state at None, where time stands still; the level has started, so
		// play begins.
		if (Game.Instance.state == Game.GameState.None)
		{
			Game.Instance.state = Game.GameState.Game;
		}
	}

	void Update()
	{
		if (Game.Instance.state == Game.GameState.Game)
		{
			dayTimer += Time.deltaTime;
			if (dayTimer >= dayLength)
			{
				dayTimer -= dayLength;
			}
		}
	}
}
