/*
 * Holds game-wide settings and per-frame values as public static fields that the rest of the game
 * reads and writes, and derives firing, coin and ball-value statistics from the upgrade counts in
 * Stats.instance. The three UpdateFireStats methods compute the same rate, interval, power, coin
 * and offline speeds. They differ only in the maxBallValue factor and, for levels, in using the
 * power owned at level start. Their results stay in static fields, so one of them must run after
 * upgrade counts change.
 */
using UnityEngine;
using JsonFx.Json;

namespace JalneRen {
	public class Core {
		/// <summary>
		/// Per-frame time step that Eyes, Floater and PowerUpContainer multiply into every rate
		/// they advance, so their animations stall while it is zero.
		/// </summary>
		public static float time;

		public static float slowmo = 1;

		public static float cellWidth;
		public static float cellHeight;

		public static float playAreaWidth;
		public static float playAreaHeight;
		
		public static float playAreaHalfWidth;
		public static float playAreaHalfHeight;

		public static float baseY;

		public static float verticalScale;

		public static float guiWidth;
		public static float guiHeight;
		public static float guiHalfWidth;
		public static float guiHalfHeight;

		public static float baseDialogWidth;

		/// <summary>
		/// Floater reads only the y component: a collected floater eases toward y = -offset.y.
		/// </summary>
		public static Vector2 offset;
		public static Vector2 offsetDest;
		public static Vector2 offsetVelocity;

		public static float topY;
		public static float bottomY;

		public static bool touched;
		public static Vector2 touchStart;
		public static Vector2 touchPos;
		public static double touchTime;

		public static bool recordMode = false;

		public static int cellsWide = 8;
		public static int cellsHigh = 12;
		
		public static float gameScale = 1.0f;
		public static float gameScaleInv = 1.0f;
		
		/// <summary>
		/// These four are read from Futile.screen when the class's static fields are initialised,
		/// and nothing here refreshes them; PowerUpContainer places itself using gameHalfWidth and
		/// gameHeight.
		/// </summary>
		public static float gameWidth = Futile.screen.width;
		public static float gameHeight = Futile.screen.height;
		public static float gameHalfWidth = Futile.screen.halfWidth;
		public static float gameHalfHeight = Futile.screen.halfHeight;

		public static float guiScale = 1.0f;
		public static float guiScaleInv = 1.0f;

		public static float gravity = -500f;

		public static float bulletSpeed = 250.0f;

		public static int initialFireFrequency = 3;
		/// <summary>
		/// With initialFireFrequency at 3 this is 197, the number of frequency upgrades that would
		/// bring bulletsPerSecond to 200.
		/// </summary>
		public static int maxBulletFrequencyUpgrades = 200-initialFireFrequency;

		public static float initialFirePower = 1.0f;
		public static float additionalFirePowerPerUpgrade = 0.1f;

		public static float ballAppearSpeed = 1.0f;
		
		public static GameModes gameMode = GameModes.Normal;

		public static bool secondChanceUsed = false;

		public static float safeAreaTop;
		public static float safeAreaBottom;

		public static bool frozen;
		public static float frozenTimer;

		public static bool split;
		public static float splitTimer;

		public static float tutorialProgress;

		public static bool usePlainBackground = false;

		public static float coinCollectX;
		public static float coinCollectY;
		
		public static float fireInterval;
		public static float bulletsPerSecond;
		public static float firePower;
		public static int maxBallValue;
		public static int ballRedValue;
		public static float firePowerAtStartOfLevel;

		public static float initialCoinSpeed = 1.0f;
		public static float additionalCoinSpeedPerUpgrade = 0.1f;
		
		public static float coinSpeed;

		public static float initialOfflineCoinsPerHour = 1.0f;
		public static float additionalOfflineCoinsPerUpgrade = 0.1f;
		
		public static float offlineSpeed;

		public static bool adsDisabledFromSecretPopup = false;

		public static bool useSpecialBullets = false;
		
		public static bool hideBallNumbers = false;
		
		public static bool hideFloaters = false;
		
		public static bool useSingleColorCoins = false;
		
		public static bool disableCoins = false;

		public static FContainer foregroundLayerBackground;
		public static FContainer effectsLayerBack;
		public static FContainer effectsLayerFront;
		
		public static bool spikesEnabled = false;

		public static bool pauseEnabled = false;

		public static bool slowmoEnabled = false;
		
		public static bool extraLivesEnabled = false;

