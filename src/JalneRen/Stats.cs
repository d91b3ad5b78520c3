/*
 * Persists player progress as one shared Stats object, stored as JSON under the "Stats" key
 * through SavedData; DateTimeConverter lets the JSON reader and writer handle DateTime fields.
 * Load replaces the shared instance from the save, or with a fresh one when the save is missing or
 * unreadable. It then rolls over daily, session, game and level state and subscribes to remote
 * setting updates, which overwrite the pricing and payout tuning. The reset methods, UpdateRecords
 * and the price calculators work on the shared fields, and most changes end in Save, which writes
 * the shared instance.
 */
using UnityEngine;
using System;
using JsonFx.Json;
using System.Text;
using System.Collections.Generic;

namespace JalneRen
{
    /// <summary>
    /// Turns a DateTime into six integer parts and back, so the JSON holds year, month, day, hour,
    /// minute and second as separate fields; fractions of a second and the DateTime kind are not
    /// kept, and a value read back has an unspecified kind.
    /// </summary>
    public class DateTimeConverter : JsonConverter
    {

        //**********************************************
        //
        //  Constructors
        //
        //**********************************************        

        public DateTimeConverter() : base()
        { }


        //**********************************************
        //
        //  Public Methods
        //
        //**********************************************        

        public override bool CanConvert(Type t)
        {
            return t == typeof(DateTime);
        }

        public override Dictionary<string, object> WriteJson(Type type, object value)
        {
            DateTime date = (DateTime)value;

            // ReadJson looks up these same six keys, so a key renamed here would be missing when
            // an older save is read.
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields.Add("y", date.Year);
            fields.Add("m", date.Month);
            fields.Add("d", date.Day);
            fields.Add("hh", date.Hour);
            fields.Add("mm", date.Minute);
            fields.Add("ss", date.Second);

            return fields;
        }

        public override object ReadJson(Type type, Dictionary<string, object> value)
        {
            // Parsing the ToString text accepts whatever numeric type the reader produced; a
            // missing key or non-integer text throws, which Stats.Load catches by starting from a
            // fresh Stats.
            int year = Int32.Parse(value["y"].ToString());
            int month = Int32.Parse(value["m"].ToString());
            int day = Int32.Parse(value["d"].ToString());
            int hour = Int32.Parse(value["hh"].ToString());
            int minute = Int32.Parse(value["mm"].ToString());
            int second = Int32.Parse(value["ss"].ToString());
            return new DateTime(year, month, day, hour, minute, second);
        }

    }



    /// <summary>
    /// Every public field below is written to and read from the save by name, so renaming or
    /// retyping one changes how existing saves load.
    /// </summary>
    public class Stats
    {

        /// <summary>
        /// Created eagerly, so instance is never null before Load; Load and Reset swap in another
        /// object, and references taken earlier keep the old one.
        /// </summary>
        private static Stats _instance = new Stats();

        private const string _key = "Stats";

        /// <summary>
        /// These defaults are both the initial values of the matching fields and the fallbacks
        /// HandleRemoteUpdate uses when a remote key is absent.
        /// </summary>
        public static int defaultStartPrice = 5;
        public static float defaultMultiplierStart = 1.2f;
        public static float defaultMultiplierEnd = 1.08f;
        public static float defaultMultiplierDecl = 0.01f;
        public static int defaultMaxOfflinePayoutMinutes = 180;
        public static int defaultCoinsPerHour = 175;
        public static float defaultCoinMultiplier = 1;
        public static float defaultCoinMultiplierTime = 12;

        public static bool defaultEnableExtraLivesForAll = false;

        //**********************************************
        //
        //  Event Handlers
        //
        //**********************************************     

        public delegate void StatsEventHandler();
        public event StatsEventHandler StatsUpdated;



        //
        // don't change the variables below here
        //

        public int gamesPlayed = 0;
        /// <summary>
        /// The last 12 scores, oldest first; recentScoreIdx counts filled slots up to 12.
        /// </summary>
        public int[] recentScores = new int[12];
        /// <summary>
        /// A new Stats starts at DateTime.MinValue, so its first day check sees a gap of many days
        /// and sets the streak to 1.
        /// </summary>
        public DateTime lastPlayedDate;
        public int consecutiveDays = 1;
        /// <summary>
        /// When true, the next ResetSessionRecord keeps the session record, then clears this flag.
        /// </summary>
        public bool skipNextSessionReset = false;

