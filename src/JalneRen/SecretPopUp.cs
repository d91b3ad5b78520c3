/*
 * Draws a developer panel with Unity's immediate-mode GUI that reads and changes global game state
 * directly. The constructor lists every public field name of Theme by reflection. For each name
 * that also exists as a field on ThemeManager.instance, it stores that colour as hex text in
 * colors, at the same index. OnGUI runs for each GUI event and lays out rows of buttons. Their
 * handlers flip static Core flags, adjust Stats and call the singletons' reset, save and refresh
 * methods, and the colour list is then shown as editable text fields. Closing destroys the
 * component, and OnDestroy then detaches the helper.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace JalneRen
{						
	public class SecretPopUp : MonoBehaviour {

		public Rect windowRect = new Rect(1, 1, 1, 1);

		Vector2 scrollPosition = Vector2.zero;
		/// <summary>
		/// Public field names of Theme; colors uses the same indices.
		/// </summary>
		public string[] colorNames;
		/// <summary>
		/// Hex text for each entry in colorNames, or null where ThemeManager has no field of that
		/// name; OnGUI overwrites entries with whatever is typed.
		/// </summary>
		public string[] colors;

		/// <summary>
		/// Built with a reference to this panel and detached again in OnDestroy.
		/// </summary>
		ColorInputHelper _helper;
		static FDebugFrameRateGraph _fpsGraph;

		public SecretPopUp()
		{
			var theme = new Theme();
			var fields = theme.GetType().GetFields();
			colorNames = new string[fields.Length];

			for (int i = 0; i < fields.Length; i++)
			{
				var field = fields[i];
				colorNames[i] = field.Name;
			}

			_helper = new ColorInputHelper(this);

			colors = new string[colorNames.Length];
			for (int i = 0; i < colorNames.Length; i++)
			{
				// Looks the name up on ThemeManager's runtime type; the value read must be a
				// Color, as the cast below requires.
				var theField = ThemeManager.instance.GetType().GetField(colorNames[i]);
				// Names with no matching field leave colors[i] null.
				if (theField != null)
				{
					var theColor = (Color)theField.GetValue(ThemeManager.instance);
					colors[i] = NMMath.ColorToHex(theColor, string.Empty);
				}
			}
		}
		void OnDestroy()
		{
			_helper.RemoveFromContainer();
		}

		/// <summary>
		/// Each data singleton is reset and saved before the theme, cannon and menu are refreshed,
		/// so the refresh calls see the wiped values; a new game is started last.
		/// </summary>
		void ResetPressed()
		{
			Stats.instance.Reset();
			Stats.instance.Save();

			Settings.instance.Reset();
			Settings.instance.Save();

			OfflineManager.instance.Reset();

			ThemeData.instance.Reset();
			ThemeData.instance.Save();

			CannonData.instance.Reset();
			CannonData.instance.Save();

			ThemeManager.instance.SwitchToTheme("Mountain", instant: true);
			// activeCannon is set after Settings.Reset so the reset does not replace it, and
			// before UpdateCannon is called.
			Settings.instance.activeCannon = "Default";
			BallBlastGame.instance.UpdateCannon();

			Menu.instance.Reset();
			Menu.instance.UpdateLabels();
			Menu.instance.UpdateProgress();

			MessageBar.instance.AddMessageToQueue("Reset", "All progress reset", "Message", 1f, 3.0f);

			BallBlastGame.instance.StartNewGame();
		}

		void UnlockAllThemesPressed()
		{
			MessageBar.instance.AddMessageToQueue("Unlocked", "All skins unlocked", "Message", 1f, 3.0f);
			ThemeData.instance.UnlockAllThemes();
			Menu.instance.UpdateProgress();
		}

		void UnlockAllCannonsPressed()
		{
			MessageBar.instance.AddMessageToQueue("Unlocked", "All cannons unlocked", "Message", 1f, 3.0f);
			CannonData.instance.UnlockAllCannons();
			Menu.instance.UpdateProgress();
		}

		private int coinAddCount;

		/// <summary>
		/// Unity can call this several times per frame, once per GUI event; a button returns true
		/// only for the event that completes the click, so each handler runs once per click.
		/// </summary>
		void OnGUI()
		{
			// Scales all GUI drawing by Futile.displayScale, so the sizes and positions below are
			// in unscaled units.
			GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(Futile.displayScale, Futile.displayScale, 1f));
			GUILayout.Space(30f);
			
			GUILayout.Label(""+Application.productName+" - Version: "+Version.versionNr+" ("+Version.buildNr+")");
			GUILayout.Label("Cohort: " + VoodooSauce.GetPlayerCohort());
			GUILayout.BeginHorizontal ();
			if(GUILayout.Button("Close"))
			{
				// Removes only this component, not its GameObject; Unity then calls OnDestroy.
				MonoBehaviour.Destroy(this);
			}

			if(GUILayout.Button("Reset"))
			{
				ResetPressed();
			}

			GUILayout.EndHorizontal();

			GUILayout.Space(10f);

			GUILayout.BeginHorizontal ();

			if(GUILayout.Button("Add coins"))
			{
				// Each press doubles the amount: press 1 adds 2, press 2 adds 4 and press 10 adds
				// 1024. The count is capped at 22, so from then on every press adds 2^22 =
				// 4194304, which still fits in an int.
				coinAddCount++;
				coinAddCount = Math.Min(22, coinAddCount);
				var coins = (int)Math.Pow(2, coinAddCount);
				Stats.instance.coinsBalance += coins;
				Stats.instance.Save();
				Menu.instance.UpdateProgress();
				Menu.instance.UpdateLabels();
			}

			if(GUILayout.Button("Record mode"))
			{
				Core.recordMode = true;
				MessageBar.instance.AddMessageToQueue("Record", "Record mode enabled", "Message", 1f, 3.0f);
			}

			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal ();

			if(GUILayout.Button("Power-ups"))
			{
				Core.powerUpsEnabled = !Core.powerUpsEnabled;
				if (Core.powerUpsEnabled)
				{
					MessageBar.instance.AddMessageToQueue("Power-ups", "PowerUps enabled", "Message", 1f, 3.0f);
				}
				else
				{
					MessageBar.instance.AddMessageToQueue("Power-ups", "PowerUps disabled", "Message", 1f, 3.0f);
				}
			}

			if(GUILayout.Button("Bosses"))
			{
				Core.bossesEnabled = !Core.bossesEnabled;
				if (Core.bossesEnabled)
				{
					MessageBar.instance.AddMessageToQueue("Bosses", "Bosses enabled", "Message", 1f, 3.0f);
				}
				else
				{
					MessageBar.instance.AddMessageToQueue("Bosses", "Bosses disabled", "Message", 1f, 3.0f);
				}
			}

			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal ();

			if(GUILayout.Button("Unlock All Skins"))
			{
				UnlockAllThemesPressed();
			}

			if(GUILayout.Button("Unlock All Cannons"))
			{
				UnlockAllCannonsPressed();
			}

			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal ();

			if(GUILayout.Button("Plain background"))
			{
				Background.instance.SwitchToPlainBackground();
				MessageBar.instance.AddMessageToQueue("Background", "Plain background enabled", "Message", 1f, 3.0f);
			}

			if(GUILayout.Button("Disable ads"))
			{
				// One-way: nothing in this panel sets the flag back to false.
				Core.adsDisabledFromSecretPopup = true;
				VoodooSauce.HideBanner();
				MessageBar.instance.AddMessageToQueue("Ads", "Disabled", "Message", 0.6f, 1.0f);
			}
			
			if(GUILayout.Button("Numbers"))
			{
				if(Core.hideBallNumbers)
				{
					Core.hideBallNumbers = false;
					MessageBar.instance.AddMessageToQueue("Numbers", "Ball numbers are now: ON", "Message", 0.6f, 1.0f);
				}
				else
				{
					Core.hideBallNumbers = true;
					MessageBar.instance.AddMessageToQueue("Numbers", "Ball numbers are now: OFF", "Message", 0.6f, 1.0f);
				}
			}

			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal ();

			if(GUILayout.Button("Coin color"))
			{
				if(Core.useSingleColorCoins)
				{
					Core.useSingleColorCoins = false;
					MessageBar.instance.AddMessageToQueue("Coin color", "Single color coins: OFF", "Message", 0.6f, 1.0f);
				}
				else
				{
					Core.useSingleColorCoins = true;
					MessageBar.instance.AddMessageToQueue("Coin color", "Single color coins: ON", "Message", 0.6f, 1.0f);
				}
			}

			if(GUILayout.Button("Coins"))
			{
				if(Core.disableCoins)
				{
					Core.disableCoins = false;
					MessageBar.instance.AddMessageToQueue("Coins", "Coins are: ON", "Message", 0.6f, 1.0f);
				}
				else
				{
					Core.disableCoins = true;
					MessageBar.instance.AddMessageToQueue("Coins", "Coins are: OFF", "Message", 0.6f, 1.0f);
				}
			}

			if(GUILayout.Button("Floaters"))
			{
				if(Core.hideFloaters)
				{
					Core.hideFloaters = false;
					MessageBar.instance.AddMessageToQueue("Floaters", "Floaters are now: ON", "Message", 0.6f, 1.0f);
				}
				else
				{
					Core.hideFloaters = true;
					MessageBar.instance.AddMessageToQueue("Floaters", "Floaters are now: OFF", "Message", 0.6f, 1.0f);
				}
			}

			if(GUILayout.Button("Spikes"))
			{
				if(Core.spikesEnabled)
				{
					Core.spikesEnabled = false;
					MessageBar.instance.AddMessageToQueue("Spikes", "Spikes are now: OFF", "Message", 0.6f, 1.0f);
				}
				else
				{
					Core.spikesEnabled = true;
					MessageBar.instance.AddMessageToQueue("Spikes", "Spikes are now: ON", "Message", 0.6f, 1.0f);
				}
				
				// Called whichever way the toggle went.
				BallBlastGame.instance.ResetBalls();
			}

			GUILayout.EndHorizontal();
			
			GUILayout.Label("Colors");

			// Fixed rectangle in the scaled space, with a 150×1500 content area starting at y 220;
			// the labels and fields inside are placed by GUILayout.
			this.scrollPosition = GUI.BeginScrollView(new Rect(20, 270, 170, 200), this.scrollPosition, new Rect(0, 220, 150, 1500));
			for (int i = 0; i < colorNames.Length; i++)
			{
				GUILayout.Label(colorNames[i]);
				// Input is capped at 8 characters; the typed text is stored back into colors on
				// each event and is not applied to any theme here.
				colors[i] = GUILayout.TextField(colors[i], 8, GUILayout.MaxWidth(120f));
			}
			GUI.EndScrollView();
		}
	}
}
