using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The rules, branches and error paths the jobs rest on, driven through the host like the jobs.
/// </summary>
[Collection("Game")]
public class RuleTests
{
	static string SrcDir([CallerFilePath] string path = null)
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "src"));
	}

	[Fact]
	public void EveryTextKeyTheCodeAsksForIsInEveryLanguage()
	{
		string src = SrcDir();
		HashSet<string> keys = new HashSet<string>();
		foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
			foreach (Match m in Regex.Matches(File.ReadAllText(file), @"GetText\(""([A-Za-z_]+)""\)"))
				keys.Add(m.Groups[1].Value);
		// The theme unlock dialog asks for the upper-cased text id of each theme.
		foreach (var theme in JsonNode.Parse(File.ReadAllText(Path.Combine(src, "Resources/Data/Themes.json")))["Themes"].AsObject())
			keys.Add(((string)theme.Value["text"]).ToUpper());
		Assert.True(keys.Count > 20);

		string[] languages = Directory.GetFiles(Path.Combine(src, "Resources/Texts"), "*.json");
		Assert.True(languages.Length >= 2);
		foreach (string file in languages)
		{
			JsonObject texts = JsonNode.Parse(File.ReadAllText(file)).AsObject();
			Assert.Empty(keys.Where(k => !texts.ContainsKey(k)).Select(k => Path.GetFileName(file) + ": " + k));
		}
	}

	[Fact]
	public void OfflinePayoutNeedsFiveMinutesIsCappedAndBigOnesAskWithADialog()
	{
		// Four minutes away: nothing.
		string dir = Session.NewDataDir();
		Session.Save(dir, "Stats", new { gamesPlayed = 1 });
		Session.Save(dir, "Offline", new { lastPayoutTime = Session.Date(DateTime.Now.AddMinutes(-4)) });
		using (Session s = new Session(dir))
		{
			s.Do("wait 2");
			Assert.Equal(0, s.Status().coins);
		}

		// Ten hours away with a fire rate upgrade: capped at 180 minutes (525 coins), offered in
		// the dialog; doubled by a watched video.
		dir = Session.NewDataDir();
		Session.Save(dir, "Stats", new { gamesPlayed = 1, bulletFrequencyUpgradesBought = 1 });
		Session.Save(dir, "Offline", new { lastPayoutTime = Session.Date(DateTime.Now.AddHours(-10)) });
		using (Session s = new Session(dir))
		{
			s.Do("wait 2");
			Assert.Equal(0, s.Status().coins);
			Assert.True(s.Shows("525"), "no payout dialog with 525 coins");
			s.Button("\"Collect\"");
			string output = s.TapButton("\"Double\"");
			Assert.Contains("rewarded video watched", output);
			s.Do("wait 1");
			Assert.Equal(1050, s.Status().coins);
			Assert.Equal(1050, (long)Session.Saved(dir, "Stats")["coinsBalance"]);
		}
	}

	[Fact]
	public void BossOnlyOnAFifthLevelWithBossesOn()
	{
		foreach (bool bosses in new[] { false, true })
		{
			string dir = Session.NewDataDir();
			Session.Save(dir, "Stats", new { gamesPlayed = 1, scoreRecord = 5, levelModeEnabed = true, currentLevel = 5 });
			using Session g = new Session(dir);
			g.Do("wait 1");
			if (bosses)
			{
				Item settings = g.Button("[Button_Settings]");
				g.Do($"hold {settings.x} {settings.y} 10.5\nwait 0.5\ngui Bosses\ngui Close\nwait 1");
			}
			g.Do("down 0 -400");
			bool shown = g.WaitUntil(() => g.Shows("BOSS FIGHT!"), 5, 0.25f);
			Assert.True(shown == bosses, bosses ? "no boss on level 5" : "a boss though bosses are off");
			// The boss spits mini bosses, each with its cross and spikes.
			if (bosses)
			{
				string shows = "";
				Assert.True(g.WaitUntil(() => (shows = g.Do("sprites Cross\nsprites Themes/Spikes")).Contains("sprite Cross"), 10, 0.25f), "no mini boss");
				Assert.Contains("sprite Themes/Spikes", shows);
			}
		}
	}

	[Fact]
	public void FreeUpgradeAfterPlayTimeIsGrantedByAVideo()
	{
		string[] counts = { "bulletFrequencyUpgradesBought", "bulletPowerUpgradesBought", "coinUpgradesBought", "offlineUpgradesBought" };
		string[] titles = { "Fire rate", "Fire power", "Coins", "Offline earnings" };
		string dir = Session.NewDataDir();
		// Past the play time for a free upgrade; one upgrade in each tab, so all tabs are open.
		Session.Save(dir, "Stats", new { gamesPlayed = 1, coinsBalance = 1, playTimeWithNoFreeUpgrade = 400,
			bulletFrequencyUpgradesBought = 1, bulletPowerUpgradesBought = 1, coinUpgradesBought = 1, offlineUpgradesBought = 1 });
		using Session s = new Session(dir);
		s.Do("wait 2");
		List<Item> screen = s.Screen();
		// The free one shows the video badge and no price; its tab is the title printed before it.
		int free = screen.FindIndex(i => i.kind == "button" && i.text.Contains("[Watch]"));
		Assert.True(free >= 0, "no free upgrade offered");
		Assert.Contains("\"Free\"", screen[free].text);
		int tab = Array.IndexOf(titles, screen.Take(free).Last(i => i.kind == "label" && titles.Contains(i.text)).text);

		s.Tap(screen.Where(i => i.kind == "button" && i.text == "Empty" && i.y < 0).OrderByDescending(i => i.y).Take(4).OrderBy(i => i.x).ElementAt(tab));
		string output = s.Tap(s.Button("[Watch]"));
		Assert.Contains("rewarded video watched", output);
		Assert.Equal(1, s.Status().coins);
		JsonNode stats = Session.Saved(dir, "Stats");
		Assert.Equal(2, (int)stats[counts[tab]]);
		Assert.Equal(0, (int)stats["currentFreeUpgradeAvailable"]);
	}

	[Fact]
	public void DeclinedOrSkippedSecondChanceEndsTheGame()
	{
		// In this process, so the stand-in's switch for a skipped video can be set.
		using Session s = new Session(inProcess: true);
		try
		{
			s.Do("wait 1");
			Assert.Equal("SecondChanceGiven", s.PlayUntilHit());
			s.Do("up\nwait 0.5");
			s.TapButton("\"No thanks\"");
			Assert.Equal("Over", s.Status().state);

			Assert.True(s.WaitUntil(() => s.Status().state == "Idle", 60, 2), "never back to the menu");
			s.Do("wait 1");
			VoodooSauce.rewardedVideoSkipped = true;
			Assert.Equal("SecondChanceGiven", s.PlayUntilHit());
			s.Do("up\nwait 0.5");
			Assert.Contains("rewarded video skipped", s.TapButton("\"Watch video\""));
			Assert.Equal("Over", s.Status().state);
			Assert.Equal(2, (int)Session.Saved(s.dir, "Stats")["gamesPlayed"]);
		}
		finally
		{
			VoodooSauce.rewardedVideoSkipped = false;
		}
	}
}
