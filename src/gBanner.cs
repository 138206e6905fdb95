/*
 * Fetches a banner from a server and shows it on a canvas. ShowBanner makes three requests in
 * turn: a config text for this package, the link text for the chosen id, and the PNG image for it.
 * Any request error or parse failure ends the coroutine without showing the canvas. BtnBanner
 * opens the store page for the fetched link and hides the banner.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;

public class gBanner : MonoBehaviour {
	public Canvas canvasBanner;
	
	public string gamePackageName;
	
	public string bannerServerURL;
	
	public Image uiBannerImg;
	/// <summary>
	/// Filled with the text of the link request; BtnBanner trims and escapes it before use.
	/// </summary>
	public string bannerAppURL = string.Empty;
	
	void Start()
	{
		StartCoroutine("ShowBanner");
	}
	
	IEnumerator ShowBanner()
	{
		Debug.LogError ("START BANNER");
		int bannerId = 0;
		
		WWW wwwBanId = new WWW(bannerServerURL + "config/" + gamePackageName + ".txt");
		yield return wwwBanId;
		
		Debug.LogError (wwwBanId.text);
		
		string idDigits = wwwBanId.text;
		
		// The id is one random character of the config text, parsed as a single digit; for "374"
		// the id is 3, 7 or 4. A non-digit pick, an empty text or a request error stops here.
		if (!string.IsNullOrEmpty (wwwBanId.error) || string.IsNullOrEmpty (idDigits) ||
		    !int.TryParse (idDigits [UnityEngine.Random.Range (0, idDigits.Length)] + " ", out bannerId))
		{
			yield break;
		}
		Debug.Log (idDigits);
		WWW wwwLinkId = new WWW(bannerServerURL + "link/" + bannerId.ToString() + ".txt");
		
		yield return wwwLinkId;
		if (!string.IsNullOrEmpty (wwwLinkId.error))
			yield break;
		
		// Set before the image loads, so if the image fails the link is kept but the banner stays
		// hidden.
		bannerAppURL = wwwLinkId.text;
		
		Debug.Log (bannerAppURL);
		
		WWW www = new WWW(bannerServerURL + "img/" + bannerId.ToString() + ".png");
		
		yield return www;
		if (!string.IsNullOrEmpty (www.error))
			yield break;
		
		// The pivot is normalized, as Sprite.Create expects: the image's centre.
		uiBannerImg.sprite = Sprite.Create(www.texture, new Rect(0,0,www.texture.width,www.texture.height), new Vector2(0.5f, 0.5f));
		
		// The canvas is enabled only after all three requests succeed.
		canvasBanner.enabled = true;
		Debug.LogError ("END BANNER");

	}
	
	public void BtnBanner()
	{
		Debug.Log ("OPEN");
		// A null link counts as empty; the trimmed text is URL-escaped and appended as the store
		// id.
		Application.OpenURL ("market://details?id=" + Uri.EscapeDataString ((bannerAppURL ?? string.Empty).Trim ()));
		canvasBanner.enabled = false; // disable
	}
	
}
