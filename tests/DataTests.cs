using System;
using System.IO;
using JalneRen;
using Xunit;

/// <summary>
/// Saved data (Settings, Stats, OfflineManager) survives a save and a fresh load from the
/// PlayerPrefs file, and Stats prices follow the rules in its comments.
/// </summary>
[Collection("Game")]
public class DataTests
{
	private string _prefsFile;

	public DataTests()
	{
		string dir = Path.Combine(Path.GetTempPath(), "datatests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		_prefsFile = Path.Combine(dir, "playerprefs.json");
	}

	[Fact]
	public void SettingsSurviveSaveAndLoad()
	{
		Settings.instance.Reset();
		Settings.instance.musicOn = false;
		Settings.instance.language = "fr";
		Settings.instance.activeTheme = "Neon";
		Settings.instance.Save();
		Assert.True(File.Exists(_prefsFile));
		Assert.Contains("High", File.ReadAllText(_prefsFile)); // enums are stored by name

		Settings.instance.musicOn = true;
		Settings.instance.language = "xx";
		Settings.instance.Load();

		Assert.False(Settings.instance.musicOn);
		Assert.Equal("fr", Settings.instance.language);
		Assert.Equal("Neon", Settings.instance.activeTheme);
		Assert.True(Settings.instance.soundFxOn);
	}

	[Fact]
	public void StatsAndDatesSurviveSaveAndLoad()
	{
		Stats.instance.Reset();
		Stats.instance.coinsBalance = 12345;
		Stats.instance.bulletPowerUpgradesBought = 7;
		Stats.instance.recentScores[2] = 99;
		Stats.instance.consecutiveDays = 4;
		// Played yesterday: the loaded date must come back exactly for the streak to grow.
		Stats.instance.lastPlayedDate = DateTime.Today.AddDays(-1);
		Stats.instance.Save();
		Assert.True(File.Exists(_prefsFile));

		Stats.instance.coinsBalance = 0;
		Stats.instance.Load();

		Assert.Equal(12345, Stats.instance.coinsBalance);
		Assert.Equal(7, Stats.instance.bulletPowerUpgradesBought);
		Assert.Equal(99, Stats.instance.recentScores[2]);
		Assert.Equal(5, Stats.instance.consecutiveDays);
		Assert.Equal(DateTime.Today, Stats.instance.lastPlayedDate);

		DateTime payout = new DateTime(2020, 5, 17, 13, 45, 30);
		OfflineManager.instance.lastPayoutTime = payout;
		OfflineManager.instance.Save();
		OfflineManager.instance.lastPayoutTime = DateTime.Now;
		OfflineManager.instance.Load();
		Assert.Equal(payout, OfflineManager.instance.lastPayoutTime);
	}

	[Fact]
	public void UpgradePricesFollowTheRule()
	{
		Stats stats = Stats.instance;
		stats.Reset();
		stats = Stats.instance;
		// 0 and 1 bought: fixed 1 and 3. Then 5 times multipliers 1.2, 1.19, ... (never below
		// 1.08), truncated: 2 -> 7, 3 -> 8, 20 -> 46.
		int[] bought = { 0, 1, 2, 3, 20 };
		long[] prices = { 1, 3, 7, 8, 46 };
		for (int i = 0; i < bought.Length; i++)
		{
			stats.bulletPowerUpgradesBought = bought[i];
			Assert.Equal(prices[i], stats.CalcCurrentBulletPowerPrice());
		}
		// An offered free upgrade costs nothing.
		stats.bulletFrequencyUpgradesBought = 3;
		stats.currentFreeUpgradeAvailable = 1;
		Assert.Equal(0, stats.CalcCurrentBulletFrequencePrice());
	}

	[Fact]
	public void CannonPriceDoublesPerUnlockedCannon()
	{
		CannonData.instance.Load();
		int count = CannonData.instance.GetCannonCount();
		Assert.True(count >= 4);
		// 1 unlocked: 50, then doubling for each further one: 3 -> 200, 4 -> 400.
		int[] unlocked = { 1, 3, 4 };
		long[] prices = { 50, 200, 400 };
		for (int n = 0; n < unlocked.Length; n++)
		{
			// "Default" is always unlocked; the others are unlocked in list order.
			int others = unlocked[n] - 1;
			for (int i = 0; i < count; i++)
			{
				CannonInfo info = CannonData.instance.GetCannonInfo(i);
				info.unlocked = info.cannonId == "Default" || others-- > 0;
			}
			Assert.Equal(unlocked[n], CannonData.instance.CountUnlockedCannons());
			Assert.Equal(prices[n], Stats.instance.CalcCurrentCannonPrice());
		}
	}
}
