/*
 * Builds a menu bar of round buttons: a settings button that opens a vertical column of
 * sub-buttons, then themes and cannons buttons in a horizontal row, with a no-ads button added for
 * non-premium players. Releasing the settings button flips `_openDest` between 0 and 1. `Update`
 * then moves `_openProgress` toward it each frame and calls `PositionButtons`, which eases the
 * visible sub-buttons out of or back onto the settings button. The themes and cannons buttons
 * carry a wipe overlay showing the share of items still locked, and a "new" badge that callers
 * toggle through `UpdateNewThemesBadge` and `UpdateNewCannonsBadge`. `UpdateColors` recolours
 * every button from the shared `ThemeManager`.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen {
		public class ButtonBar : FContainer {
				private FSliceSprite _subButtonBackground;
			
				public NMButton buttonSettings;
				private FSprite _buttonSettingsBadge;
			
				public NMButton buttonSound;
				private FSprite _buttonSoundBadge;
			
				public NMButton buttonVibration;
				private FSprite _buttonVibrationBadge;

				public NMButton buttonRestore;
				private FSprite _buttonRestoreBadge;
			
				public NMButton buttonLanguage;
				private FSprite _buttonLanguageBadge;

				public NMButton buttonPrivacy;
				private FSprite _buttonPrivacyBadge;

				public NMButton buttonPrivacyInfo;
				private FSprite _buttonPrivacyInfoBadge;

				private FSpacer _themesSpacer;
				public NMButton themesButton;
				private FWipeSprite _themesButtonProgress;
				private FSprite _themesButtonBadge;
				private NewBadge _newThemesBadge;
			
				private FSpacer _cannonsSpacer;
				public NMButton cannonsButton;
				private FWipeSprite _cannonsButtonProgress;
				private FSprite _cannonsButtonBadge;
				private NewBadge _newCannonsBadge;
			
				public NMButton buttonNoAds;
				private FSprite _buttonNoAdsBadge;
			
				/// <summary>
				/// Horizontal step between the main buttons, and the base of the vertical step
				/// between sub-buttons. For example, a 60-wide sprite with a `GUI_SPACING` of 10
				/// gives 80.
				/// </summary>
				private float _buttonSpacing;
				/// <summary>
				/// Current open amount of the sub-button column, animated from 0 (closed) toward
				/// `_openDest`; `PositionButtons` eases every sub-button offset by this value.
				/// </summary>
				private float _openProgress;
				/// <summary>
				/// Target open amount, only ever set to 0 or 1.
				/// </summary>
				private float _openDest;
			
				/// <summary>
				/// Buttons in the dropdown column, in top-to-bottom order; the settings button
				/// itself is not in this list.
				/// </summary>
				private List<NMButton> _subButtons = new List<NMButton>();
				private ThemeManager _themeManager;
				private NewBadge _newBadge;
			
				public ButtonBar() {
						_themeManager = ThemeManager.instance;
					
					// The vibration button exists only on devices that support it, so it may stay
					// null; being added first puts it nearest the settings button.
					if(Settings.instance.isVibrationAvailable) {
								buttonVibration = NMButton.Create("Button_Round_Small");
								_buttonVibrationBadge = buttonVibration.AddBadge("Button_Vibration_On");
								AddChild(buttonVibration);
								_subButtons.Add(buttonVibration);
						}
					
						buttonLanguage = NMButton.Create("Button_Round_Small");
						_buttonLanguageBadge = buttonLanguage.AddBadge("Button_Language");
						AddChild(buttonLanguage);
						_subButtons.Add(buttonLanguage);

						buttonPrivacy = NMButton.Create("Button_Round_Small");
						_buttonPrivacyBadge = buttonPrivacy.AddBadge("Button_Privacy");
						AddChild(buttonPrivacy);
						_subButtons.Add(buttonPrivacy);

						buttonPrivacyInfo = NMButton.Create("Button_Round_Small");
						_buttonPrivacyInfoBadge = buttonPrivacyInfo.AddBadge("Button_Privacy_Info");
						AddChild(buttonPrivacyInfo);
						_subButtons.Add(buttonPrivacyInfo);

						buttonRestore = NMButton.Create("Button_Round_Small");
						_buttonRestoreBadge = buttonRestore.AddBadge("Button_Restore");
						AddChild(buttonRestore);
						_subButtons.Add(buttonRestore);

						buttonSettings = NMButton.Create("Button_Round_Small");
						_buttonSettingsBadge = buttonSettings.AddBadge("Button_Settings");
						AddChild(buttonSettings);
					
						CreateThemesButton();
						CreateCannonsButton();
					
						// Premium players never get a no-ads button, so `buttonNoAds` stays null
						// and every later use checks for that.
						if(!VoodooSauce.IsPremium()) {
							buttonNoAds = NMButton.Create("Button_Round_Small");
							_buttonNoAdsBadge = buttonNoAds.AddBadge("Button_No_Ads");
							AddChild(buttonNoAds);
						}
					
						// Coloured panel behind the sub-button column; it starts with zero height,
						// and `PositionButtons` stretches it to the lowest visible sub-button.
						_subButtonBackground = new FSliceSprite("Shadow", buttonSettings.sprite.width, 0f, 5f, 5f, 5f, 5f);
						_subButtonBackground.anchorY = 0f;
						AddChild(_subButtonBackground);
						// Sent to the back so the panel draws behind all the buttons added before
						// it.
						_subButtonBackground.MoveToBack();
					
						_buttonSpacing = buttonSettings.sprite.width + Defines.GUI_SPACING * 2f;
					
						UpdateColors();
						PositionButtons();
					
						// A press held longer than `secretTime` (10) opens a `SecretPopUp` on a
						// new GameObject instead of toggling the column; a shorter press flips the
						// open target.
						buttonSettings.SignalRelease += delegate(FButton button) {
						float downTime = (button as NMButton).downTime;
						float secretTime = 10f;
						if(downTime > secretTime) {
		            		GameObject go = new GameObject();
			       			go.AddComponent<SecretPopUp>();
			       		} else {
					  		// GDPR check - run before showing the toggle. If the user is in a region where
							// we need to show privacy settings we will enable the privacy button.
							VoodooSauce.RequestGdprApplicability((bool is_applicable) => {
								buttonPrivacy.isVisible = is_applicable;
							});

							// Toggles the target between open and closed: from 0 it becomes 1, and
							// from 1 it becomes 0.
							_openDest = _openDest <= 0f ? 1f : 0f;
			       		}
			       		
							// Brings the whole bar above its siblings so the opened column is not
							// covered.
							MoveToFront();
						};
					
						ListenForUpdate(Update);
				}
			
				private void CreateThemesButton() {
						// The button is wrapped in a vertical spacer, and `PositionButtons` moves
						// the spacer, not the button.
						_themesSpacer = new FSpacer(FSpacerType.Vertical, false);
						_themesSpacer.spacing = Defines.GUI_SPACING * 2f;
					
						themesButton = NMButton.Create("Button_Round_Small");
						_themesButtonBadge = themesButton.AddBadge("Button_Theme");
						_themesButtonBadge.scale = 0.75f;
					
						_themesButtonProgress = new FWipeSprite("Button_Round_Small");
						// The wipe covers the locked share from the top; with 3 of 12 themes
						// unlocked, 1 - 3/12 = 0.75 of the overlay stays visible.
						_themesButtonProgress.wipeTopAmount = 1f - ((float)ThemeData.instance.CountUnlockedThemes() / (float)ThemeData.instance.GetThemeCount());
						themesButton.AddChild(_themesButtonProgress);
						themesButton.content.AddStaticChild(_themesButtonProgress);
					
						// Keeps the icon above the progress overlay added after it.
						_themesButtonBadge.MoveToFront();
					
						_themesSpacer.AddChild(themesButton);
						_themesSpacer.UpdatePositions();
					
						AddChild(_themesSpacer);
				}
			
				private void CreateCannonsButton() {
						_cannonsSpacer = new FSpacer(FSpacerType.Vertical, false);
						_cannonsSpacer.spacing = Defines.GUI_SPACING * 2f;
					
						cannonsButton = NMButton.Create("Button_Round_Small");
						_cannonsButtonBadge = cannonsButton.AddBadge("Button_Cannons");
						_cannonsButtonBadge.scale = 0.75f;
					
						_cannonsButtonProgress = new FWipeSprite("Button_Round_Small");
						_cannonsButtonProgress.wipeTopAmount = 1f - ((float)CannonData.instance.CountUnlockedCannons() / (float)CannonData.instance.GetCannonCount());
						cannonsButton.AddChild(_cannonsButtonProgress);
						cannonsButton.content.AddStaticChild(_cannonsButtonProgress);
					
						_cannonsButtonBadge.MoveToFront();
					
						_cannonsSpacer.AddChild(cannonsButton);
						_cannonsSpacer.UpdatePositions();
					
						AddChild(_cannonsSpacer);
				}
			
				/// <summary>
				/// Only forwards to the base redraw.
				/// </summary>
				public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth) {
						base.Redraw(shouldForceDirty, shouldUpdateDepth);
				}
			
				/// <summary>
				/// Recomputes both wipe overlays with the same locked-fraction formula used at
				/// creation; call it after items unlock.
				/// </summary>
				public void UpdateProgress() {
						_themesButtonProgress.wipeTopAmount = 1f - ((float)ThemeData.instance.CountUnlockedThemes() / (float)ThemeData.instance.GetThemeCount());
						_cannonsButtonProgress.wipeTopAmount = 1f - ((float)CannonData.instance.CountUnlockedCannons() / (float)CannonData.instance.GetCannonCount());
				}
			
				/// <summary>
				/// Adds the badge only when none exists and removes it only when one does, so
				/// repeated calls never stack badges.
				/// </summary>
				public void UpdateNewThemesBadge() {
						bool shouldShowBadge = ThemeData.instance.HasUnselectedUnlockedThemes();
						if(shouldShowBadge && _newThemesBadge == null) {
								_newThemesBadge = new NewBadge();
								// Offsets the badge by 45% of the button sprite's width and
								// height, inside the button's content.
								_newThemesBadge.x = themesButton.sprite.width * 0.45f;
								_newThemesBadge.y = themesButton.sprite.height * 0.45f;
								themesButton.content.AddChild(_newThemesBadge);
						}
					
						if(!shouldShowBadge && _newThemesBadge != null) {
					  // Shrinks the badge to scale 0 over 0.2 seconds and removes it when the
					  // tween ends. The field is cleared at once, so a later call can create a
					  // fresh badge while the old one is still fading.
					  Go.to(_newThemesBadge, 0.2f, new TweenConfig().floatProp("scale", 0f).removeWhenComplete());
								_newThemesBadge = null;
						}
				}
			
				public void UpdateNewCannonsBadge() {
						// Shows the badge only while cannons remain locked and the current price
						// does not exceed the coin balance; a price of 500 with a balance of 500
						// shows it.
						bool shouldShowBadge = CannonData.instance.CountCannonsLeftToUnlock() > 0 &&
								!(Stats.instance.CalcCurrentCannonPrice() > Stats.instance.coinsBalance);
					
						if(shouldShowBadge && _newCannonsBadge == null) {
								_newCannonsBadge = new NewBadge();
								_newCannonsBadge.x = cannonsButton.sprite.width * 0.45f;
								_newCannonsBadge.y = cannonsButton.sprite.height * 0.45f;
								cannonsButton.content.AddChild(_newCannonsBadge);
						}
					
						if(!shouldShowBadge && _newCannonsBadge != null) {
					  Go.to(_newCannonsBadge, 0.2f, new TweenConfig().floatProp("scale", 0f).removeWhenComplete());
								_newCannonsBadge = null;
						}
				}
			
				public void UpdateColors() {
						// Returns without recolouring while the bar has no stage.
						if(stage == null)
								return;
					
						buttonSettings.SetColors(_themeManager.buttonColor, _themeManager.buttonColor);
						_buttonSettingsBadge.color = _themeManager.menuButtonBadgeColor;
						
						if(buttonSound != null) {
								buttonSound.SetColors(_themeManager.buttonColor, _themeManager.buttonColor);
								_buttonSoundBadge.color = _themeManager.menuButtonBadgeColor;
						}
					
						buttonLanguage.SetColors(_themeManager.buttonColor, _themeManager.buttonColor);
						_buttonLanguageBadge.color = _themeManager.menuButtonBadgeColor;

						buttonPrivacy.SetColors(_themeManager.buttonColor, _themeManager.buttonColor);
						_buttonPrivacyBadge.color = _themeManager.menuButtonBadgeColor;

						if(buttonPrivacyInfo != null) {
							buttonPrivacyInfo.SetColors(_themeManager.buttonColor, _themeManager.buttonColor);
							_buttonPrivacyInfoBadge.color = _themeManager.menuButtonBadgeColor;
						}
					
						if(_newBadge != null)
								_newBadge.UpdateColors();
					
						if(buttonRestore != null) {
								buttonRestore.SetColors(_themeManager.buttonColor, _themeManager.buttonColor);
								_buttonRestoreBadge.color = _themeManager.menuButtonBadgeColor;
						}
					
						if(buttonVibration != null) {
								buttonVibration.SetColors(_themeManager.buttonColor, _themeManager.buttonColor);
								_buttonVibrationBadge.color = _themeManager.menuButtonBadgeColor;
						}
					
						if(buttonNoAds != null) {
								buttonNoAds.SetColors(_themeManager.buttonColor, _themeManager.buttonColor);
								_buttonNoAdsBadge.color = _themeManager.menuButtonBadgeColor;
						}
					
						_subButtonBackground.color = _themeManager.menuColor;
					
						themesButton.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
						_themesButtonBadge.color = ThemeManager.instance.menuButtonBadgeColor;
						// The progress overlay is the button colour darkened 65% of the way toward
						// it from black, so it reads as a shaded part of the button.
						_themesButtonProgress.color = Color.Lerp(Color.black, ThemeManager.instance.buttonColor, 0.65f);
					
					
						cannonsButton.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
						_cannonsButtonBadge.color = ThemeManager.instance.menuButtonBadgeColor;
						_cannonsButtonProgress.color = Color.Lerp(Color.black, ThemeManager.instance.buttonColor, 0.65f);
				}
			
				/// <summary>
				/// With `instant`, progress is zeroed so the following `PositionButtons` snaps the
				/// column shut. Otherwise only the target changes and `Update` animates the close.
				/// </summary>
				public void Close(bool instant = false) {
						if(instant) {
								_openProgress = 0f;
						}
					
						_openDest = 0f;
						PositionButtons();
				}
			
				private void PositionButtons() {
						float buttonX = 0f;
					
						buttonSettings.x = buttonX;
						buttonX += _buttonSpacing;
					
						// Vertical step is 5 larger than the horizontal one. With the settings
						// button at y = 0 and the column fully open, visible sub-buttons land at
						// -S, -2S, -3S for S = `subButtonSpacing`; at progress 0 they all sit on
						// the settings button.
						float subButtonSpacing = _buttonSpacing + 5f;
						float y = buttonSettings.y - subButtonSpacing;
					
						float bottomY = 100000f;
						foreach(NMButton button in _subButtons) {
								// Hidden buttons are skipped and take no slot, so the rest close
								// the gap.
								if(!button.isVisible) continue;
							
								button.MoveToBack();
								button.x = buttonSettings.x;
								button.y = buttonSettings.y + y * NMMath.EaseOutBack(_openProgress);
								// Tracks the lowest visible sub-button so the background can reach
								// down to it.
								bottomY = Mathf.Min(bottomY, button.y);
								y -= subButtonSpacing * NMMath.EaseOutBack(_openProgress);
						}
					
						_subButtonBackground.y = buttonSettings.y;
						_subButtonBackground.height = bottomY - buttonSettings.y;
						_subButtonBackground.MoveToBack();
					
						// Main row: settings at 0, themes at one spacing, cannons at two, and
						// no-ads at three when present.
						_themesSpacer.x = buttonX;
						buttonX += _buttonSpacing;
					
						_cannonsSpacer.x = buttonX;
						buttonX += _buttonSpacing;
					
						if(buttonNoAds != null) {
								buttonNoAds.x = buttonX;
								buttonX += _buttonSpacing;
						}
				}
			
				/// <summary>
				/// Hiding restore also removes it from the column layout, because `PositionButtons`
				/// skips invisible buttons. An open column is closed so the layout does not keep a
				/// gap.
				/// </summary>
				public void RemovePurchaseButtons() {
						if(buttonNoAds != null) {
								buttonNoAds.isVisible = false;
						}
					
            if( buttonRestore != null ) {
                    buttonRestore.isVisible = false;       
            }
                
						if(_openProgress > 0f)
								Close(false);
				}
			
				public void ShowPurchaseButtons() {
						if(buttonNoAds != null) {
								buttonNoAds.isVisible = true;
						}
          
          if( buttonRestore != null ) {
              buttonRestore.isVisible = true;
          }

						if(_openProgress > 0f)
								Close(false);
				}
			
				public void Update() {
						if(_openProgress != _openDest) {
								// Steps progress toward the target at a rate scaled by
								// `Core.time`; layout is only recomputed while the two differ.
								_openProgress = NMMath.Merge(_openProgress, _openDest, 3.5f * Core.time);
								PositionButtons();
						}
					
						// The first sub-button's scale serves as the state marker. Once fully
						// closed, every sub-button shrinks to half size and the background narrows
						// by 10; any opening restores full size and width.
						if(_openProgress <= 0f && _subButtons.Count > 0 && _subButtons[0].scale >= 1f) {
								foreach(NMButton button in _subButtons) {
										button.scale = 0.5f;
								}
								_subButtonBackground.width = buttonSettings.sprite.width - 10f;
						}
					
						if(_openProgress > 0f && _subButtons.Count > 0 && _subButtons[0].scale <= 1f) {
								foreach(NMButton button in _subButtons) {
										button.scale = 1f;
								}
								_subButtonBackground.width = buttonSettings.sprite.width;
						}
				}
			
				/// <summary>
				/// Does nothing while there is no sound badge; otherwise it swaps the icon to match
				/// the sound setting.
				/// </summary>
				public void UpdateSoundButton() {
			
						if(_buttonSoundBadge == null)
								return;
					
						if(Settings.instance.soundFxOn) {
								_buttonSoundBadge.SetElementByName("Button_Sound_On");
						}
						else {
								_buttonSoundBadge.SetElementByName("Button_Sound_Off");
						}
				}
			
				/// <summary>
				/// Swaps the vibration icon to match the current setting; it reads
				/// `_buttonVibrationBadge`, which is set only when vibration is available.
				/// </summary>
				public void UpdateVibrationButton() {
						if(Settings.instance.vibrationOn) {
								_buttonVibrationBadge.SetElementByName("Button_Vibration_On");
						}
						else {
								_buttonVibrationBadge.SetElementByName("Button_Vibration_Off");
						}
				}
			
				/// <summary>
				/// Bar buttons share the settings button's sprite, so its size stands in for all of
				/// them.
				/// </summary>
				public float buttonWidth {
						get { return buttonSettings.sprite.width; }
				}
			
				public float buttonHeight {
						get { return buttonSettings.sprite.height; }
				}
		}
}
