// The MainMenu and Loading scenes, built in code as the engine's scene files would hold them.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the menu object trees in code; each Build call creates new root objects, so a second call
/// makes a second copy.
/// </summary>
static class MenuScenes
{
	const string DefaultBannerServer = "http://127.0.0.1:8765/banners/";

	public static void BuildMainMenu()
	{
		GameObject root = Ui.Node("MainMenu", null);
		MainMenu menu = root.AddComponent<MainMenu>();

		menu.mainLayer = Ui.Node("mainLayer", root.transform);
		Transform main = menu.mainLayer.transform;
		menu.newGameButton = Ui.Button("newGameButton", main, menu.OnNewGameButton).gameObject;
		// Start shows it only when a save exists.
		menu.continueButton = Ui.Button("continueButton", main, menu.OnContinueButton, false).gameObject;
		// The lambda reads menu.settingsLayer at click time, so it sees the layer assigned further
		// down.
		Ui.Button("settingsButton", main, delegate
		{
			menu.settingsLayer.SetActive(true);
			menu.mainLayer.SetActive(false);
		});
		Ui.Button("moreAppsButton", main, menu.OnMoreAppsButton);
		Ui.Button("reviewButton", main, menu.OnReviewAppButton);

		// The saves and settings layers start inactive, so only the main layer shows at first.
		menu.savesLayer = Ui.Node("savesLayer", root.transform, false);
		Transform saves = menu.savesLayer.transform;
		// Slots makes three buttons, loadButton0 to loadButton2, each calling OnLoadGame with its
		// own index; saveDates keeps their date texts in slot order.
		menu.saveDates = Ui.Slots("loadButton", saves, menu.OnLoadGame);
		Ui.Button("backButton", saves, menu.OnEscapeButton);

		menu.settingsLayer = Ui.Node("settingsLayer", root.transform, false);
		Transform settings = menu.settingsLayer.transform;
		// Each setting gets an On and an Off button; only the Off ones start inactive, so one of
		// each pair shows at first.
		menu.soundButtonOn = Ui.Button("soundButtonOn", settings, menu.OnSoundOnButton).gameObject;
		menu.soundButtonOff = Ui.Button("soundButtonOff", settings, menu.OnSoundOffButton, false).gameObject;
		menu.musicButtonOn = Ui.Button("musicButtonOn", settings, menu.OnMusicOnButton).gameObject;
		menu.musicButtonOff = Ui.Button("musicButtonOff", settings, menu.OnMusicOffButton, false).gameObject;
		menu.shadowsButtonOn = Ui.Button("shadowsButtonOn", settings, menu.OnShadowsOnButton).gameObject;
		menu.shadowsButtonOff = Ui.Button("shadowsButtonOff", settings, menu.OnShadowsOffButton, false).gameObject;
		Ui.Button("backButton", settings, menu.OnEscapeButton);

		// The banner is a separate root, not a child of MainMenu.
		GameObject bannerRoot = Ui.Node("gBanner", null);
		gBanner banner = bannerRoot.AddComponent<gBanner>();
		banner.gamePackageName = "com.example.game";
		string server = System.Environment.GetEnvironmentVariable("BANNER_SERVER_URL");
		// An unset or empty BANNER_SERVER_URL falls back to the default server.
		banner.bannerServerURL = string.IsNullOrEmpty(server) ? DefaultBannerServer : server;
		banner.canvasBanner = Ui.Add<Canvas>("canvasBanner", bannerRoot.transform);
		// The banner canvas starts disabled.
		banner.canvasBanner.enabled = false;
		banner.uiBannerImg = Ui.Add<Image>("uiBannerImg", banner.canvasBanner.transform);
		Ui.Button("bannerButton", banner.canvasBanner.transform, banner.BtnBanner);
	}

	public static void BuildLoading()
	{
		GameObject root = Ui.Node("Loading", null);
		// Fill gives each unset public or serialized reference of Loading a child named after its
		// field.
		Ui.Fill(root.AddComponent<Loading>(), root.transform);
	}
}