		public static bool positiveDeath = false;
		
		public static bool powerUpsEnabled = false;
		
		public static bool bossesEnabled = false;

		/// <summary>
		/// Worked example with no upgrades: bulletsPerSecond 3, fireInterval 0.333 s, firePower 1,
		/// maxBallValue 5*1*3 = 15, ballRedValue 3, which is raised to 10.
		/// </summary>
		public static void UpdateFireStatsEasy() {
			// The integer sum is stored in a float, so the division below is floating-point.
			bulletsPerSecond = initialFireFrequency + Stats.instance.bulletFrequencyUpgradesBought;
			fireInterval = 1/bulletsPerSecond;
			// Caps the rate the interval allows at 20 shots a second. At 40 bullets per second the
			// 0.025 s interval is raised to 0.05 s, while the ball values below still use the full
			// 40.
			fireInterval = Mathf.Max(fireInterval, .05f);

			firePower = initialFirePower + Stats.instance.bulletPowerUpgradesBought*additionalFirePowerPerUpgrade;
			coinSpeed = initialCoinSpeed + Stats.instance.coinUpgradesBought*additionalCoinSpeedPerUpgrade;
			offlineSpeed = initialOfflineCoinsPerHour + Stats.instance.offlineUpgradesBought*additionalOfflineCoinsPerUpgrade;

			// The casts truncate toward zero, and the floor of 10 keeps ballRedValue from dropping
			// to small values at low upgrade counts.
			maxBallValue = (int)(5*firePower * bulletsPerSecond);
			ballRedValue = (int)(1*firePower * bulletsPerSecond);
			ballRedValue = Mathf.Max(10, ballRedValue);
		}

		public static void UpdateFireStatsNormal() {
			bulletsPerSecond = initialFireFrequency + Stats.instance.bulletFrequencyUpgradesBought;
			fireInterval = 1/bulletsPerSecond;
			fireInterval = Mathf.Max(fireInterval, .05f);

			firePower = initialFirePower + Stats.instance.bulletPowerUpgradesBought*additionalFirePowerPerUpgrade;
			coinSpeed = initialCoinSpeed + Stats.instance.coinUpgradesBought*additionalCoinSpeedPerUpgrade;
			offlineSpeed = initialOfflineCoinsPerHour + Stats.instance.offlineUpgradesBought*additionalOfflineCoinsPerUpgrade;
			

			// Same as the easy variant except for the factor 6, so with no upgrades maxBallValue
			// is 18 instead of 15.
			maxBallValue = (int)(6*firePower * bulletsPerSecond);
			ballRedValue = (int)(1*firePower * bulletsPerSecond);
			ballRedValue = Mathf.Max(10, ballRedValue);
		}

		public static void UpdateFireStatsLevels() {
			bulletsPerSecond = initialFireFrequency + Stats.instance.bulletFrequencyUpgradesBought;
			fireInterval = 1/bulletsPerSecond;
			fireInterval = Mathf.Max(fireInterval, .05f);

			firePower = initialFirePower + Stats.instance.bulletPowerUpgradesBought*additionalFirePowerPerUpgrade;
			coinSpeed = initialCoinSpeed + Stats.instance.coinUpgradesBought*additionalCoinSpeedPerUpgrade;
			offlineSpeed = initialOfflineCoinsPerHour + Stats.instance.offlineUpgradesBought*additionalOfflineCoinsPerUpgrade;
			

			// Ball values follow the power owned when the level began. Power bought mid-level
			// raises firePower but not maxBallValue or ballRedValue.
			firePowerAtStartOfLevel = initialFirePower + Stats.instance.bulletPowerUpgradesBoughtAtLevelStart*additionalFirePowerPerUpgrade;
			maxBallValue = (int)(5*firePowerAtStartOfLevel * bulletsPerSecond);
			ballRedValue = (int)(1*firePowerAtStartOfLevel * bulletsPerSecond);
			ballRedValue = Mathf.Max(10, ballRedValue);
		}

        /// <summary>
        /// Returns 2 to the power size-1 by repeated doubling: size 4 gives 8, and a size of 1 or
        /// less skips the loop and gives 1; sizes above 31 exceed the int range.
        /// </summary>
        public static int CalcNrOfContainedBallsForSize(int size) {
            int nr = 1;
            for (int i=1;i<size;i++) {
                nr *= 2;
            }
            return nr;
        }
	}
}
