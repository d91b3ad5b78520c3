using UnityEngine;
using System;
using JsonFx.Json;

namespace JalneRen
{
    ///
    ///We must manually save this so that Unity's serialization does not choke on what we save.
    ///When restoring from a file, we must be careful to restore any Data objects
    ///
    ///
    public class Settings
    {
        private static Settings _instance;

        private const string _key = "Settings";


        //
        // don't change the variables below here
        //

        public bool remindersOn = false;

        //
        // player settings
        //
        public bool soundFxOn = true;
        public bool musicOn = true;
        public bool vibrationOn = true;
        public QualityLevel qualityLevel = QualityLevel.High;
        public string language = string.Empty;
        public string activeTheme = string.Empty;
        public bool randomizeTheme = true;

        public string activeCannon = string.Empty;
        public bool randomizeCannon = true;

        public bool isVibrationAvailable = true;

        // constructor
        public Settings()
        {
        }


        public void Load()
        {
            SavedData savedData = SavedData.Load(_key);

            if (savedData != null)
            {
                try
                {
                    // Settings holds no DateTime fields, so no converter is registered. A parse
                    // failure is only logged, and defaults are used.
                    _instance = JsonReader.Deserialize<Settings>(savedData.decryptedData);
                }
                catch (Exception e)
                {
                    Debug.Log(string.Empty + e);
                    _instance = new Settings();
                }
            }
            else
            {
                // if there was no save file    
                _instance = new Settings();
            }
        }


        public void Save()
        {
            // Writes this object, not _instance, so call it on instance to persist the loaded
            // copy.
            SavedData.Save(this, _key);
        }


        /// <summary>
        /// Replaces the shared instance with defaults and writes them straight away, so the old
        /// save is lost.
        /// </summary>
        public void Reset()
        {
            // create a new instance to overwrite any previous values
            _instance = new Settings();
            _instance.Save();
        }


        //**********************************************
        //
        //  Properties
        //
        //**********************************************
        //

        public static Settings instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Settings();
                }
                return _instance;
            }
        }

    }



}
