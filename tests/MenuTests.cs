// The main menu, the loading screen, the settings, the store links, the cross-promo banner, the
// interstitial ads and the pause screen, played through the host's scenes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// Each test begins a new run with Play.Start or Play.NewGame and then drives the host only through
/// typed commands, reading its screen back as text from "show".
/// </summary>
public class MenuTests
{
	/// <summary>What the commands print on standard output (store addresses).</summary>
	static string Printed(params string[] commands)
	{
		// Console.Out is saved first and restored in the finally block, so a command that throws
		// still gives later tests their console back.
		TextWriter was = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			// Play.Do returns only what its last command printed, so the store addresses written
			// by earlier clicks are captured here from standard output instead.
			Play.Do(commands);
		}
		finally
		{
			Console.SetOut(was);
		}
		return output.ToString();
	}

	static bool Muted => MusicPlayer.Instance.audioSource.mute;

	static gBanner Banner => GameHost.Find("gBanner").GetComponent<gBanner>();

	[Fact]
	public void NewGameGoesThroughLoadingToAFreshGame()
	{
		Play.Start();
		string screen = Play.Do("click newGameButton", "show");
		Assert.Contains("loadingLabel: \"Loading...\"", screen);
		var bar = new List<float>();
		// Samples the loading bar every 0.02 s of game time while the screen still shows it; the
		// loop stops on the first screen without a loadingBar line.
		for (Match m; (m = Regex.Match(screen, @"loadingBar: ([\d.]+)")).Success; screen = Play.Do("wait 0.02", "show"))
		{
			bar.Add(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));
		}
		// More than 10 samples means the loading took longer than 0.2 s, and the last value must
		// reach 0.85 before the scene switches; the joined values appear if this fails.
		Assert.True(bar.Count > 10 && bar[bar.Count - 1] >= 0.85f, string.Join(" ", bar));
		for (int i = 1; i < bar.Count; i++)
		{
			// Every sample after the first must be positive and no lower than the one before it.
			Assert.True(bar[i] >= bar[i - 1] && bar[i] > 0f);
		}
		screen = Play.Do("wait 0.02", "show");
		Assert.Contains("state: Game", screen);
		Assert.Contains("health 100/100 satiety 100 oxygen 20", screen);
		// A fresh game's bag holds exactly one of item 30201.
		Assert.Equal(1, Play.Count(30201));
		// A new game starts at half a day, within 0.5 of the timer.
		Assert.Equal(Level.Instance.dayLength / 2, Level.Instance.dayTimer, 0.5f);
	}

	[Fact]
	public void ContinueListsTheSavesAndLoadsTheOneClicked()
	{
		Play.NewGame();
		Vector3 start = Play.Player.transform.position;
		// Walks forward for 2 s, then saves to slot 1 from the pause screen's saves list.
		Play.Do("stick 0 1", "wait 2", "stick 0 0", "click pauseButton", "click savesButton", "click saveButton1");
		Vector3 saved = Play.Player.transform.position;
		// Moving more than 3 units tells a real load apart from a fresh start at the spawn point.
		Assert.True(Vector3.Distance(saved, start) > 3f);
		Play.Do("click menuButton");
		// The load button's label is the saving time stored for the same slot.
		string date = PlayerPrefs.GetString("SavingTime1");

		string menu = Play.Start(true);
		Assert.Contains("[continueButton]", menu);
		string saves = Play.Do("click continueButton", "show");
		Assert.Contains("[loadButton0] \"--------------\"", saves);
		Assert.Contains("[loadButton1] \"" + date + "\"", saves);
		Assert.Contains("[loadButton2] \"--------------\"", saves);
		// Clicking an empty slot leaves the screen exactly as it was.
		Assert.Equal(saves, Play.Do("click loadButton0", "wait 0.5", "show"));

		Assert.Contains("loadingLabel: \"Loading...\"", Play.Do("click loadButton1", "show"));
		Assert.Contains("state: Game", Play.Do("wait 2", "show"));
		Assert.True(Vector3.Distance(saved, Play.Player.transform.position) < 0.1f);
	}

	[Fact]
	public void SettingsSwapTheirButtonsLastIntoTheNextRunAndMuteTheMusic()
	{
		// The settings persist in the prefs file, so the finally block starts a run without kept
		// prefs and later tests are not left muted.
		try
		{
			Play.Start();
			string screen = Play.Do("click settingsButton", "show");
			Assert.DoesNotContain("[newGameButton]", screen);
			Assert.Contains("[soundButtonOn]", screen);
			screen = Play.Do("click soundButtonOn", "click musicButtonOn", "click shadowsButtonOn", "show");
			// Each clicked button is swapped for its Off twin, and they keep their order on
			// screen.
			Assert.Contains("[soundButtonOff]\n[musicButtonOff]\n[shadowsButtonOff]", screen);
			Assert.DoesNotContain("On]", screen);
			Assert.True(Muted);
			// Turning shadows back on leaves the music muted.
			Assert.Contains("[shadowsButtonOn]", Play.Do("click shadowsButtonOff", "show"));
			Assert.True(Muted);
			Assert.Contains("[newGameButton]", Play.Do("key Escape", "show"));

			// Play.Start clears the Sounds instance, so the kept settings are read again from the
			// file, as a new process would read them.
			Play.Start(true);
			Assert.True(Muted);
			screen = Play.Do("click settingsButton", "show");
			Assert.Contains("[soundButtonOff]\n[musicButtonOff]\n[shadowsButtonOn]", screen);
			Play.Do("click soundButtonOff", "click musicButtonOff");
			Assert.False(Muted);
			Assert.True(Sounds.SoundEnabled);
			Assert.Contains("[newGameButton]", Play.Do("key Escape", "show"));
			// Escape from the settings only returns to the menu; a second Escape on the main menu
			// asks the engine to quit.
			Assert.False(EngineHost.QuitRequested);
			Play.Do("key Escape");
			Assert.True(EngineHost.QuitRequested);
		}
		finally
		{
			Play.Start();
		}
	}

	[Fact]
	public void StoreButtonsOpenTheirStoreAddresses()
	{
		Play.Start();
		string printed = Printed("click moreAppsButton", "click reviewButton");
		// The more-apps button opens a store search and the review button a details page, in click
		// order; carriage returns are removed so the pattern also holds with Windows line ends.
		Assert.Matches(@"^open market://search\?q=\S+\nopen market://details\?id=\S+\n$", printed.Replace("\r", ""));
	}

	/// <summary>Serves the files under root over HTTP on a free port of 127.0.0.1 until disposed.</summary>
	sealed class FileServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		/// <summary>
		/// Request paths in the order they arrived; the serving task appends from its own thread,
		/// so writes take the lock.
		/// </summary>
		public readonly List<string> Asked = new List<string>();
		public readonly string Url;

		public FileServer(string root)
		{
			Url = "http://127.0.0.1:" + FreePort() + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			// A single background loop answers the requests one at a time until the listener
			// stops.
			Task.Run(delegate
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try
					{
						// GetContext blocks until a request arrives and throws once Dispose closes
						// the listener, which ends the loop.
						context = listener.GetContext();
					}
					catch (Exception)
					{
						return;
					}
					// For example, "/banners/config/x.txt" becomes root/banners/config/x.txt once
					// its leading slash is trimmed.
					string path = Path.Combine(root, context.Request.Url.AbsolutePath.TrimStart('/'));
					lock (Asked)
					{
						Asked.Add(context.Request.Url.AbsolutePath);
					}
					// A missing file is answered with an empty body and status 404.
					byte[] body = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
					context.Response.StatusCode = File.Exists(path) ? 200 : 404;
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			});
		}

		/// <summary>
		/// Binding port 0 makes the OS pick an unused port, which is read and then released; tests
		/// also use it as an address where nothing answers.
		/// </summary>
		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Dispose()
		{
			// Closing the listener makes the pending GetContext throw, which stops the serving
			// task.
			listener.Close();
		}
	}

	/// <summary>The repository's stubs/ folder, which holds banners/, the banner server's files.</summary>
	static string Stubs()
	{
		string dir = AppContext.BaseDirectory;
		// Walks up from the test binaries' folder until it finds one that holds stubs/banners.
		while (!Directory.Exists(Path.Combine(dir, "stubs", "banners")))
		{
			dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
		}
		return Path.Combine(dir, "stubs");
	}

	/// <summary>A new run whose banner server is at url.</summary>
	static string RunWithBanners(string url)
	{
		Play.Start(bannerServerUrl: url);
		// The 0.2 s wait gives the menu time to fetch the banner before the screen is read.
		return Play.Do("wait 0.2", "show");
	}

	[Fact]
	public void BannerShowsTheServersImageAndOpensItsLink()
	{
		using (var server = new FileServer(Stubs()))
		{
			string screen = RunWithBanners(server.Url + "banners/");
			Assert.Contains("[bannerButton]", screen);
			Assert.True(Banner.canvasBanner.enabled);
			// The sprite's name ends with the served image path, and its single digit picks the
			// matching link file.
			Match image = Regex.Match(Banner.uiBannerImg.sprite.name, @"/banners/img/(\d)\.png$");
			Assert.True(image.Success, Banner.uiBannerImg.sprite.name);
			string link = File.ReadAllText(Path.Combine(Stubs(), "banners", "link", image.Groups[1].Value + ".txt")).Trim();
			// Clicking the banner opens the store details page named by that link file.
			Assert.Equal("open market://details?id=" + link + "\n", Printed("click bannerButton").Replace("\r", ""));
			Assert.False(Banner.canvasBanner.enabled);
			Assert.DoesNotContain("[bannerButton]", Play.Do("show"));
		}
	}

	[Fact]
	public void WithoutABannerTheMenuWorksAsBefore()
	{
		string root = Path.Combine(Path.GetTempPath(), "banners-" + Environment.ProcessId);
		// The config file is the first thing the game asks the banner server for, as the expected
		// request lists below show.
		string config = Path.Combine(root, "banners", "config", "com.example.game.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(config));
		try
		{
			// The first run points at a free port where no server listens.
			var screens = new List<string> { RunWithBanners("http://127.0.0.1:" + FileServer.FreePort() + "/banners/") };
			// No digit, or banner 7 whose link the server does not have.
			foreach (string digits in new[] { "", "ab", "7" })
			{
				File.WriteAllText(config, digits);
				using (var server = new FileServer(root))
				{
					screens.Add(RunWithBanners(server.Url + "banners/"));
					// With "7" the game also asks for link 7, which the server answers with 404;
					// with no digit it stops after the config.
					Assert.Equal(digits == "7" ? new[] { "/banners/config/com.example.game.txt", "/banners/link/7.txt" } : new[] { "/banners/config/com.example.game.txt" }, server.Asked);
				}
			}
			// Every run, whatever the banner outcome, keeps the menu usable and shows no banner
			// button.
			foreach (string screen in screens)
			{
				Assert.Contains("[newGameButton]", screen);
				Assert.DoesNotContain("[bannerButton]", screen);
			}
			Assert.Contains("state: Game", Play.Do("click newGameButton", "wait 2", "show"));
		}
		finally
		{
			// Removes the temporary tree even when an assertion fails.
			Directory.Delete(root, true);
		}
	}

	[Fact]
	public void MenuShowsOneVideoAdPerVisit()
	{
		Play.Start();
		Play.Do("wait 1");
		// Until ReadyForTest is called, a second on the menu shows no ad.
		Assert.Equal(0, Advertisement.shown);
		Advertisement.ReadyForTest(ShowResult.Finished);
		// Going to the settings and back is the same menu visit, so it shows only one ad.
		Play.Do("wait 1", "click settingsButton", "key Escape", "wait 1");
		Assert.Equal(1, Advertisement.shown);
		// Playing a game and returning to the menu starts a new visit, which shows the second ad.
		Play.Do("click newGameButton", "wait 2", "click closeBannerButton", "click menuButton", "wait 1");
		Assert.Contains("[newGameButton]", Play.Do("show"));
		Assert.Equal(2, Advertisement.shown);
	}

	/// <summary>Pauses with the pause ad's roll above a half (high) or not, then runs the frame.</summary>
	static void PauseWithRoll(bool high)
	{
		// Tries seeds from 0 upward until the first Range(0, 1) draw after seeding lands on the
		// wanted side of 0.5.
		for (int seed = 0; ; seed++)
		{
			UnityEngine.Random.InitState(seed);
			if (UnityEngine.Random.Range(0f, 1f) > 0.5f == high)
			{
				// Reseeds so the pause click's first draw repeats the value just checked.
				UnityEngine.Random.InitState(seed);
				Play.Do("click pauseButton");
				return;
			}
		}
	}

	[Fact]
	public void PauseShowsAnAdOnAHighRollAtMostOncePerFortySecondsOfPlay()
	{
		Play.NewGame();
		Advertisement.ReadyForTest(ShowResult.Skipped);
		// A low roll shows no ad even when one is ready.
		PauseWithRoll(false);
		Assert.Equal(0, Advertisement.shown);
		Play.Do("click playButton");
		PauseWithRoll(true);
		Assert.Equal(1, Advertisement.shown);
		// The 5 s spent paused do not count; only the 38 s of play do, which is under 40, so the
		// next high roll shows nothing.
		Play.Do("wait 5", "click playButton", "wait 38");
		PauseWithRoll(true);
		Assert.Equal(1, Advertisement.shown);
		// Three more seconds bring the play since the last ad to 41, past 40, so the next high
		// roll shows the second ad.
		Play.Do("click playButton", "wait 3");
		PauseWithRoll(true);
		Assert.Equal(2, Advertisement.shown);
	}

	[Fact]
	public void PauseStopsTimeAndItsButtonsResumeRestartOrLeave()
	{
		Play.NewGame();
		string screen = Play.Do("click pauseButton", "show");
		Assert.Contains("state: Pause", screen);
		Assert.Contains("[playButton]", screen);
		Assert.DoesNotContain("[pauseButton]", screen);
		float day = Level.Instance.dayTimer;
		Play.Do("wait 2");
		// While paused the time scale is 0 and the day timer stands still.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(day, Level.Instance.dayTimer);

		Assert.Contains("state: Game", Play.Do("key Escape", "wait 2", "show"));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Level.Instance.dayTimer > day + 1f);
		Assert.Contains("[playButton]", Play.Do("key Escape", "show"));
		Assert.Contains("state: Game", Play.Do("click playButton", "show"));
		// The close-banner button on the pause screen does not leave the pause.
		Assert.Contains("state: Pause", Play.Do("click closeBannerButton", "show"));
		// Clicking goToMarketButton after resuming leaves the game in Pause.
		Assert.Contains("state: Pause", Play.Do("click playButton", "click goToMarketButton", "show"));

		// Kept to check that a restart builds a new Game instead of reusing this one.
		Game before = Game.Instance;
		Play.Do("wait 1", "click playButton", "wait 5");
		Assert.Contains("loadingLabel: \"Loading...\"", Play.Do("click pauseButton", "click restartButton", "show"));
		Assert.Contains("state: Game", Play.Do("wait 2", "show"));
		Assert.NotSame(before, Game.Instance);
		// The restarted day begins near half a day; the 2.5 tolerance covers the 2 s spent
		// loading.
		Assert.Equal(Level.Instance.dayLength / 2, Level.Instance.dayTimer, 2.5f);

		Assert.Contains("[newGameButton]", Play.Do("click pauseButton", "click menuButton", "show"));
		// Leaving for the menu removes the game instance.
		Assert.True(Game.Instance == null);
	}
}
