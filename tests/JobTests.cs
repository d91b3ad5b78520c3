using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// One test for each thing the game offers, driven through the host as a player would: the host
/// starts BallBlastMain on a fresh data folder, the test touches what the screen shows.
/// </summary>
[Collection("Game")]
public class JobTests
{
	static readonly string[] TabTitles = { "Fire rate", "Fire power", "Coins", "Offline earnings" };

	static string SaveDir(object stats)
	{
		string dir = Session.NewDataDir();
		Session.Save(dir, "Stats", stats);
		return dir;
	}

	// The tab buttons sit in one row above the pages: left to right fire rate, power, coins, offline.
	static List<Item> TabButtons(List<Item> screen)
	{
		List<Item> empty = screen.Where(i => i.kind == "button" && i.text == "Empty" && i.y < 0).ToList();
		float top = empty.Max(i => i.y);
		return empty.Where(i => i.y == top).GroupBy(i => i.x).Select(g => g.Last()).OrderBy(i => i.x).ToList();
	}

	// The open tab is drawn last, so its title is the last tab title printed.
	static string FrontTab(List<Item> screen)
	{
		return screen.Last(i => i.kind == "label" && TabTitles.Contains(i.text)).text;
	}

	// The front-most upgrade button (element "Button" with a price or a badge).
	static Item UpgradeButton(List<Item> screen)
	{
		return screen.Last(i => i.kind == "button" && i.text.StartsWith("Button ["));
	}

	[Fact]
	public void StartShowsTheMenu()
	{
		using Session s = new Session(SaveDir(new { gamesPlayed = 3, scoreRecord = 1234, coinsBalance = 500 }));
		s.Do("wait 2");
		List<Item> screen = s.Screen();

		Assert.Equal("Idle", s.Status().state);
		Assert.Contains(screen, i => i.text == "1,234" && Session.OnScreen(i)); // record
		Assert.Contains(screen, i => i.text == "500" && Session.OnScreen(i)); // coin bar
		foreach (string badge in new[] { "[Button_Settings]", "[Button_Theme]", "[Button_Cannons]", "[Button_No_Ads]" })
			Assert.True(Session.OnScreen(s.Button(badge)), badge);
		foreach (string title in TabTitles)
			Assert.Contains(screen, i => i.text == title && Session.OnScreen(i));
		List<Item> tabs = TabButtons(screen);
		Assert.Equal(4, tabs.Count);
		Assert.All(tabs, t => Assert.True(Session.OnScreen(t), t.ToString()));
	}

	[Fact]
	public void PlayARound()
	{
		// Past two games with a coin and no fire-rate upgrade: the menu shows the upgrade hint.
		using Session s = new Session(SaveDir(new { gamesPlayed = 3, coinsBalance = 1 }));
		Assert.Equal("Idle", s.Status().state);
		s.Do("tap 0 300\nwait 1");
		Assert.Equal("Idle", s.Status().state); // the upper half does not start play
		s.Do("down 0 -400\nwait 4");
		Assert.Equal("Playing", s.Status().state);

		// Rounds until coins were picked up (a short round may drop none); each new round
		// starts from the menu with a tap on the lower half.
		long record = 0;
		for (int round = 1; round <= 5; round++)
		{
			Assert.Equal("SecondChanceGiven", s.PlayUntilHit());
			s.Do("up");
			long score = s.Status().score;
			Assert.True(score > 0, "the score board never counted");
			record = Math.Max(record, score);
			// The offer runs out, the game is over, the payout leads back to the menu.
			Assert.True(s.WaitUntil(() => s.Status().state == "Idle", 60, 2), "never back to the menu");
			var status = s.Status();
			Assert.Equal(0, status.score);
			Assert.True(s.Shows(record.ToString("#,##0")), "the menu shows no record");

			var stats = Session.Saved(s.dir, "Stats");
			Assert.Equal(round + 3, (int)stats["gamesPlayed"]);
			Assert.Equal(record, (long)stats["scoreRecord"]);
			Assert.Equal(status.coins, (long)stats["coinsBalance"]);
			Assert.True((long)stats["ballsBlastedTotal"] > 0);
			// The menu opened again shows the hint once, not once more.
			Assert.Single(Regex.Matches(s.Do("sprites Tutorial_Finger"), "sprite "));
			if (status.coins > 1)
				return;
		}
		Assert.Fail("no coin reached the coin bar in five rounds");
	}