        public long scoreLevel = 0;
        public long scoreGame = 0;
        public long scoreLast = 0;
        public long scorePrevious = 0;
        public long scoreRecord = 0;
        /// <summary>
        /// Each Previous field gets the current value in ResetForNewGame, but only when that value
        /// is above zero.
        /// </summary>
        public long scoreRecordPrevious = 0;
        public long scoreSessionRecord = 0;
        public long scoreSessionRecordPrevious = 0;
        public long scoreDailyRecord = 0;
        public long scoreDailyRecordPrevious = 0;
        public long ballsBlastedTotal = 0;
        public int bulletFrequencyUpgradesBought = 0;
        public int bulletPowerUpgradesBought = 0;
        public int offlineUpgradesBought = 0;
        public int coinsCollectedTotal = 0;
        public int coinsCollectedGame = 0;
        public int coinUpgradesBought = 0;
        public long coinsBalance = 0;
        public long heartsBalance = 0;
        public long heartsBoughtTotal = 0;
        public int recentScoreIdx = 0;
        public int currentLevel = 1;
        public int currentLevelAttempts = 0;
        public int ballsNeededInCurrentLevel = 0;
        public int ballsPoppedInCurrentLevel = 0;
        public int bossPowerInCurrentLevel = 0;
        public int bossPowerHitsInCurrentLevel = 0;

        /// <summary>
        /// Load fills these from the current counts for saves that have games played but still hold
        /// zero here.
        /// </summary>
        public int bulletFrequencyUpgradesBoughtAtLevelStart = 0;
        public int bulletPowerUpgradesBoughtAtLevelStart = 0;

        public int consecutiveDaysRecord = 0;

        public int nrOfUsedThemes;

        public int startPrice = defaultStartPrice;

        public float multiplierStart = defaultMultiplierStart;
        public float multiplierEnd = defaultMultiplierEnd;
        public float multiplierDecl = defaultMultiplierDecl;


        // max number of minutes the user can be offline and have it count
        public int maxOfflinePayoutMinutes = defaultMaxOfflinePayoutMinutes;


        public int baseCoinsPerHour = defaultCoinsPerHour;
        public float coinMultiplier = defaultCoinMultiplier;
        public float coinMultiplierTime = defaultCoinMultiplierTime;

        /// <summary>
        /// Compared against maxPlayTimeWithNoFreeUpgrade in CheckForFreeUpgrade; zeroed when an
        /// offer is made, after which the threshold is redrawn.
        /// </summary>
        public float playTimeWithNoFreeUpgrade = 0;
        public float maxPlayTimeWithNoFreeUpgrade = 5 * 60;
        /// <summary>
        /// Free upgrade code: 0 none, 1 bullet frequency, 2 bullet power, 3 coins, 4 offline; the
        /// matching CalcCurrent price method returns 0 for it.
        /// </summary>
        public int currentFreeUpgradeAvailable = 0;

        public bool enableExtraLivesForAll = defaultEnableExtraLivesForAll;

        public bool levelModeEnabed = false;



        // constructor
        public Stats()
        {
        }


        public void Load()
        {
            SavedData savedData = SavedData.Load(_key);

            if (savedData != null)
            {
                try
                {
                    // Registered as in Save, so the six-field date objects written there are read
                    // back as DateTime values.
                    JsonReaderSettings readerSettings = new JsonReaderSettings();
                    readerSettings.AddTypeConverter(new DateTimeConverter());
                    JsonReader reader = new JsonReader(savedData.decryptedData, readerSettings);
                    _instance = reader.Deserialize<Stats>();
                }
                catch (Exception)
                {
                    _instance = new Stats();
                }
            }
            else
            {
                // if there was no save file    
                _instance = new Stats();
            }

            // The day check comes first so a new day clears the daily record, and the session
            // reset clears the session record, before ResetForNewGame copies nonzero records into
            // the Previous fields.
            CheckDailyRecordAndConsecutiveDays();
            _instance.ResetSessionRecord();
            _instance.ResetForNewGame();
            _instance.ResetForNewLevel();

            // Fills the level-start snapshots from the current counts, e.g. 4 frequency and 2
            // power upgrades give snapshots 4 and 2, then saves.
            if (_instance.gamesPlayed > 0)
            {
                if (_instance.bulletFrequencyUpgradesBoughtAtLevelStart == 0)
                {
                    // The player's been playing before this update was released, we need to set these values from before if we
                    // havn't been saved before later on
                    _instance.bulletFrequencyUpgradesBoughtAtLevelStart = _instance.bulletFrequencyUpgradesBought;
                    _instance.bulletPowerUpgradesBoughtAtLevelStart = _instance.bulletPowerUpgradesBought;
                    _instance.Save();
                }
            }
            RemoteSettings.Updated += HandleRemoteUpdate;
        }


