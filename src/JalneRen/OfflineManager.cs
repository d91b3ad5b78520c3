using UnityEngine;
using System;
using JsonFx.Json;
using System.Text;

namespace JalneRen
{
		///
		///We must manually save this so that Unity's serialization does not choke on what we save.
		///When restoring from a file, we must be careful to restore any Data objects
		///
		///
		public class OfflineManager
		{

				private static OfflineManager _instance;

				private const string _key = "Offline";



				//
				// don't change the variables below here
				//

				public bool payoutNeeded = false;
				/// <summary>
				/// A freshly built instance counts from the moment it was created, so a first run
				/// has no offline time behind it.
				/// </summary>
				public DateTime lastPayoutTime = DateTime.Now;

				// constructor
				public OfflineManager()
				{
				}


				public void Load()
				{
						SavedData savedData = SavedData.Load(_key);

						if (savedData != null)
						{
								try
								{
										JsonReaderSettings readerSettings = new JsonReaderSettings();
										// Save writes dates through the same converter, so reading
										// must register it too or the y/m/d/hh/mm/ss object will
										// not map back to a DateTime.
										readerSettings.AddTypeConverter(new DateTimeConverter());
										JsonReader reader = new JsonReader(savedData.decryptedData, readerSettings);
										_instance = reader.Deserialize<OfflineManager>();
								}
								catch (Exception e)
								{
										Debug.Log(string.Empty + e);
										_instance = new OfflineManager();
								}
						}
						else
						{
								// if there was no save file    
								_instance = new OfflineManager();
						}

						// Every load marks a payout as due, whether the data was restored,
						// unreadable or missing.
						_instance.payoutNeeded = true;

				}

				public void Save()
				{
						StringBuilder sb = new StringBuilder();
						JsonWriterSettings writerSettings = new JsonWriterSettings();
						writerSettings.AddTypeConverter(new DateTimeConverter());
						JsonWriter jsonWriter = new JsonWriter(sb, writerSettings);
						jsonWriter.Write(_instance);
						SavedData.Save(sb.ToString(), _key);
				}


				public void Reset()
				{
						// create a new instance to overwrite any previous values
						_instance = new OfflineManager();
						Save();
				}


				public double GetSecondsSinceLastPayout()
				{
						// Uses UnbiasedTime rather than the device clock. The stored time has
						// whole-second precision because the converter drops milliseconds.
						return (UnbiasedTime.Instance.Now() - instance.lastPayoutTime).TotalSeconds;
				}

				public double GetMinutesSinceLastPayout()
				{
						return (UnbiasedTime.Instance.Now() - instance.lastPayoutTime).TotalMinutes;
				}

				public void PayoutDone()
				{
						instance.lastPayoutTime = UnbiasedTime.Instance.Now();
						// Save writes the shared instance, so call this on instance for the
						// cleared flag to be persisted.
						payoutNeeded = false;
						Save();
				}


				//**********************************************
				//
				//  Properties
				//
				//**********************************************
				//

				public static OfflineManager instance
				{
						get
						{
								if (_instance == null)
								{
										_instance = new OfflineManager();
								}
								return _instance;
						}
				}

		}



}
