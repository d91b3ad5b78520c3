/*
 * Plain set of public Color fields. SecretPopUp reads these field names by reflection and lists
 * the ThemeManager fields with the same names, so adding or renaming a field here changes that
 * list.
 */
using UnityEngine;

namespace JalneRen
{						
	public class Theme
	{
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

		public Theme()
		{
		}
	}
}