        /// <summary>
        /// Takes each remote value or its static default when the key is missing, then saves and
        /// raises StatsUpdated. Extra lives can only be switched on here: a false remote value
        /// leaves Core.extraLivesEnabled as it was.
        /// </summary>
        private void HandleRemoteUpdate()
        {
            _instance.startPrice = RemoteSettings.GetInt("startPrice", defaultStartPrice);
            _instance.multiplierStart = RemoteSettings.GetFloat("multiplierStart", defaultMultiplierStart);
            _instance.multiplierEnd = RemoteSettings.GetFloat("multiplierEnd", defaultMultiplierEnd);
            _instance.multiplierDecl = RemoteSettings.GetFloat("multiplierDecl", defaultMultiplierDecl);

            _instance.maxOfflinePayoutMinutes = RemoteSettings.GetInt("maxOfflinePayoutMinutes", defaultMaxOfflinePayoutMinutes);

            _instance.baseCoinsPerHour = RemoteSettings.GetInt("baseCoinsPerHour", defaultCoinsPerHour);
            _instance.coinMultiplier = RemoteSettings.GetFloat("coinMultiplier", defaultCoinMultiplier);

            _instance.coinMultiplierTime = RemoteSettings.GetFloat("coinMultiplierTime", defaultCoinMultiplierTime);

            _instance.enableExtraLivesForAll = RemoteSettings.GetBool("enableExtraLivesForAll", defaultEnableExtraLivesForAll);
            if(_instance.enableExtraLivesForAll)
            {
                if(!Core.extraLivesEnabled)
                {
                    Core.extraLivesEnabled = true;
                }
            } 

            _instance.Save();

            if (_instance.StatsUpdated != null)
            {
                _instance.StatsUpdated();
            }
        }


        /// <summary>
        /// Serializes the shared instance, whichever object this is called on, with the date
        /// converter, and hands the JSON text to SavedData.
        /// </summary>
        public void Save()
        {
            StringBuilder sb = new StringBuilder();
            JsonWriterSettings writerSettings = new JsonWriterSettings();
            writerSettings.AddTypeConverter(new DateTimeConverter());
            JsonWriter jsonWriter = new JsonWriter(sb, writerSettings);
            jsonWriter.Write(_instance);
            SavedData.Save(sb.ToString(), _key);
        }


        /// <summary>
        /// Overwrites the save with defaults, including a lastPlayedDate of DateTime.MinValue.
        /// </summary>
        public void Reset()
        {
            // create a new instance to overwrite any previous values
            _instance = new Stats();
            Save();
        }


        /// <summary>
        /// Carries each nonzero score or record into its Previous field: scoreLast 0 leaves
        /// scorePrevious unchanged, scoreLast 120 sets it to 120.
        /// </summary>
        public void ResetForNewGame()
        {
            scoreGame = 0;
            coinsCollectedGame = 0;

            if (scoreLast > 0)
            {
                scorePrevious = scoreLast;
            }
            if (scoreRecord > 0)
            {
                scoreRecordPrevious = scoreRecord;
            }
            if (scoreSessionRecord > 0)
            {
                scoreSessionRecordPrevious = scoreSessionRecord;
            }
            if (scoreDailyRecord > 0)
            {
                scoreDailyRecordPrevious = scoreDailyRecord;
            }

            // Runs after the copy, so on a new day the daily record and its Previous copy both end
            // at zero.
            CheckDailyRecordAndConsecutiveDays();
            ballsPoppedInCurrentLevel = 0;

            instance.Save();
        }


