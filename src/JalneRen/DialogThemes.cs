/*
 * Builds the theme picker once, in the constructor, between StartContent and EndContent: a header
 * with an unlocked counter and the random-theme checkbox, one ThemeView per theme in a horizontal
 * scroll list, and an OK button. The view of the active theme starts selected. Button and list
 * handlers, and the recolouring on theme switches, are hooked up only while the dialog is on a
 * stage. Each frame HandleUpdate drives the scroll list, and UpdateColors repaints every part and
 * each ThemeView.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen {
	public enum DialogThemeModes {
		// Shows a theme and what unlocks it.
		Normal,
		// Celebrates a theme that has just been unlocked.
		Unlock
	}

	/// <summary>
	/// Fullscreen dialog that lists every theme in a horizontal scroll list. Tapping an unlocked
	/// theme switches to it at once, tapping a locked one opens DialogTheme with its unlock goal.
	/// OK switches to the selected theme if it is unlocked and closes; the checkbox toggles random
	/// themes between rounds. Opening the list counts as having seen every unlocked theme, which
	/// clears the menu's "new" badge.
	/// </summary>
	public class DialogThemes : DialogBallBlast {
		private NMLabel _labelUnlocked;
		private FSprite _unlockedBadge;
		private FButton _buttonRandom;
		private List<FSpacer> _themeViews = new List<FSpacer>();
		private HorizontalScrollList _scrollList;
		private NMButton _buttonOk;
		
		public DialogThemes() : base("DialogThemes") {
			// Set before StartContent, which reads them to paint the full-screen cover in the
			// theme's dialog colour, nearly opaque.
			_darkenColor = ThemeManager.instance.dialogColor;
			_darkenAlpha = 0.9f;
			
			StartContent();
			
			AddHeader(TextManager.GetInstance().GetText("THEMES"));
			AddDummy(10f, _headerSpacer);
			
			// unlocked themes
			FSpacer unlockCounterSpacer = new FSpacer(FSpacerType.Horizontal, false);
			unlockCounterSpacer.spacing = Defines.GUI_SPACING;
			
			_unlockedBadge = new FSprite("Lock_Tiny_Open");
			_unlockedBadge.y = 3f;
			unlockCounterSpacer.AddChild(_unlockedBadge);
			
			// Reads, for example, 3/12 for 3 unlocked themes out of 12; it is built once and is
			// not updated while the dialog is open.
			string unlockedCounterStr = string.Format("{0}/{1}", ThemeData.instance.CountUnlockedThemes(), ThemeData.instance.GetThemeCount());
			_labelUnlocked = new NMLabel(Assets.font, unlockedCounterStr, Defines.textFontSize, -1, -1);
			unlockCounterSpacer.AddChild(_labelUnlocked);
			unlockCounterSpacer.UpdatePositions();
			_headerSpacer.AddChild(unlockCounterSpacer);
			
			// random toggle
			FSpacer randomSelectionSpacer = new FSpacer(FSpacerType.Horizontal, false);
			randomSelectionSpacer.spacing = Defines.GUI_SPACING;
			
			NMLabel label = CreateLabel(TextManager.GetInstance().GetText("RANDOM"));
			label.scale = 0.8f;
			randomSelectionSpacer.AddChild(label);
			
			_buttonRandom = new FButton("Checkbox_On");
			randomSelectionSpacer.AddChild(_buttonRandom);
			// Replaces the Checkbox_On sprite used at creation with the one that matches the saved
			// setting.
			UpdateRandomButton();
			
			randomSelectionSpacer.UpdatePositions();
			_headerSpacer.AddChild(randomSelectionSpacer);
			_headerSpacer.UpdatePositions();
			
			// theme views
			for(int i = 0; i < ThemeData.instance.GetThemeCount(); ++i) {
				ThemeInfo info = ThemeData.instance.GetThemeInfo(i);
				_themeViews.Add(new ThemeView(info.themeId, true));
				
				if(info.unlocked)
					info.selected = true;
			}
			// Saved right away, so the selected flags are kept even if the dialog is never closed.
			ThemeData.instance.Save();
			
			Color leftColor = Color.Lerp(ThemeManager.instance.dialogColor, ThemeManager.instance.buttonColor, 0.25f);
			Color rightColor = Color.Lerp(ThemeManager.instance.dialogColor, ThemeManager.instance.buttonColor, 0.5f);
			_scrollList = new HorizontalScrollList(_themeViews, leftColor, rightColor);
			
			_buttonOk = CreateButton(TextManager.GetInstance().GetText("OK"));
			
			// Same spacing as the cannons dialog.
			float listPadding = (Core.guiHeight - _scrollList.height - _buttonOk.sprite.height) / 4f - 75f;
			
			AddDummy(listPadding);
			_content.AddChild(_scrollList);
			AddDummy(listPadding);
			_content.AddChild(_buttonOk);
			
			EndContent(DialogModes.Fullscreen);
			
			// Raises the finished dialog by 20; Show later takes this as the resting place it
			// animates to.
			y = 20f;
			
			foreach(FSpacer view in _themeViews) {
				if((view as ThemeView).themeId == ThemeData.instance.GetActiveThemeId())
					_scrollList.SelectSpacer(view);
			}
			_scrollList.Update();
			
			UpdateColors();
		}
		
		/// <summary>
		/// Handlers are added here and removed in HandleRemovedFromStage, so ThemeManager's event
		/// does not keep recolouring a dialog that has left the stage.
		/// </summary>
		public override void HandleAddedToStage() {
			_buttonOk.SignalRelease += HandleButtonRelease;
			_buttonRandom.SignalRelease += HandleButtonRelease;
			_scrollList.SpacerTapped += HandleSpacerTapped;
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			
			base.HandleAddedToStage();
		}
		
		public override void HandleRemovedFromStage() {
			_buttonOk.SignalRelease -= HandleButtonRelease;
			_buttonRandom.SignalRelease -= HandleButtonRelease;
			_scrollList.SpacerTapped -= HandleSpacerTapped;
			ThemeManager.instance.ThemeSwitched -= UpdateColors;
			
			base.HandleRemovedFromStage();
		}
		
		private void SwitchToTheme(ThemeView view) {
			// Does nothing when there is no selection, when the theme is locked, or when it is
			// already active.
			if(view != null && view.unlocked && view.themeId != ThemeData.instance.GetActiveThemeId()) {
				ThemeManager.instance.SwitchToTheme(view.themeId, false);
			}
		}
		
		private void HandleSpacerTapped(FSpacer spacer) {
			ThemeView view = spacer as ThemeView;
			if(view.unlocked) {
				SwitchToTheme(view);
				return;
			}
			
			// The locked theme's goal opens on top of the list.
			Dialog dialog = new DialogTheme(ThemeData.instance.GetThemeInfo(view.themeId), DialogThemeModes.Normal);
			// Show takes the current y as the resting place, so this is set first; -y cancels this
			// dialog's own lift.
			dialog.y = -y;
			dialog.Show(DialogAnimations.SlideDown);
			AddChild(dialog);
			// The child removes itself once its hide animation ends, leaving the theme list open.
			dialog.DialogClosed += delegate(Dialog d) {
				d.RemoveFromContainer();
			};
		}
		
		private void HandleButtonRelease(FButton button) {
			if(button == _buttonOk) {
				// The selected view may be a locked theme, which SwitchToTheme skips, so OK then
				// only closes.
				SwitchToTheme(_scrollList.selectedSpacer as ThemeView);
				
				Hide(DialogAnimations.SlideUp);
			} else if(button == _buttonRandom) {
				Settings.instance.randomizeTheme = !Settings.instance.randomizeTheme;
				Settings.instance.Save();
				UpdateRandomButton();
				
				SoundPlayer.instance.PlaySound("Button");
			}
		}
		
		private void UpdateRandomButton() {
			_buttonRandom.sprite.SetElementByName(Settings.instance.randomizeTheme ? "Checkbox_On" : "Checkbox_Off");
		}
		
		private void UpdateColors() {
			_unlockedBadge.color = ThemeManager.instance.dialogTextColor;
			_labelUnlocked.color = ThemeManager.instance.dialogTextColor;
			_buttonRandom.sprite.color = ThemeManager.instance.dialogTextColor;
			_buttonOk.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
			_buttonOk.SetTextColor(ThemeManager.instance.buttonTextColor);
			
			foreach(FSpacer view in _themeViews) {
				(view as ThemeView).UpdateColors();
			}
			
			UpdateDialogColor();
		}
		
		public override void HandleUpdate() {
			_scrollList.Update();
			base.HandleUpdate();
		}
	}
}