	[Fact]
	public void SecondChanceByVideoPlaysOnOnce()
	{
		using Session s = new Session();
		s.Do("wait 1");
		Assert.Equal("SecondChanceGiven", s.PlayUntilHit());
		s.Do("up\nwait 0.5");
		Assert.True(s.Shows("Continue?"), "no second-chance offer");

		string output = s.TapButton("\"Watch video\"");
		Assert.Contains("rewarded video watched", output);
		Assert.Equal("Playing", s.Status().state);
		Assert.False(s.Shows("Continue?"));

		// Offered once a run: the next hit ends the game.
		Assert.Equal("Over", s.PlayUntilHit());
		Assert.Equal(1, (int)Session.Saved(s.dir, "Stats")["gamesPlayed"]);
	}

	[Fact]
	public void PauseAndResume()
	{
		using Session s = new Session();
		s.Do("tap 0 -400\nwait 2");
		Assert.Equal("Playing", s.Status().state);

		s.TapButton("[Button_Pause]");
		Assert.Equal("Paused", s.Status().state);
		Assert.True(s.Shows("Paused"));
		Assert.True(s.Shows("Tap to continue"));
		// Nothing moves while paused.
		string balls = string.Join("\n", s.Screen().Where(i => i.kind == "label"));
		s.Do("wait 2");
		Assert.Equal(balls, string.Join("\n", s.Screen().Where(i => i.kind == "label")));

		s.Do("tap 0 0\nwait 1");
		Assert.Equal("Playing", s.Status().state);
		// A second pause shows its texts again.
		s.TapButton("[Button_Pause]");
		s.Do("wait 1");
		Assert.True(s.Shows("Paused"));

		// The app sent to the background and back pauses the round.
		s.Do("tap 0 0\nwait 1\naway\nback\nwait 1");
		Assert.Equal("Paused", s.Status().state);
		Assert.True(s.Shows("Paused"));
	}

	[Fact]
	public void UpgradesCostCoinsAndUnlockTheNextTab()
	{
		using Session s = new Session(SaveDir(new { gamesPlayed = 1, coinsBalance = 10 }));
		s.Do("wait 2");
		List<Item> screen = s.Screen();
		Assert.Equal("Fire rate", FrontTab(screen));
		Assert.Contains("\"1\"", UpgradeButton(screen).text);

		// The fire power tab is locked until a fire rate upgrade is bought.
		s.Tap(TabButtons(screen)[1]);
		Assert.Equal("Fire rate", FrontTab(s.Screen()));

		s.Tap(UpgradeButton(s.Screen()));
		Assert.Equal(9, s.Status().coins);
		s.Tap(UpgradeButton(s.Screen()));
		Assert.Equal(6, s.Status().coins);
		screen = s.Screen();
		Assert.Contains("\"7\"", UpgradeButton(screen).text); // 1, 3, then 7
		Assert.Contains(screen, i => i.text == "5 shots/s");

		// Too few coins: nothing is bought.
		s.Tap(UpgradeButton(screen));
		Assert.Equal(6, s.Status().coins);
		Assert.Equal(2, (int)Session.Saved(s.dir, "Stats")["bulletFrequencyUpgradesBought"]);

		s.Tap(TabButtons(screen)[1]);
		screen = s.Screen();
		Assert.Equal("Fire power", FrontTab(screen));
		s.Tap(TabButtons(screen)[2]); // coins tab: still locked, no power upgrade yet
		Assert.Equal("Fire power", FrontTab(s.Screen()));
	}

	[Fact]
	public void LevelsAdvance()
	{
		// Level 1 needs 20 popped balls and every ball cleared; a strong fire rate helps.
		using Session s = new Session(SaveDir(new { gamesPlayed = 1, scoreRecord = 5, levelModeEnabed = true, bulletFrequencyUpgradesBought = 17 }));
		Assert.True(s.WaitUntil(() => s.Shows("Level 1"), 4, 0.25f), "the menu shows no level");

		Assert.True(s.Play(status => status.level == 2, 3000, again: true), "level 1 was never won");
		Assert.Equal(2, (int)Session.Saved(s.dir, "Stats")["currentLevel"]);
		// Taps leave the result and play level 2.
		s.Do("up\nwait 3");
		Assert.True(s.WaitUntil(() => s.Status().state == "Playing", 10, 1, "tap 0 -400"), "level 2 does not start");
		Assert.Equal(2, s.Status().level);
	}

