/*
 * Holds the theme records and the effects that go with them. ThemeData is a lazily created shared
 * instance over two static collections: a list of themes and an index by id. Load merges saved
 * progress with the theme definitions bundled in the Data/Themes resource. Its other methods query
 * unlock and use state, change it, and save it. ThemeEffect and its subclasses pool the flash,
 * blast, spike, splatter and confetti visuals spawned when a ball bursts, and Waves draws the
 * scrolling wave row that Shark sails through.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JalneRen
{
	/// <summary>
	/// One theme: its definition fields are refreshed from the resource on each Init, while unlock,
	/// use and selection state are what get saved.
	/// </summary>
	public class ThemeInfo
	{
		public string themeId;
		public string textId;
		public bool unlocked = false;
		public bool unlockAnimationDone = false;
		public int used = 0;
		public int record = 0;
		
		public float ballTextOffsetY;
		public float backgroundOffsetY;
		
		public string unlockStat;
		public int unlockValue;
		public bool selected;
		
		public string backgroundTopElement;
		public string backgroundBottomElement;
		public string backgroundTileElement;
		public string backgroundStretchedElement;
		public string cloudElement;
		public string ballElement;
		public string ballHighlightElement;
		
		/// <summary>
		/// Reads the Stats member named by unlockStat through reflection, trying a field first and
		/// then a property. Only int or long values count; anything else, or no matching member,
		/// logs a warning and yields 0.
		/// </summary>
		public long GetCurrentValue()
		{
			FieldInfo field = Stats.instance.GetType().GetField(unlockStat);
			if (field != null)
			{
				object value = field.GetValue(Stats.instance);
				Type type = value.GetType();
				if (type.Equals(typeof(int)) || type.Equals(typeof(long)))
				{
					return Convert.ToInt64(value);
				}
			}
			
			PropertyInfo prop = Stats.instance.GetType().GetProperty(unlockStat);
			if (prop != null)
			{
				object value = prop.GetValue(Stats.instance, null);
				Type type = value.GetType();
				if (type.Equals(typeof(int)) || type.Equals(typeof(long)))
				{
					return Convert.ToInt64(value);
				}
			}
			
			Debug.Log("WARNING: Unsupported stat type: " + unlockStat);
			return 0;
		}
	}

	public class ThemeData
	{
		private const string _keyThemeData = "Themes";

		private static ThemeData _instance;
		/// <summary>
		/// Both collections are static, so every ThemeData shares them; the list sets display order
		/// and the dictionary gives lookup by themeId.
		/// </summary>
		private static List<ThemeInfo> _themes = new List<ThemeInfo>();
		private static Dictionary<string, ThemeInfo> _themesById = new Dictionary<string, ThemeInfo>();
		
		public ThemeData()
		{
			
		}

		/// <summary>
		/// Saved records go into both collections first, then Init rebuilds the list in resource
		/// order and reuses the saved records by id, so progress carries over while definitions
		/// come from the resource.
		/// </summary>
		public void Load()
		{
			SavedData savedData = SavedData.Load(_keyThemeData);
			
			if (savedData != null)
			{
				try
				{
					ThemeInfo[] loaded = JsonReader.Deserialize<ThemeInfo[]>(savedData.decryptedData);
					
					foreach (ThemeInfo themeInfo in loaded)
					{
						_themes.Add(themeInfo);
						// A repeated themeId in the saved data makes Add throw, which sends the
						// load into Reset below.
						_themesById.Add(themeInfo.themeId, themeInfo);
					}
				}
				catch (Exception ex)
				{
					Debug.Log(string.Empty + ex);
					// Bad or unreadable saved data discards all progress and starts from the
					// bundled definitions.
					Reset();
				}
			}
			else
			{
				Reset();
			}

			// After Reset this runs Init a second time; the result is the same, because the
			// entries Reset created are found again by id.
			Init();
		}

		public void Save()
		{
			SavedData.Save(_themes, _keyThemeData);
		}

		public void Reset()
		{
			_themes.Clear();
			_themesById.Clear();
			// Deleting the key drops the old saved themes before the fresh set is written.
			PlayerPrefs.DeleteKey(_keyThemeData);

			// Init is reached through _instance, so the shared instance must already exist, as it
			// does when it was created by the instance property.
			_instance.Init();
			Save();
		}

		private void AddThemeInfo(string themeId, string textId, 
			string unlockStat, int unlockValue, 
			string backgroundTopElement, string backgroundBottomElement, string backgroundTileElement, string backgroundStretchedElement,
			string cloudElement, string ballElement, string ballHighlightElement, float ballTextOffsetY, float backgroundOffsetY)
		{
			ThemeInfo themeInfo;
			// A theme already loaded from the save keeps its unlocked, used, record and selected
			// values; only the definition fields below are overwritten.
			if (_themesById.ContainsKey(themeId))
			{
				themeInfo = _themesById[themeId];
			}
			else
			{
				themeInfo = new ThemeInfo();
				_themesById.Add(themeId, themeInfo);
			}
			
			_themes.Add(themeInfo);

			themeInfo.themeId = themeId;
			themeInfo.textId = textId;
			
			themeInfo.unlockStat = unlockStat;
			themeInfo.unlockValue = unlockValue;
			
			themeInfo.backgroundTopElement = backgroundTopElement;
			themeInfo.backgroundBottomElement = backgroundBottomElement;
			themeInfo.backgroundTileElement = backgroundTileElement;
			themeInfo.backgroundStretchedElement = backgroundStretchedElement;
			themeInfo.cloudElement = cloudElement;
			themeInfo.ballElement = ballElement;
			themeInfo.ballHighlightElement = ballHighlightElement;
			themeInfo.ballTextOffsetY = ballTextOffsetY;
			themeInfo.backgroundOffsetY = backgroundOffsetY;
			
			// The theme with id "Mountain" starts out unlocked, selected and with its unlock
			// animation done.
			if (themeInfo.themeId.Equals("Mountain"))
			{
				themeInfo.unlocked = true;
				themeInfo.selected = true;
				themeInfo.unlockAnimationDone = true;
			}
		}

		public void Init()
		{
			// Only the list is cleared: the dictionary keeps the entries, so AddThemeInfo can find
			// saved records again. Saved ids missing from the resource stay in the dictionary but
			// drop out of the list.
			_themes.Clear();
			
			TextAsset textAsset = (TextAsset)Resources.Load("Data/Themes", typeof(TextAsset));
			Dictionary<string, object> loadedDict = MiniJsonExtensions.dictionaryFromJson(textAsset.text);
			Dictionary<string, object> themeData = (Dictionary<string, object>)loadedDict[_keyThemeData];
						
			foreach (var dataPair in themeData)
			{
				string themeId = dataPair.Key;
				System.Collections.IDictionary themeInfoData = (System.Collections.IDictionary)dataPair.Value;
				
				string textId = (string)themeInfoData["text"];
				string stat = (string)themeInfoData["stat"];
				// Every value in the resource is stored as a string, so numbers are parsed here; a
				// malformed entry throws out of Init.
				int value = int.Parse((string)themeInfoData["value"]);
				
				string backgroundTopElement = (string)themeInfoData["backgroundTopElement"];
				string backgroundBottomElement = (string)themeInfoData["backgroundBottomElement"];
				
				string backgroundTileElement = (string)themeInfoData["backgroundTileElement"];
				string backgroundStretchedElement = (string)themeInfoData["backgroundStretchedElement"];
				
				string cloudElement = (string)themeInfoData["cloudElement"];
				string ballElement =  (string)themeInfoData["ballElement"];
				string ballHighlightElement =  (string)themeInfoData["ballHighlightElement"];
				
				// Invariant culture makes "0.5" parse the same on devices whose locale uses a
				// decimal comma.
				float ballTextOffsetY = float.Parse((string)themeInfoData["ballTextOffsetY"], System.Globalization.CultureInfo.InvariantCulture);
				float backgroundOffsetY = float.Parse((string)themeInfoData["backgroundOffsetY"], System.Globalization.CultureInfo.InvariantCulture);

				AddThemeInfo(
					themeId, textId, stat, value, 
					backgroundTopElement, backgroundBottomElement, backgroundTileElement, backgroundStretchedElement,
					cloudElement, ballElement, ballHighlightElement, ballTextOffsetY, backgroundOffsetY);
			}
			
			// Each theme keeps only the strings it has copied, so the text asset can be released.
			Resources.UnloadAsset(textAsset);
		}

		public ThemeInfo GetActiveThemeInfo()
		{
			string themeId = _instance.GetActiveThemeId();

			if (_themesById.ContainsKey(themeId))
			{
				return _themesById[themeId];
			}
			
			// An unknown active id falls back to the first theme in resource order.
			return _themes[0];
		}

		public ThemeInfo GetThemeInfo(int idx)
		{
			if (idx < _themes.Count)
			{
				return _themes[idx];
			}
			
			return null;
		}
		
		public ThemeInfo GetThemeInfo(string themeId)
		{
			if (_themesById.ContainsKey(themeId))
			{
				return _themesById[themeId];
			}
			
			return null;
		}

		public int GetThemeCount()
		{
			return _themes.Count;
		}

		public string GetActiveThemeId()
		{
			// A missing, empty or "Light" setting is rewritten to "Mountain" in Settings, so every
			// caller after this one sees that id.
			if (Settings.instance.activeTheme == null || Settings.instance.activeTheme.Equals(string.Empty) || Settings.instance.activeTheme.Equals("Light"))
			{
				Settings.instance.activeTheme = "Mountain";
			}
			return Settings.instance.activeTheme;
		}
		
		public int CountThemesLeftToUnlock()
		{
			int nrOfLockedThemes = 0;
			
			foreach (ThemeInfo themeInfo in _themes)
			{
				if (!themeInfo.unlocked)
				{
					nrOfLockedThemes++;
				}
			}
			
			return nrOfLockedThemes;
		}
		
		public int CountUnlockedThemes()
		{
			int nrOfUnlockedThemes = 0;
			
			foreach (ThemeInfo themeInfo in _themes)
			{
				if (themeInfo.unlocked)
				{
					nrOfUnlockedThemes++;
				}
			}
			
			return nrOfUnlockedThemes;
		}

		/// <summary>
		/// A theme that is unlocked and animated but never used wins outright, the first in list
		/// order. For example, with A unlocked and used 3 times and B unlocked, animated and used 0
		/// times, B is returned. Otherwise one unlocked theme is drawn from a shuffle bag with
		/// equal weights.
		/// </summary>
		public ThemeInfo GetRandomUnlockedThemeInfo()
		{
			ShuffleBag<string> bag = new ShuffleBag<string>();
			bool hasAdded = false;
			
			foreach (ThemeInfo themeInfo in _themes)
			{
				if (themeInfo.unlocked && themeInfo.unlockAnimationDone && themeInfo.used == 0)
				{
					return themeInfo;
				}
				
				if (themeInfo.unlocked)
				{
					bag.Add(themeInfo.themeId, 1);
					hasAdded = true;
				}
			}
			
			// With nothing unlocked, the bag would be empty, so the first theme is used instead.
			if (!hasAdded)
			{
				bag.Add(_themes[0].themeId, 1);
			}
			
			return GetThemeInfo(bag.Next());
		}

		public void UnlockAllThemes()
		{
			foreach (ThemeInfo themeInfo in _themes)
			{
				themeInfo.unlocked = true;
				themeInfo.unlockAnimationDone = true;
			}
			Save();
		}

		public void IncCurrentThemeUse()
		{
			string themeId = GetActiveThemeId();
			ThemeInfo themeInfo = GetThemeInfo(themeId);
			if (themeInfo != null && themeInfo.unlocked)
			{
				// Only unlocked themes count uses, but the data is saved either way.
				themeInfo.used++;
			}
			
			_instance.Save();
		}

		public void UpdateUsedThemes()
		{
			int nrOfUsedThemes = 0;

			foreach (ThemeInfo themeInfo in _themes)
			{
				if (themeInfo.unlocked && themeInfo.used > 0)
				{
					nrOfUsedThemes++;
				}
			}

			// The count is stored in Stats, where a theme's unlockStat can name it through
			// GetCurrentValue.
			Stats.instance.nrOfUsedThemes = nrOfUsedThemes;
			Stats.instance.Save();
		}

		public void CheckForThemesToUnlock()
		{
			foreach (ThemeInfo themeInfo in _themes)
			{
				if (!themeInfo.unlocked)
				{
					long currentValue = themeInfo.GetCurrentValue();
					// A theme unlocks when its stat reaches the target: with unlockValue 50, a
					// stat of 50 is enough. unlockAnimationDone stays false, so
					// FindFirstUnlockedButUnAnimatedTheme will pick the theme up.
					if (currentValue >= themeInfo.unlockValue)
					{
						themeInfo.unlocked = true;
					}
				}
			}
			
			_instance.Save();
		}
		
		// returns true if there is an UnSelected AND Unlocked theme
		public bool HasUnselectedUnlockedThemes()
		{
			foreach (ThemeInfo themeInfo in _themes)
			{
				// A theme that has already been used also counts as selected here.
				if (themeInfo.unlocked && !themeInfo.selected && themeInfo.used <= 0)
				{
					return true;
				}
			}
			
			return false;
		}
		
		public ThemeInfo FindFirstUnlockedButUnAnimatedTheme()
		{
			foreach (ThemeInfo themeInfo in _themes)
			{
				if (themeInfo.unlocked && !themeInfo.unlockAnimationDone)
				{
					return themeInfo;
				}
			}
			
			return null;
		}

		public static ThemeData instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ThemeData();
				}

				return _instance;
			}
		}
	}
	
	/// <summary>
	/// Base burst effect. It pools flashes and blasts, and it shares one static Spikes layer among
	/// every theme effect. Init supplies the particle system, and Start must run before AddSpikes.
	/// The owner calls Update each frame, and Update returns finished pieces to their pools.
	/// </summary>
	public class ThemeEffect
	{
		protected ParticleSystems _particleSystem;
		private ObjectPool<Flash> _flashes = new ObjectPool<Flash>(() => { return new Flash(); }, 50);
		private static Spikes _spikes;
		private ObjectPool<Blast> _blasts = new ObjectPool<Blast>(() => { return new Blast(); }, 50);

		public ThemeEffect()
		{
			
		}
		
		public virtual void Init(ParticleSystems particleSystem)
		{
			_particleSystem = particleSystem;
		}
		
		public virtual void Start()
		{
			// The first Start from any theme effect creates the shared spike layer; later ones
			// reuse it.
			if (_spikes == null)
			{
				_spikes = new Spikes("Particles/Spike");
				Core.effectsLayerFront.AddChild(_spikes);
			}
		}
		
		/// <summary>
		/// Puts back every active flash and blast at once; spikes in flight are left to finish.
		/// </summary>
		public virtual void CleanUp()
		{
			while (_flashes.objects.Count > 0)
			{
				Flash flash = _flashes.objects[0];
				flash.RemoveFromContainer();
				_flashes.PutObject(flash);
			}
			
			while (_blasts.objects.Count > 0)
			{
				Blast blast = _blasts.objects[0];
				blast.RemoveFromContainer();
				_blasts.PutObject(blast);
			}
		}
		
		public void AddSpikes(float x, float y, int amount, UnityEngine.Color col, float size = 1.0f)
		{
			float sourceX = x;
			float sourceY = y;
			
			for (int i = 0; i < amount; i++)
			{
				// Each spike flies at a random angle to a point 40 to 60 units away.
				float targetR = NMRandom.Float(Mathf.PI * 2.0f);
				float distance = NMRandom.Range(40, 60);
				
				_spikes.AddSpikeOn(sourceX, sourceY, sourceX + Mathf.Cos(targetR) * distance,
					sourceY + Mathf.Sin(targetR) * distance, size, col);
			}
		}
		
		public void AddFlash(float x, float y, UnityEngine.Color color, float size, float speed)
		{
			Flash flash = _flashes.GetObject();
			flash.x = x;
			flash.y = y;
			flash.color = color;
			flash.size = size;
			flash.speed = speed;
			
			Core.effectsLayerFront.AddChild(flash);
		}
		
		public void AddBlast(float x, float y, UnityEngine.Color color, float radiusEnd, float speed, float thickness = 3, float delay = 0)
		{
			Blast blast = _blasts.GetObject();
			// Reset comes first so that the thickness is set before the other fields.
			blast.Reset(thickness);
			blast.x = x;
			blast.y = y;
			blast.color = color;
			blast.speed = speed;
			blast.radiusEnd = radiusEnd;
			blast.delay = delay;
			Core.effectsLayerFront.AddChild(blast);
		}
		
		public virtual void BallBlastAt(float x, float y, float size)
		{
			// With size 2 the blast ring reaches a radius of 30 and the flash has size 0.2.
			AddSpikes(x, y, 10, ThemeManager.instance.effectsColor, 1);
			AddBlast(x, y, ThemeManager.instance.effectsColor, size*15, 2, 1, 0);
			AddFlash(x, y, UnityEngine.Color.white, size*0.1f, 3);
			
			ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Particles/Dust", Core.effectsLayerFront);
			Effects.initEmitter_Blast_Dust(emitter, new Vector2(x, y), 12 * size, new UnityEngine.Color(0.8f, 0.8f, 0.8f));
		}
		
		public virtual void Update()
		{
			// The null check lets Update run before Start has created the shared layer.
			if (_spikes != null)
			{
				_spikes.Update(Core.time);	
			}
			
			int flashesAmount = _flashes.objects.Count;
			
			for (int i = flashesAmount - 1; i >= 0; i--)
			{
				Flash flash = _flashes.objects[i];
				flash.Update(Core.time);
				
				if (flash.obsolete)
				{
					flash.Reset();
					flash.RemoveFromContainer();
					_flashes.PutObject(flash);
				}
			}
			
			int blastsAmount = _blasts.objects.Count;
			
			for (int i = blastsAmount - 1; i >= 0; i--)
			{
				Blast blast = _blasts.objects[i];
				blast.Update(Core.time);
				
				if (blast.obsolete)
				{
					// 3 matches the default thickness of AddBlast.
					blast.Reset(3);
					blast.RemoveFromContainer();
					_blasts.PutObject(blast);
				}
			}
		}
	}

	/// <summary>
	/// Burst effect that also leaves paint splats on the back effects layer. Splats update
	/// themselves while they are on stage, and this class only reclaims those that report obsolete.
	/// </summary>
	public class ThemeEffectSplatter : ThemeEffect
	{
		private ObjectPool<Splatter> _splatters = new ObjectPool<Splatter>(() => { return new Splatter("Splatter1"); }, 10);
		
		public ThemeEffectSplatter()
		{
		}

		public override void CleanUp()
		{
			base.CleanUp();

			while (_splatters.objects.Count > 0)
			{
				Splatter splatter = _splatters.objects[0];
				splatter.RemoveFromContainer();
				_splatters.PutObject(splatter);
			}
		}

		private void AddSplatter(float x, float y, float size, float rotation, float alpha, int type, UnityEngine.Color color)
		{
			Splatter splat = _splatters.GetObject();
			// Reset sets the random drift and delay first; the fields below then replace its
			// default size and alpha.
			splat.Reset();
			splat.x = x;
			splat.y = y;
			splat.scale = size;
			splat.startSize = size;
			splat.endSize = size*1.2f;
			splat.rotation = rotation;
			splat.alpha = alpha;
			splat.type = type;
			splat.color = color;
			// One update before the splat goes on stage applies the starting scale for its first
			// frame, since its own updates only begin once it is added.
			splat.Update();
			Core.effectsLayerBack.AddChild(splat);
		}
		
		private void CreateSplatters(float splatX, float splatY, UnityEngine.Color color, float size)
		{
			// The central splat scales with size and uses its own set of element numbers; the
			// drops use another.
			AddSplatter(splatX, splatY,   NMRandom.Range(0.25f * size, 0.3f * size),   NMRandom.Float(360),  0.7f,  NMRandom.Int(2) + 3, color);
					
			// The drops spread within ±20×size of the centre, but their scale does not depend on
			// size.
			int amount = 2 + NMRandom.Int(4);
			for (int i= 0; i < amount; i++)
			{
				AddSplatter(	splatX + NMRandom.Range(-20 * size, 20 * size),
								splatY + NMRandom.Range(-20 * size, 20 * size),
								NMRandom.Range(0.25f, 0.3f),   NMRandom.Float(360),  0.7f,   NMRandom.Int(2) + 5, color);
			}
		}

		public override void BallBlastAt(float x, float y, float size)
		{
			// This default is replaced in every case of the switch; each case moves 75% of the way
			// from the background bottom colour to one hue.
			UnityEngine.Color col = RXColor.GetColorFromHex(0xFF5A00);
			switch (NMRandom.Int(4))
			{
			case 0:
				col = UnityEngine.Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xFF5A00), 0.75f);
				break;
			case 1:
				col = UnityEngine.Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xCA07E8), 0.75f);
				break;
			case 2:
				col = UnityEngine.Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0x097AFF), 0.75f);
				break;
			case 3:
				col = UnityEngine.Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xFFDC03), 0.75f);
				break;
			}
			CreateSplatters(x, y, col, size);
			base.BallBlastAt(x, y, size);
		}

		public override void Update()
		{
			base.Update();
			
			int splattersAmount = _splatters.objects.Count;
			
			for (int i = splattersAmount - 1; i >= 0; i--)
			{
				Splatter splatter = _splatters.objects[i];
				
				if (splatter.obsolete)
				{
					splatter.RemoveFromContainer();
					_splatters.PutObject(splatter);
				}
			}
		}
	}

	/// <summary>
	/// Burst effect that uses one random palette colour for spikes, three rings, the flash and
	/// coloured particles.
	/// </summary>
	public class ThemeEffectMoon : ThemeEffect
	{
		private static UnityEngine.Color[] colors = new UnityEngine.Color[]
		   {
				RXColor.GetColorFromHex(0xFF5A00), RXColor.GetColorFromHex(0xCA07E8), 
				RXColor.GetColorFromHex(0x097AFF), RXColor.GetColorFromHex(0xFFDC03)
			};
		
		public ThemeEffectMoon()
		{
		}
		
		public override void BallBlastAt(float x, float y, float size)
		{
			UnityEngine.Color col = colors[NMRandom.Int(colors.Length)];
			AddSpikes(x, y, 15, col, 1.75f);
			// The rings grow to size×15, +20 and +40; the largest has no delay and the smaller
			// ones follow at delays 0.2 and 0.4.
			AddBlast(x, y, col, size*15, 2, 1.5f, 0.4f);
			AddBlast(x, y, col, size*15+20, 2, 1.5f, 0.2f);
			AddBlast(x, y, col, size*15+40, 2, 1.5f, 0f);
			AddFlash(x, y, col, size*0.2f, 1);

			ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Particles/Particle", Core.effectsLayerFront);
			Effects.initEmitter_Blast_Dust(emitter, new Vector2(x, y), 24 * size, col);
		}
	}

	/// <summary>
	/// Same burst as the Moon effect: one random palette colour, 15 larger spikes and three
	/// staggered rings.
	/// </summary>
	public class ThemeEffectNeon : ThemeEffect
	{
		private static UnityEngine.Color[] colors = new UnityEngine.Color[]
		{
				RXColor.GetColorFromHex(0xFF5A00), RXColor.GetColorFromHex(0xCA07E8), 
				RXColor.GetColorFromHex(0x097AFF), RXColor.GetColorFromHex(0xFFDC03)
			};
		
		public ThemeEffectNeon()
		{
		}
		
		public override void BallBlastAt(float x, float y, float size)
		{
			UnityEngine.Color col = colors[NMRandom.Int(colors.Length)];
			AddSpikes(x, y, 15, col, 1.75f);
			AddBlast(x, y, col, size*15, 2, 1.5f, 0.4f);
			AddBlast(x, y, col, size*15+20, 2, 1.5f, 0.2f);
			AddBlast(x, y, col, size*15+40, 2, 1.5f, 0f);
			AddFlash(x, y, col, size*0.2f, 1);

			ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Particles/Particle", Core.effectsLayerFront);
			Effects.initEmitter_Blast_Dust(emitter, new Vector2(x, y), 24 * size, col);
		}
	}

	public class ThemeEffectConfetti : ThemeEffect
	{
		/// <summary>
		/// Unlike the spike layer, each instance owns its own confetti, which Start creates.
		/// </summary>
		private Confetti _confetti;
		
		private static UnityEngine.Color[] colors = new UnityEngine.Color[]
		   {
				RXColor.GetColorFromHex(0xFF5A00), RXColor.GetColorFromHex(0xCA07E8), 
				RXColor.GetColorFromHex(0x097AFF), RXColor.GetColorFromHex(0xFFDC03)
			};
		
		public ThemeEffectConfetti()
		{
		}
		
		public override void Start()
		{
			if (_confetti == null)
			{
				_confetti = new Confetti(40);
				Core.effectsLayerFront.AddChild(_confetti);
			}

			base.Start();
		}
		
		/// <summary>
		/// Clears the confetti, then the flashes and blasts as the base does.
		/// </summary>
		public override void CleanUp()
		{
			// _confetti exists only after Start, so CleanUp depends on Start having run.
			_confetti.Reset();
			base.CleanUp();
		}
		
		protected void AddConfetti(float x, float y, float size)
		{
			FAtlasElement element = Futile.atlasManager.GetElementWithName("Blank");
			
			// The piece count grows with size: size 1.5 gives 15 pieces scattered within ±15
			// units.
			for (int i = 0; i < 10*size; i++)
			{
				float cx = x + NMRandom.Range(-size*10, size*10);
				float cy = y + NMRandom.Range(-size*10, size*10);
				_confetti.AddConfetti(cx, cy, element, colors[NMRandom.Int(colors.Length)], 1f);
			}
		}

		public override void BallBlastAt(float x, float y, float size)
		{
			AddConfetti(x, y, size);

			UnityEngine.Color col = colors[NMRandom.Int(colors.Length)];
			AddSpikes(x, y, 10, col, 1);
			AddBlast(x, y, col, size*15, 2, 1, 0);
			AddFlash(x, y, UnityEngine.Color.white, size*0.1f, 3);

			ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Particles/Particle", Core.effectsLayerFront);
			Effects.initEmitter_Blast_Dust(emitter, new Vector2(x, y), 24 * size, col);
		}
		
		public override void Update()
		{
			if (_confetti != null)
			{
				// Confetti advances at 70% of frame time, before the base effects update.
				_confetti.Update(Core.time * 0.7f, 0);
			}
			
			base.Update();
		}
	}

	/// <summary>
	/// A row of scrolling wave sprites with one wipe sprite at each end. The owner calls Update
	/// each frame to move the row along by speed. totalWidth covers only the middle waves; Shark
	/// uses it, together with waveHeight, to place its fin.
	/// </summary>
	public class Waves : FContainer
	{
		public float speed = 1;

		private FWipeSprite _left;
		private FWipeSprite _right;
		private List <FSprite> _middle;
		
		private float _waveProgress;
		
		private float _waveWidth;
		private float _waveHeight;
		private float _totalWidth;

		public Waves(int nrOfWaves, UnityEngine.Color waveColor)
		{
			// the waves creates an extra wave on each side
			
			_left = new FWipeSprite("Wave");
			_left.color = waveColor;
			AddChild(_left);
			
			_right = new FWipeSprite("Wave");
			_right.color = waveColor;
			AddChild(_right);
			
			_middle = new List <FSprite>();
			
			for (int i = 0; i < nrOfWaves; i++)
			{
				FSprite wave = new FSprite("Wave");
				wave.color = waveColor;
				_middle.Add(wave);
				AddChild(wave);
			}
			
			// Sizes come from one wave sprite, so all wave sprites are assumed to share its size.
			_waveWidth = _right.width;
			_waveHeight = _right.height;
			_totalWidth = _middle.Count * _waveWidth;
			
			PositionWaves();
		}

		private void PositionWaves()
		{
			// With no middle waves there is nothing to scroll, and the end sprites keep their
			// default position.
			if (_middle.Count <= 0)
			{
				return;
			}

			// The progress terms cancel, so _left.x stays at -_totalWidth/2; only its height and
			// wipe follow the progress, so it rises into view as progress grows.
			_left.x = -_totalWidth*0.5f - _waveWidth + (_waveProgress*_waveWidth) + ((1 - _waveProgress)*_waveWidth);
			_left.y = (1-_waveProgress) * -_waveHeight;
			_left.wipeTopAmount = _waveProgress;
			
			for (int i = 0; i < _middle.Count; i++)
			{
				FSprite wave = _middle[i];
				// Middle waves shift by up to one wave width. When progress wraps to 0 they step
				// back by exactly one width, so the scroll loops without a visible seam.
				wave.x = -_totalWidth*0.5f + i*_waveWidth + (_waveProgress*_waveWidth);
			}
			
			// _right.x likewise stays at _totalWidth/2, and this sprite sinks and wipes away as
			// _left rises.
			_right.x = _totalWidth*0.5f + _waveProgress*_waveWidth - (_waveProgress*_waveWidth);
			_right.y = _waveProgress * -_waveHeight;
			_right.wipeTopAmount = 1-_waveProgress;
		}

		public void Update()
		{
			_waveProgress += Core.time * speed;
			// Wrapping keeps progress within one cycle, whatever speed is used.
			_waveProgress = RXMath.Mod(_waveProgress, 1);
			
			PositionWaves();
		}

		public float waveWidth
		{
			get { return _waveWidth; }
		}

		public float waveHeight
		{
			get { return _waveHeight; }
		}
		
		public float totalWidth
		{
			get { return _totalWidth; }
		}
	}
}
