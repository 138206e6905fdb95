using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Survival;

/// <summary>
/// Shows a loading bar while the Game scene loads in the background; Update copies the async
/// progress into the bar each frame.
/// </summary>
public class Loading : MonoBehaviour {
	
	private AsyncOperation asyncOp;

	public Image loadingBar;
	public Text loadingLabel;

	void Start () {
		// Resets the time scale, since the game scene may have been left while time was frozen at
		// 0.
		Time.timeScale = 1;
		StartCoroutine(LoadGame());
	}

	void Update()
	{
		if (asyncOp != null)
		{
			// Clamp01 keeps the fill inside 0–1 whatever progress reports.
			loadingBar.fillAmount = Mathf.Clamp01(asyncOp.progress);
		}
	}
	
	private IEnumerator LoadGame()
	{
		loadingLabel.text = "Loading...";

		asyncOp = Application.LoadLevelAsync("Game");
		asyncOp.allowSceneActivation = true;

		yield return asyncOp;
	}

}
