using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// Holds the colours in use as public fields named exactly like Theme's, so SecretPopUp and
	/// ColorInputHelper can find them by name. One Theme per theme id is read from
	/// Resources/Data/ThemeColors (theme id → field name → "RRGGBB" or "RRGGBBAA"). Lives on its own
	/// GameObject so it gets Update every frame for the blend between two themes.
	/// </summary>
	public class ThemeManager : MonoBehaviour
	{
		public delegate void ThemeManagerEventHandler();
		/// <summary>
		/// Raised whenever the colours change: once for an instant switch, every frame of a blend.
		/// </summary>
		public event ThemeManagerEventHandler ThemeSwitched;

		public Color backgroundColor;
		public Color backgroundBottomColor;
		public Color menuColor;
		public Color dialogColor;
		public Color dialogTextColor;
		public Color bottomBarColor;
		public Color textColor;
		public Color effectsColor;
		public Color unlockEffectColor;
		public Color headerColor;
		public Color buttonColor;
		public Color buttonRetryColor;
		public Color buttonTextColor;
		public Color menuButtonBadgeColor;
		public Color tapToStartColor;
		public Color gameOverHightLightColor;
		public Color shadowColor;
		public Color ballTextColor;
		public Color bulletColor;
		public Color selectionColor;
		public Color progressBackColor;
		public Color progressFillColor;
		public Color newBadgeColor;
		public Color ballColor1;
		public Color ballColor2;
		public Color ballColor3;
		public Color ballColor4;
		public Color ballColor5;

		private const float _switchTime = 0.5f;

		private static ThemeManager _instance;
		private static FieldInfo[] _themeFields = typeof(Theme).GetFields();
		// ThemeManager's field of the same name for each of Theme's.
		private static FieldInfo[] _fields = Array.ConvertAll(_themeFields, field => typeof(ThemeManager).GetField(field.Name));

		private Dictionary<string, Theme> _themes = new Dictionary<string, Theme>();
		private Theme _from;
		private Theme _to;
		private float _progress = 1;

		public static ThemeManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameObject("ThemeManager").AddComponent<ThemeManager>();
					_instance.Init();
				}
				return _instance;
			}
		}

		private void Init()
		{
			TextAsset textAsset = (TextAsset)Resources.Load("Data/ThemeColors", typeof(TextAsset));
			Dictionary<string, object> data = MiniJsonExtensions.dictionaryFromJson(textAsset.text);
			Resources.UnloadAsset(textAsset);

			foreach (var themePair in data)
			{
				Dictionary<string, object> colors = (Dictionary<string, object>)themePair.Value;
				Theme theme = new Theme();
				foreach (FieldInfo field in _themeFields)
				{
					Color color;
					object hex;
					if (colors.TryGetValue(field.Name, out hex) && HexToColor((string)hex, out color))
					{
						field.SetValue(theme, color);
					}
				}
				_themes[themePair.Key] = theme;
			}

			_to = GetTheme(ThemeData.instance.GetActiveThemeId());
			SetColors(_to, _to, 1);
		}

		/// <summary>
		/// Unknown ids get the Mountain colours.
		/// </summary>
		public Theme GetTheme(string themeId)
		{
			Theme theme;
			if (themeId != null && _themes.TryGetValue(themeId, out theme))
			{
				return theme;
			}
			return _themes["Mountain"];
		}

		/// <summary>
		/// Makes the theme the active one in the settings and moves the colours to it, at once or
		/// blended over _switchTime seconds from the colours shown right now.
		/// </summary>
		public void SwitchToTheme(string themeId, bool instant)
		{
			Settings.instance.activeTheme = themeId;
			Settings.instance.Save();

			_from = new Theme();
			SetColors(this, _from);
			_to = GetTheme(themeId);

			if (instant)
			{
				_progress = 1;
				SetColors(_from, _to, 1);
				ColorsChanged();
			}
			else
			{
				_progress = 0;
			}
		}

		void Update()
		{
			if (_progress >= 1)
			{
				return;
			}

			_progress = Mathf.Min(1, _progress + Time.deltaTime / _switchTime);
			SetColors(_from, _to, NMMath.Sig_curve(_progress));
			ColorsChanged();
		}

		/// <summary>
		/// Tells every listener to read the colours again, e.g. after a field was set from outside.
		/// </summary>
		public void ColorsChanged()
		{
			if (ThemeSwitched != null)
			{
				ThemeSwitched();
			}
		}

		private void SetColors(Theme from, Theme to, float t)
		{
			for (int i = 0; i < _themeFields.Length; i++)
			{
				Color color = Color.Lerp((Color)_themeFields[i].GetValue(from), (Color)_themeFields[i].GetValue(to), t);
				_fields[i].SetValue(this, color);
			}
		}

		private static void SetColors(ThemeManager source, Theme target)
		{
			for (int i = 0; i < _themeFields.Length; i++)
			{
				_themeFields[i].SetValue(target, _fields[i].GetValue(source));
			}
		}

		/// <summary>
		/// Reads "RRGGBB" (opaque) or "RRGGBBAA"; anything else gives false.
		/// </summary>
		public static bool HexToColor(string hex, out Color color)
		{
			color = Color.white;
			uint value;
			if (hex == null || (hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
			{
				return false;
			}

			if (hex.Length == 6)
			{
				color = RXColor.GetColorFromHex(value);
			}
			else
			{
				color = RXColor.GetColorFromHex(value >> 8);
				color.a = (value & 0xFF) / 255f;
			}
			return true;
		}
	}
}
