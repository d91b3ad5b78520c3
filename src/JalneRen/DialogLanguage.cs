/*
 * Builds a fixed-size dialog with one button per entry in TextManager.languages, arranged two per
 * row and all widened to the widest label. Pressing a language button saves it to Settings, loads
 * it into TextManager, and refreshes the header text and close button position. The close button
 * hides the dialog. Button handlers are attached on stage entry and removed on stage exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen {
	public class DialogLanguage : DialogBallBlast {
		private List<NMButton> _buttons = new List<NMButton>();
		private float _maxWidth;
		private FSpacer _buttonSpacer;
		
		public DialogLanguage() : base("DialogLanguage") {
			StartContent();
			
			AddHeader(TextManager.GetInstance().GetText("LANGUAGE"));

			_buttonSpacer = new FSpacer(FSpacerType.Vertical, false);
			_buttonSpacer.spacing = Defines.GUI_SPACING;
			
			_content.AddChild(_buttonSpacer);
			CreateLanguageButtons();
			_buttonSpacer.UpdatePositions();
			
			EndContent(DialogModes.FixedSize);
			
			AddCornerCloseButton();
			
			UpdateColors();
		}
		
		private void UpdateColors() {
			foreach(NMButton button in _buttons) {
				button.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
				button.SetTextColor(ThemeManager.instance.buttonTextColor);
			}
		}
		
		public override void HandleAddedToStage() {
			base.HandleAddedToStage();
			_buttonClose.SignalRelease += HandleButtonRelease;
			
			foreach(NMButton button in _buttons) {
				button.SignalRelease += HandleButtonRelease;
			}
		}
		
		public override void HandleRemovedFromStage() {
			_buttonClose.SignalRelease -= HandleButtonRelease;
			
			foreach(NMButton button in _buttons) {
				button.SignalRelease -= HandleButtonRelease;
			}
			
			base.HandleRemovedFromStage();
		}
		
		/// <summary>
		/// A new row starts after every second button, but only when another language follows, so
		/// the last row is never empty. Five languages give rows of 2, 2 and 1; four give rows of 2
		/// and 2.
		/// </summary>
		private void CreateLanguageButtons() {
			_maxWidth = 0f;
			float buttonHeight = 10f;
			
			List<FSpacer> horizontalSpacers = new List<FSpacer>();
			
			int buttonsInRow = 0;
			var tempSpacer = new FSpacer(FSpacerType.Horizontal, false);
			tempSpacer.spacing = Defines.GUI_SPACING * 2f;
			horizontalSpacers.Add(tempSpacer);
			
			_buttonSpacer.AddChild(tempSpacer);
			
			for(int i = 0; i < TextManager.languages.Length; ++i) {
				var button = NMButton.CreateWithLabel("Button", Assets.font, Defines.buttonFontSize,
					ThemeManager.instance.buttonTextColor, TextManager.languageNames[i], Defines.buttonTextOffset, true, 4f);
				
				// The language code is stored on the button and read back as a string in
				// HandleButtonRelease.
				button.data = TextManager.languages[i];
				
				_maxWidth = Mathf.Max(_maxWidth, button.sprite.width);
				
				tempSpacer.AddChild(button);
				_buttons.Add(button);
				
				buttonHeight = button.sprite.height;
				
				buttonsInRow++;
				if(buttonsInRow >= 2 && i < TextManager.languages.Length - 1) {
					buttonsInRow = 0;
					
					tempSpacer = new FSpacer(FSpacerType.Horizontal, false);
					tempSpacer.spacing = Defines.GUI_SPACING * 2f;
					horizontalSpacers.Add(tempSpacer);
					_buttonSpacer.AddChild(tempSpacer);
				}
			}
			
			_buttonSpacer.UpdatePositions();
			
			// Widths are equalised only after all buttons exist, because the widest width is known
			// only then. Each row is then laid out again to use the new widths.
			foreach(NMButton button in _buttons) {
				button.UpdateWidth(_maxWidth);
			}
			
			foreach(FSpacer spacer in horizontalSpacers) {
				spacer.UpdatePositions();
			}
		}
		
		private void RefreshLanguage() {
			_header.text = TextManager.GetInstance().GetText("LANGUAGE");
			_headerSpacer.UpdatePositions();
			
			// Places the close button one button width inside the right edge of the background.
			_buttonClose.x = _dialogBackground.width * 0.5f - _buttonClose.sprite.width * 1f;
		}
		
		private void HandleButtonRelease(FButton button) {
			if(button == _buttonClose) {
				Hide(DialogAnimations.SlideUp);
				_lastPressedButtonData = button.data;
				
				if(_buttonClose != null)
					_buttonClose.SignalRelease -= HandleButtonRelease;
			} else {
				string language = (string)button.data;
				// Reloading is skipped when the pressed language is already the loaded one.
				if(TextManager.GetInstance().language.Equals(language) == false) {
					Settings.instance.language = language;
					Settings.instance.Save();
					
					TextManager.GetInstance().LoadLanguage(Settings.instance.language);
					RefreshLanguage();
				}
			}
		}
	}
}