	[Fact]
	public void PowerUps()
	{
		// Power-ups come from level 3 on, in Levels mode, when switched on (tester panel).
		using Session s = new Session(SaveDir(new { gamesPlayed = 1, scoreRecord = 5, levelModeEnabed = true, currentLevel = 3,
			currentLevelAttempts = 8, bulletFrequencyUpgradesBought = 10, bulletPowerUpgradesBought = 10 }));
		s.Do("wait 1");
		Item settings = s.Button("[Button_Settings]");
		s.Do($"hold {settings.x} {settings.y} 10.5\nwait 0.5\ngui Power-ups\ngui Close\nwait 1");

		// Bullets break the container; the cannon picks up what drops: coins, or a power-up
		// that shows its name as it acts.
		string[] floaters = { "SHIELD!", "FREEZE!", "SPLIT!" };
		Assert.True(s.Play(status => s.Screen().Any(i => floaters.Contains(i.text)), 900, again: true, step: 0.25f), "no power-up was picked up");
	}

	[Fact]
	public void ThemesSelectAndRandomToggle()
	{
		string dir = Session.NewDataDir();
		Session.Save(dir, "Themes", new[] {
			new { themeId = "Mountain", unlocked = true, unlockAnimationDone = true, selected = true },
			new { themeId = "Neon", unlocked = true, unlockAnimationDone = true, selected = false } });
		using Session s = new Session(dir);
		s.Do("wait 2");
		s.TapButton("[Button_Theme]");
		s.Do("wait 1");
		List<Item> screen = s.Screen();
		Assert.Contains(screen, i => i.text == "2/5");

		Item random = s.Button("Checkbox_On");
		Item ok = s.Button("\"OK\"");
		s.Tap(random);
		Assert.False((bool)Session.Saved(dir, "Settings")["randomizeTheme"]);

		// Swipe the list (between the header and OK) one theme on, then OK.
		float listY = (random.y + ok.y) / 2;
		s.Do($"down 100 {listY}\nmove 0 {listY}\nmove -150 {listY}\nup\nwait 1");
		s.Tap(ok);
		s.Do("wait 1");
		Assert.Equal("Neon", (string)Session.Saved(dir, "Settings")["activeTheme"]);
		Assert.Equal("Idle", s.Status().state);
	}

	[Fact]
	public void CannonsBuyRandomLockedCannon()
	{
		using Session s = new Session(SaveDir(new { gamesPlayed = 1, coinsBalance = 120 }));
		s.Do("wait 2");
		s.TapButton("[Button_Cannons]");
		s.Do("wait 1");
		Assert.True(s.Shows("1/4"));

		Item buy = s.Button("\"50\"");
		s.Tap(buy);
		Assert.Equal(70, s.Status().coins);
		Assert.True(s.Shows("2/4"));
		s.Do("wait 1");
		s.Tap(s.Button("\"100\"")); // the price doubled; 70 coins are too few
		Assert.Equal(70, s.Status().coins);

		var cannons = Session.Saved(s.dir, "Cannons").AsArray();
		Assert.Equal(2, cannons.Count(c => (bool)c["unlocked"]));
		s.TapButton("\"OK\"");
		s.Do("wait 1");
		Assert.Equal("Idle", s.Status().state);
	}

	[Fact]
	public void SettingsVibrationAndLanguage()
	{
		using Session s = new Session();
		s.Do("wait 2");
		Item settings = s.Button("[Button_Settings]");
		s.Tap(settings);
		s.Do("wait 1");
		Item vibration = s.Button("[Button_Vibration_On]");
		Assert.True(vibration.y < settings.y, "the sub-buttons did not open");

		s.Tap(vibration);
		s.Button("[Button_Vibration_Off]");
		Assert.False((bool)Session.Saved(s.dir, "Settings")["vibrationOn"]);

		s.TapButton("[Button_Language]");
		s.Do("wait 1");
		Assert.True(s.Shows("Language"));
		Assert.True(s.Shows("Hold and move to fire"));
		s.TapButton("\"Deutsch\"");
		Assert.True(s.Shows("Sprache"), "the dialog did not switch language at once");
		s.TapButton("Button_Close");
		s.Do("wait 1");
		Assert.True(s.Shows("Halten und ziehen zum Schießen"), "the menu did not switch language");
		Assert.Equal("German", (string)Session.Saved(s.dir, "Settings")["language"]);
	}

	[Fact]
	public void PurchaseUnpaidShowsErrorAndGrantsNothing()
	{
		using Session s = new Session();
		s.Do("wait 2");
		string output = s.TapButton("[Button_No_Ads]");
		Assert.Contains("not paid", output);
		Assert.True(s.WaitUntil(() => s.Shows("Error"), 3), "no error message");
		s.Do("wait 5");
		Assert.True(Session.OnScreen(s.Button("[Button_No_Ads]")), "no-ads offer gone though nothing was paid");

		// Restore asks the store, which has nothing to give back.
		s.TapButton("[Button_Settings]");
		s.Do("wait 1");
		Assert.Contains("restore purchases", s.TapButton("[Button_Restore]"));
		Assert.True(Session.OnScreen(s.Button("[Button_No_Ads]")));
	}