        public void ResetForNewLevel()
        {
            scoreLevel = 0;
            CheckDailyRecordAndConsecutiveDays();
            ballsPoppedInCurrentLevel = 0;

            instance.Save();
        }

        /// <summary>
        /// Whether or not the clear is skipped, the flag ends false, so at most one reset is
        /// skipped.
        /// </summary>
        public void ResetSessionRecord()
        {
            if (!skipNextSessionReset)
            {
                _instance.scoreSessionRecord = 0;
                _instance.scoreSessionRecordPrevious = 0;
            }
            skipNextSessionReset = false;
        }


        /// <summary>
        /// Extends, keeps or restarts the streak, raises the streak record, and clears the daily
        /// records on a new date. Example: last played yesterday gives days 1 and consecutiveDays
        /// goes from 3 to 4; a 3-day gap sets it to 1.
        /// </summary>
        public void CheckDailyRecordAndConsecutiveDays()
        {
            DateTime today = DateTime.Today;
            // Both dates are midnight values, so this is a whole day count; a saved date after
            // today gives a negative count, which restarts the streak.
            int days = (int)(today - _instance.lastPlayedDate).TotalDays;

            if (days == 0)
            {
                // do nothing
            }
            else if (days == 1)
            {
                // increment consecutive days
                _instance.consecutiveDays++;

            }
            else
            {
                // reset consecutive days
                _instance.consecutiveDays = 1;
            }

            if (_instance.consecutiveDays > _instance.consecutiveDaysRecord)
            {
                _instance.consecutiveDaysRecord = _instance.consecutiveDays;
            }

            if (today.Date != _instance.lastPlayedDate)
            {
                _instance.scoreDailyRecord = 0;
                _instance.scoreDailyRecordPrevious = 0;
            }
            _instance.lastPlayedDate = today;
        }


        //**********************************************
        //
        //  Methods
        //
        //**********************************************
        //

        public void UpdateRecords()
        {
            // Expects scoreLast to hold the finished score; it raises each all-time, daily and
            // session record it beats, while ties change nothing.
            if (scoreLast > scoreRecord)
            {
                scoreRecord = scoreLast;
            }
            if (scoreLast > scoreDailyRecord)
            {
                scoreDailyRecord = scoreLast;
            }
            if (scoreLast > scoreSessionRecord)
            {
                scoreSessionRecord = scoreLast;
            }

            // Once all 12 slots are filled, every score moves down one place, the oldest is
            // dropped and the new one goes last, leaving recentScoreIdx at 12.
            if (recentScoreIdx >= recentScores.Length)
            {
                // shift down the values
                for (int i = 0; i < recentScores.Length - 1; i++)
                {
                    recentScores[i] = recentScores[i + 1];
                }
                recentScores[recentScores.Length - 1] = (int)scoreLast;
            }
            else
            {
                recentScores[recentScoreIdx++] = (int)scoreLast;
            }

        }


        //**********************************************
        //
        //  Properties
        //
        //**********************************************
        //

        public static Stats instance
        {
            get
            {
                return _instance;
            }
        }


        /// <summary>
        /// The slot before recentScoreIdx is the newest score both while filling and once full
        /// (index 11); with no scores yet this returns 0.
        /// </summary>
        public int mostRecentScore
        {
            get
            {
                if (recentScoreIdx > 0)
                {
                    return recentScores[recentScoreIdx - 1];
                }
                else
                {
                    return 0;
                }
            }
        }


        public int bulletPowerUpgradesPercentage
        {
            get
            {
                return 100 + _instance.bulletPowerUpgradesBought * 10;
            }
        }

        public int coinsUpgradesPercentage
        {
            get
            {
                return 100 + _instance.coinUpgradesBought * 10;
            }
        }

        public int bulletsPerSecond
        {
            get
            {
                return _instance.bulletFrequencyUpgradesBought + Core.initialFireFrequency;
            }
        }



