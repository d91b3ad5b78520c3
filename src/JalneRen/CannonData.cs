/*
 * Keeps the cannon catalogue as CannonInfo records in a static list and an id lookup. Load
 * restores saved records through SavedData and falls back to Reset when the save is missing or
 * unreadable. Init then rebuilds the list from the Data/Cannons resource, so layout fields come
 * from the asset while the saved unlocked flags and use counts survive. Queries pick cannons by
 * index, id or unlock state, and changes are written back with Save. Access goes through the
 * lazily created instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace JalneRen {
/// <summary>
/// One cannon's sprite names and layout offsets from the resource file, plus the persisted unlocked
/// flag and used count.
/// </summary>
public class CannonInfo {
	public string cannonId;
	public string cannonElement;
	public string wheelElement;
	public bool rotateWheels;
	public bool unlocked;
	public float shadowWidth;
	public float cannonY;
	public float wheelLeftX;
	public float wheelRightX;
	public float wheelsY;
	public int used;
}

public class CannonData {
	private const string _keyCannonData = "Cannons";
	private static CannonData _instance;

	/// <summary>
	/// These are static, so every CannonData shares them. _cannons follows the resource order,
	/// while _cannonsById can also keep saved ids that the resource no longer lists.
	/// </summary>
	static List<CannonInfo> _cannons = new List<CannonInfo>();
	static Dictionary<string, CannonInfo> _cannonsById = new Dictionary<string, CannonInfo>();

	public CannonData () {

	}

	public void Load () {
		SavedData savedData = SavedData.Load(_keyCannonData);
		if (savedData != null) {
			try {
				CannonInfo[] data = JsonFx.Json.JsonReader.Deserialize<CannonInfo[]>(savedData.decryptedData);
				foreach (CannonInfo cannonInfo in data) {
					_cannons.Add(cannonInfo);
					_cannonsById.Add(cannonInfo.cannonId, cannonInfo);
				}
			} catch (Exception exception) {
				UnityEngine.Debug.Log(string.Empty + exception);
				// Reset clears both collections, so any records added before the failure are
				// dropped.
				Reset();
			}
		} else {
			Reset();
		}

		Init();
	}
	public void Save () {
		SavedData.Save(_cannons, _keyCannonData);
	}
	public void Reset () {
		_cannons.Clear();
		_cannonsById.Clear();
		// Reset reaches Init through _instance, so it expects the singleton to exist already.
		UnityEngine.PlayerPrefs.DeleteKey(_keyCannonData);
		_instance.Init();
		Save();
	}

	void AddCannonInfo (string cannonId, string cannonElement, string wheelElement, bool rotateWheels, float shadowWidth, float cannonY, float wheelLeftX, float wheelRightX, float wheelsY) {
		CannonInfo info = null;
		// An existing record, for example one from a save, is reused. It keeps its unlocked and
		// used values while every layout field is overwritten, and Default is always forced
		// unlocked.
		if (_cannonsById.ContainsKey(cannonId)) {
			info = _cannonsById[cannonId];
		} else {
			info = new CannonInfo();
			_cannonsById.Add(cannonId, info);
		}
		_cannons.Add(info);
		info.cannonId = cannonId;
		info.cannonElement = cannonElement;
		info.wheelElement = wheelElement;
		info.rotateWheels = rotateWheels;
		info.shadowWidth = shadowWidth;
		info.cannonY = cannonY;
		info.wheelLeftX = wheelLeftX;
		info.wheelRightX = wheelRightX;
		info.wheelsY = wheelsY;

		if (info.cannonId.Equals("Default")) {
			info.unlocked = true;
		}
	}

	public void Init () {
		// Only the list is cleared, so Reset followed by Load's own Init call does not duplicate
		// entries; dictionary records are reused by AddCannonInfo.
		_cannons.Clear();
		UnityEngine.TextAsset theAsset = (UnityEngine.TextAsset)UnityEngine.Resources.Load("Data/Cannons", typeof(UnityEngine.TextAsset));
		Dictionary<string, object> jsonDict = MiniJsonExtensions.dictionaryFromJson(theAsset.text);
		Dictionary<string, object> cannons = (Dictionary<string, object>)jsonDict[_keyCannonData];

		foreach (KeyValuePair<string, object> kp in cannons) {
			string cannonId = kp.Key;
			IDictionary cannonInfoDict = (IDictionary)kp.Value;
			string cannonElement = (string)cannonInfoDict["cannonElement"];
			string wheelElement = (string)cannonInfoDict["wheelElement"];
			string rotateWheels = (string)cannonInfoDict["rotateWheels"];
			// Numeric fields are stored as strings and parsed with the invariant culture, so
			// decimal points read the same under any device locale. rotateWheels is true only for
			// the exact string "true".
			float shadowWidth = float.Parse((string)cannonInfoDict["shadowWidth"], System.Globalization.CultureInfo.InvariantCulture);
			float cannonY = float.Parse((string)cannonInfoDict["cannonY"], System.Globalization.CultureInfo.InvariantCulture);
			float wheelLeftX = float.Parse((string)cannonInfoDict["wheelLeftX"], System.Globalization.CultureInfo.InvariantCulture);
			float wheelRightX = float.Parse((string)cannonInfoDict["wheelRightX"], System.Globalization.CultureInfo.InvariantCulture);
			float wheelsY = float.Parse((string)cannonInfoDict["wheelsY"], System.Globalization.CultureInfo.InvariantCulture);

			AddCannonInfo(cannonId, cannonElement, wheelElement, rotateWheels == "true", shadowWidth, cannonY, wheelLeftX, wheelRightX, wheelsY);
		}

		UnityEngine.Resources.UnloadAsset(theAsset);
	}

	public CannonInfo GetCannonInfo (int idx) {
		// Returns null for an index at or beyond the count.
		if (idx < _cannons.Count) {
			return _cannons[idx];
		}
		return null;
	}
	public CannonInfo GetCannonInfo (string cannonId) {
		if (_cannonsById.ContainsKey(cannonId)) {
			return _cannonsById[cannonId];
		}
		return null;
	}
	public int GetCannonCount () {
		return _cannons.Count;
	}
	public string GetActiveCannonId () {
		// A null or empty setting is replaced with Default and written back to Settings.
		if (Settings.instance.activeCannon == null || Settings.instance.activeCannon.Equals(string.Empty)) {
			Settings.instance.activeCannon = "Default";
		}
		return Settings.instance.activeCannon;
	}
	public int CountCannonsLeftToUnlock () {
		int count = 0;
		foreach (CannonInfo cannonInfo in _cannons) {
			if (!cannonInfo.unlocked) {
				count++;
			}
		}
		return count;
	}
	public int CountUnlockedCannons () {
		int count = 0;
		foreach (CannonInfo cannonInfo in _cannons) {
			if (cannonInfo.unlocked) {
				count++;
			}
		}
		return count;
	}

	public CannonInfo GetRandomUnlockedCannonInfo () {
		ShuffleBag<string> shuffleBag = new ShuffleBag<string>();
		bool foundUnlocked = false;
		foreach (CannonInfo cannonInfo in _cannons) {
			if (cannonInfo.unlocked) {
				shuffleBag.Add(cannonInfo.cannonId, 1);
				foundUnlocked = true;
			}
		}
		// When nothing is unlocked, the first listed cannon is returned instead.
		if (!foundUnlocked) {
			shuffleBag.Add(_cannons[0].cannonId, 1);
		}
		return GetCannonInfo(shuffleBag.Next());
	}

	public CannonInfo GetRandomLockedCannonInfo () {
		ShuffleBag<string> shuffleBag = new ShuffleBag<string>();
		bool foundLocked = false;
		foreach (CannonInfo cannonInfo in _cannons) {
			if (!cannonInfo.unlocked) {
				shuffleBag.Add(cannonInfo.cannonId, 1);
				foundLocked = true;
			}
		}
		// Returns null once every cannon is unlocked.
		if (!foundLocked) {
			return null;
		}
		return GetCannonInfo(shuffleBag.Next());
	}

	public void UnlockAllCannons () {
		foreach (CannonInfo cannonInfo in _cannons) {
			cannonInfo.unlocked = true;
		}
		Save();
	}

	public void IncCurrentCannonUse () {
		string cannonId = GetActiveCannonId();
		CannonInfo cannonInfo = GetCannonInfo(cannonId);
		// Only unlocked cannons are counted, but the save is written either way.
		if (cannonInfo != null && cannonInfo.unlocked) {
			cannonInfo.used++;
		}
		_instance.Save();
	}

	public static CannonData instance {
		get {
			if (_instance == null) {
				_instance = new CannonData();
			}
			return _instance;
		}
	}
}


}