	[Fact]
	public void OfflineEarningsArePaid()
	{
		string dir = SaveDir(new { gamesPlayed = 1 });
		Session.Save(dir, "Offline", new { payoutNeeded = false, lastPayoutTime = Session.Date(DateTime.Now.AddMinutes(-10)) });
		using Session s = new Session(dir);
		s.Do("wait 2");
		// 10 minutes at 175 coins an hour, straight in (no fire rate upgrade yet).
		Assert.Equal(29, s.Status().coins);
		Assert.Equal(29, (long)Session.Saved(dir, "Stats")["coinsBalance"]);
	}

	[Fact]
	public void TesterPanelOpensAfterLongHold()
	{
		using Session s = new Session();
		s.Do("wait 2");
		Item settings = s.Button("[Button_Settings]");
		// A held button eases down to 0.9 of its size.
		string held = s.Do($"down {settings.x} {settings.y}\nwait 1\nsprites Button_Round_Small");
		Assert.Matches(new Regex($@"^sprite Button_Round_Small at \({settings.x}, {settings.y}\) scale 0\.9$", RegexOptions.Multiline), held);
		s.Do("wait 4\nup");
		Assert.DoesNotContain("gui: Reset", s.Do("screen"));
		s.Do($"hold {settings.x} {settings.y} 10.5\nwait 0.5");
		Assert.Contains("gui: Reset", s.Do("screen"));

		s.Do("gui Add coins\nwait 0.5");
		Assert.Equal(2, s.Status().coins);
		s.Do("gui Bosses");
		Assert.True(s.WaitUntil(() => s.Shows("Bosses enabled"), 3), "no message");
		s.Do("gui Close\nwait 0.5");
		Assert.DoesNotContain("gui: Reset", s.Do("screen"));
	}

	[Fact]
	public void ProgressSurvivesARestart()
	{
		string dir = SaveDir(new { gamesPlayed = 1, coinsBalance = 100 });
		using (Session s = new Session(dir))
		{
			s.Do("wait 2");
			s.TapButton("[Button_Cannons]");
			s.Do("wait 1");
			s.TapButton("\"50\"");
			s.TapButton("\"OK\"");
			s.Do("wait 1");
			s.TapButton("[Button_Settings]");
			s.Do("wait 1");
			s.TapButton("[Button_Vibration_On]");
			s.TapButton("[Button_Language]");
			s.Do("wait 1");
			s.TapButton("\"Svenska\"");
			s.TapButton("Button_Close");
			s.Do("wait 1");
		}
		// Closed while a second-chance video showed: the next start spares the session record once.
		JsonObject saved = Session.Saved(dir, "Stats").AsObject();
		saved["skipNextSessionReset"] = true;
		saved["scoreSessionRecord"] = 300;
		Session.Save(dir, "Stats", saved.ToJsonString());
		using (Session s = new Session(dir))
		{
			s.Do("wait 2");
			JsonNode stats = Session.Saved(dir, "Stats");
			Assert.Equal(300, (long)stats["scoreSessionRecord"]);
			Assert.False((bool)stats["skipNextSessionReset"]);
			Assert.Equal(50, s.Status().coins);
			s.Button("[Button_Vibration_Off]");
			Assert.True(s.Shows("Eldhastighet"), "the language was not kept");
			s.TapButton("[Button_Cannons]");
			s.Do("wait 1");
			Assert.True(s.Shows("2/4"));
		}
	}

	[Fact]
	public void RemoteSettingsReplacePriceDefaults()
	{
		string dir = SaveDir(new { gamesPlayed = 1, coinsBalance = 1, bulletFrequencyUpgradesBought = 2 });
		File.WriteAllText(Path.Combine(dir, "remote_settings.json"),
			"{\"startPrice\": 100, \"multiplierStart\": 2, \"multiplierEnd\": 2, \"multiplierDecl\": 0}");
		using Session s = new Session(dir);
		s.Do("wait 2");
		// 2 bought: 100 x 2 x 2 (defaults would give 7).
		Assert.Contains("\"400\"", UpgradeButton(s.Screen()).text);
		Assert.Equal(100, (int)Session.Saved(dir, "Stats")["startPrice"]);
	}
}