        /// <summary>
        /// The first two upgrades cost 1 and 3; after that startPrice is multiplied once per
        /// upgrade bought, by a multiplier that drops by multiplierDecl each step but not below
        /// multiplierEnd. With defaults and 2 bought: 5 × 1.2 = 6, 6 × 1.19 = 7.14, truncated to 7;
        /// with 3 bought, 7.14 × 1.18 ≈ 8.43 gives 8.
        /// </summary>
        private long CalcPrice(long startPrice, float multiplierStart, float multiplierEnd, float multiplierDecl, int upgradesBought)
        {
            if (upgradesBought == 0)
            {
                return 1;
            }
            else if (upgradesBought == 1)
            {
                return 3;
            }
            else
            {
                double newPrice = startPrice;
                float multiplier = multiplierStart;

                for (int i = 0; i < upgradesBought; i++)
                {
                    newPrice *= multiplier;
                    multiplier -= multiplierDecl;
                    multiplier = Mathf.Max(multiplier, multiplierEnd);
                }
                return (long)newPrice;
            }
        }


        public long CalcCurrentBulletFrequencePrice()
        {
            if (currentFreeUpgradeAvailable == 1)
                return 0;

            return CalcPrice(startPrice, multiplierStart, multiplierEnd, multiplierDecl, bulletFrequencyUpgradesBought);
        }


        public long CalcCurrentBulletPowerPrice()
        {
            if (currentFreeUpgradeAvailable == 2)
                return 0;
            
            return CalcPrice(startPrice, multiplierStart, multiplierEnd, multiplierDecl, bulletPowerUpgradesBought);
        }


        public long CalcCurrentCoinUpgradePrice()
        {
            if (currentFreeUpgradeAvailable == 3)
                return 0;

            return CalcPrice(startPrice, multiplierStart, multiplierEnd, multiplierDecl, coinUpgradesBought);
        }

        public long CalcCurrentOfflineUpgradePrice()
        {
            if (currentFreeUpgradeAvailable == 4)
                return 0;

            return CalcPrice(startPrice, multiplierStart, multiplierEnd, multiplierDecl, offlineUpgradesBought);
        }

        /// <summary>
        /// Starts at 50 and doubles for each unlocked cannon beyond the first, capped at 10000: 3
        /// unlocked give 200, 8 give 6400, and 9 or more hit the cap; with 0 or 1 unlocked the
        /// price is 50.
        /// </summary>
        public long CalcCurrentCannonPrice()
        {
            long price = 50;
            for (int i = 0; i < CannonData.instance.CountUnlockedCannons() - 1; i++)
            {
                price *= 2;
            }
            price = System.Math.Min(price, 10000);
            return price;
        }





        /// <summary>
        /// Premium players never get an offer; otherwise one is made once enough play time has
        /// built up and a rewarded video is available, and an open offer is withdrawn when none is.
        /// </summary>
        public void CheckForFreeUpgrade()
        {
            if (VoodooSauce.IsPremium())
            {
                currentFreeUpgradeAvailable = 0;
                return;
            }

            if (currentFreeUpgradeAvailable == 0)
            {
                if (playTimeWithNoFreeUpgrade >= maxPlayTimeWithNoFreeUpgrade && VoodooSauce.IsRewardedVideoAvailable())
                {
                    if (instance.bulletFrequencyUpgradesBought >= Core.maxBulletFrequencyUpgrades)
                        currentFreeUpgradeAvailable = 2 + NMRandom.Int(3);
                    else
                        currentFreeUpgradeAvailable = 1 + NMRandom.Int(4);

                    playTimeWithNoFreeUpgrade = 0;
                    // The upper bound grows by 2 per upgrade bought across all four kinds, capped
                    // at 1800: 20 upgrades give 220, and 810 or more hit the cap; the new
                    // threshold is drawn between 180 and that bound.
                    float maxTime = 180 + (bulletFrequencyUpgradesBought + bulletPowerUpgradesBought + coinUpgradesBought + offlineUpgradesBought) * 2;      // more time until next gift, the more upgrades player has
                    maxTime = Mathf.Min(maxTime, 30 * 60);
                    maxPlayTimeWithNoFreeUpgrade = NMRandom.Range(3*60f, maxTime);
                }
            }
            else  // if there's an available offering
            {
                if (!VoodooSauce.IsRewardedVideoAvailable())    // remove offering if rewarded video disappeared
                {
                    currentFreeUpgradeAvailable = 0;
                    return;
                }
            }
        }


        /// <summary>
        /// With bosses enabled, levels 5, 10, 15 and so on are boss levels.
        /// </summary>
        public bool IsBossLevel()
        {
            return Core.bossesEnabled && _instance.currentLevel % 5 == 0;
        }

    }



}
