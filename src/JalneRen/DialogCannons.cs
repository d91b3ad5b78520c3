/*
 * Shows a fullscreen, horizontally scrolling list of cannons. In it the player can pick the active
 * cannon, toggle random cannon selection and buy a random locked cannon. The constructor builds
 * the header, one CannonView per CannonInfo, the scroll list and the button row, and it wires up
 * the unlock purchase. HandleAddedToStage attaches the OK, random and theme handlers, and
 * HandleRemovedFromStage detaches them. A purchase updates saved data at once, but the view's
 * Unlock only plays after a short delay driven by the per-frame Update, with _unlocking and
 * _unlockProgress carrying that state between frames.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen {
	public class DialogCannons : DialogBallBlast {
		private NMLabel _labelUnlocked;
		private FSprite _unlockedBadge;
		private FButton _buttonRandom;
		/// <summary>
		/// Holds only CannonView instances. FindCannonView and the colour refresh cast entries back
		/// to CannonView.
		/// </summary>
		private List<FSpacer> _cannonViews = new List<FSpacer>();
		private HorizontalScrollList _scrollList;

		private FSpacer _buttonSpacer;
		private ButtonUpgrade _buttonUnlock;
		private NMButton _buttonOk;
		
		/// <summary>
		/// Set when a purchase starts and cleared by Update once the view has been unlocked. While
		/// it is set, further purchases are refused.
		/// </summary>
		private bool _unlocking;
		/// <summary>
		/// Seconds since the last purchase. Update waits until this reaches at least 0.5 before
		/// revealing the unlocked cannon.
		/// </summary>
		private float _unlockProgress;
		
		public DialogCannons() : base("DialogCannons") {
			_darkenColor = ThemeManager.instance.dialogColor;
			_darkenAlpha = 0.9f;
			
			StartContent();
			
			AddHeader(TextManager.GetInstance().GetText("CANONS"));
			AddDummy(10f, _headerSpacer);
			
			// HEADER
			// stars and unlocked cannons
			FSpacer headerFirstLine = new FSpacer(FSpacerType.Vertical, false);
			headerFirstLine.spacing = Defines.GUI_SPACING * 2f;
			
			FSpacer unlockCounterSpacer = new FSpacer(FSpacerType.Horizontal, false);
			unlockCounterSpacer.spacing = Defines.GUI_SPACING;
			
			_unlockedBadge = new FSprite("Lock_Tiny_Open");
			_unlockedBadge.y = 3f;
			_unlockedBadge.color = ThemeManager.instance.dialogTextColor;
			unlockCounterSpacer.AddChild(_unlockedBadge);

			// Counter reads "unlocked/total".
			string unlockedCounterStr = string.Format("{0}/{1}", CannonData.instance.CountUnlockedCannons(), CannonData.instance.GetCannonCount());
			// Built from the counts at construction time. The purchase handler rewrites it in the
			// same "unlocked/total" format after each unlock.
			_labelUnlocked = new NMLabel(Assets.font, unlockedCounterStr, Defines.textFontSize, -1, -1);
			_labelUnlocked.color = ThemeManager.instance.dialogTextColor;
			unlockCounterSpacer.AddChild(_labelUnlocked);
			
			_headerSpacer.AddChild(unlockCounterSpacer);
			unlockCounterSpacer.UpdatePositions();

			FSpacer randomSelectionSpacer = new FSpacer(FSpacerType.Horizontal, false);
			randomSelectionSpacer.spacing = Defines.GUI_SPACING * 1f;

			NMLabel label = new NMLabel(Assets.font, TextManager.GetInstance().GetText("RANDOM"), Defines.textFontSize, -1, -1);
			label.scale = 0.8f;
			label.color = ThemeManager.instance.dialogTextColor;
			randomSelectionSpacer.AddChild(label);

			_buttonRandom = new FButton("Checkbox_On");
			_buttonRandom.sprite.color = ThemeManager.instance.dialogTextColor;
			randomSelectionSpacer.AddChild(_buttonRandom);
			// The button is created with the "on" sprite, so this call is what makes it match the
			// saved randomize setting.
			UpdateRandomButton();
			
			randomSelectionSpacer.UpdatePositions();
			_headerSpacer.AddChild(randomSelectionSpacer);
			
			_headerSpacer.UpdatePositions();
			// ----------------------------
			
			// CREATE CANNON VIEWS
			Color leftColor = Color.Lerp(ThemeManager.instance.dialogColor, ThemeManager.instance.buttonColor, 0.25f);
			Color rightColor = Color.Lerp(ThemeManager.instance.dialogColor, ThemeManager.instance.buttonColor, 0.5f);
			
			// Indices whose info is null get no view, so the list can hold fewer entries than
			// GetCannonCount reports.
			for(int i = 0; i < CannonData.instance.GetCannonCount(); ++i) {
				CannonInfo info = CannonData.instance.GetCannonInfo(i);
				
				if(info != null) {
					CannonView cannonView = new CannonView(info.cannonId);
					_cannonViews.Add(cannonView);
				}
			}
			
			// CREATE SCROLL LIST
			_scrollList = new HorizontalScrollList(_cannonViews, leftColor, rightColor);
			
			// CREATE BUTTONS
			_buttonUnlock = new ButtonUpgrade(ButtonUpgradeModes.Buy_Cannon, ThemeManager.instance.buttonColor);
			
			_buttonOk = NMButton.CreateWithLabel("Button", Assets.font, Defines.buttonFontSize,
				ThemeManager.instance.buttonTextColor, TextManager.GetInstance().GetText("OK"), Defines.buttonTextOffset);

			// Splits the height left after the list and the OK button into quarters, subtracts 75,
			// and uses the result as the gap both above and below the list. For example, a 1000
			// high GUI with a 400 high list and a 100 high button gives 500 / 4 - 75 = 50.
			float listPadding = Core.guiHeight - _scrollList.height - _buttonOk.sprite.height;
			listPadding = listPadding / 4f;
			listPadding -= 75f;
			
			// BODY
			AddDummy(listPadding);

			_content.AddChild(_scrollList);
			
			AddDummy(listPadding);

			_buttonSpacer = new FSpacer(FSpacerType.Horizontal, false);
			_buttonSpacer.spacing = Defines.GUI_SPACING * 2f;
			if(_buttonUnlock != null) {
				_buttonSpacer.AddChild(_buttonUnlock);
			}
			
			if(_buttonOk != null) {
				_buttonSpacer.AddChild(_buttonOk);
			}
			_buttonSpacer.UpdatePositions();
			_content.AddChild(_buttonSpacer);
			// --------------------------
			
			EndContent(DialogModes.Fullscreen);
			
			// Registers the private Update, so the scroll list and the delayed unlock advance
			// every frame.
			ListenForUpdate(Update);
			
			y = 20f;
			
			_scrollList.SpacerTapped += delegate(FSpacer spacer) {
			};
			
			// A purchase needs three things: the button must report it is affordable, the current
			// price must be within the coin balance, and no unlock may be in progress. Both price
			// reads happen before the cannon is marked unlocked.
			_buttonUnlock.SignalRelease += delegate(FButton button) {
				if(_buttonUnlock.canAffordUpgrade && Stats.instance.CalcCurrentCannonPrice() <= Stats.instance.coinsBalance && _unlocking == false) {
					// If no locked cannon remains, or its view cannot be found, nothing is charged
					// and nothing changes.
					CannonInfo info = CannonData.instance.GetRandomLockedCannonInfo();
					if(info != null) {
						CannonView cannonView = FindCannonView(info.cannonId);
						if(cannonView != null) {							
							Stats.instance.coinsBalance -= Stats.instance.CalcCurrentCannonPrice();
							Stats.instance.Save();
							
							info.unlocked = true;
							CannonData.instance.Save();
							_labelUnlocked.text = string.Format("{0}/{1}", CannonData.instance.CountUnlockedCannons(), CannonData.instance.GetCannonCount());
							
							_buttonUnlock.UpdateLabels();
							
							// Update later unlocks whichever spacer is selected once the list
							// stops moving, so this step relies on the move landing on the newly
							// bought cannon.
							_scrollList.MoveToSpacer(cannonView);
							
							_unlocking = true;
							_unlockProgress = 0f;
							
							Menu.instance.UpdateProgress();
							Menu.instance.UpdateLabels();
						}
					}
				}
			};
		}
		
		/// <summary>
		/// Linear search by id. Returns null when no view matches.
		/// </summary>
		private CannonView FindCannonView(string cannonId) {
			foreach(CannonView view in _cannonViews) {
				if(view.cannonId == cannonId) {
					return view;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Handlers are added here and removed in HandleRemovedFromStage. Each stage entry must
		/// therefore be paired with a removal, or the handlers would be subscribed twice.
		/// </summary>
		public override void HandleAddedToStage() {
			if(_buttonOk != null)
				_buttonOk.SignalRelease += HandleButtonRelease;
			
			if(_buttonRandom != null)
				_buttonRandom.SignalRelease += HandleButtonRelease;
			
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			UpdateColors();
			
			// Preselects the view of the saved active cannon. If no view matches, the selection is
			// left untouched here.
			CannonView selectedCannonView = null;
			foreach(CannonView cannonView in _cannonViews) {
				if(cannonView.cannonId == Settings.instance.activeCannon) {
					selectedCannonView = cannonView;
					break;
				}
			}
			
			if(selectedCannonView != null) {
				_scrollList.SelectSpacer(selectedCannonView);
				// The list is updated once right after selecting, rather than waiting for the
				// per-frame Update.
				_scrollList.Update();
			}
			
			base.HandleAddedToStage();
		}
		
		public override void HandleRemovedFromStage() {
			if(_buttonOk != null)
				_buttonOk.SignalRelease -= HandleButtonRelease;
			
			if(_buttonRandom != null)
				_buttonRandom.SignalRelease -= HandleButtonRelease;
			
			ThemeManager.instance.ThemeSwitched -= UpdateColors;
			
			base.HandleRemovedFromStage();
		}
		
		/// <summary>
		/// Saves the selected spacer as the active cannon and refreshes the game's cannon, but only
		/// for an unlocked CannonView. Otherwise the saved choice stays as it was.
		/// </summary>
		private void SwitchToSelectedCannon() {
			FSpacer selectedSpacer = _scrollList.selectedSpacer;
			if(selectedSpacer != null && selectedSpacer is CannonView) {
				CannonView cannonView = selectedSpacer as CannonView;
				if(cannonView != null && cannonView.unlocked) {
					Settings.instance.activeCannon = cannonView.cannonId;
					Settings.instance.Save();
					
					BallBlastGame.instance.UpdateCannon();
				}
			}
		}
		
		/// <summary>
		/// Re-applies theme colours to the header counter, the OK button and every cannon view. It
		/// runs on stage entry and on each ThemeSwitched event.
		/// </summary>
		private void UpdateColors() {
			_unlockedBadge.color = ThemeManager.instance.dialogTextColor;
			_labelUnlocked.color = ThemeManager.instance.dialogTextColor;
			
			if(_buttonOk != null) {
				_buttonOk.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
			}
			
			foreach(FSpacer spacer in _cannonViews) {
				if(spacer is CannonView) {
					(spacer as CannonView).UpdateColors();
				}
			}
			
			UpdateDialogColor();
		}
		
		/// <summary>
		/// OK commits the selection before hiding, while the close button hides without changing
		/// the active cannon. The random button flips and saves the setting, then redraws its
		/// checkbox.
		/// </summary>
		private void HandleButtonRelease(FButton button) {
			if(button == _buttonOk) {
				SwitchToSelectedCannon();
				
				Hide(DialogAnimations.SlideUp);
				_lastPressedButtonData = button.data;
				
				if(_buttonClose != null)
					_buttonClose.SignalRelease -= HandleButtonRelease;
			}
			else if(button == _buttonRandom) {
				Settings.instance.randomizeCannon = !Settings.instance.randomizeCannon;
				
				Settings.instance.Save();
				UpdateRandomButton();
				
				SoundPlayer.instance.PlaySound("Button");
			} else if(button == _buttonClose) {
				Hide(DialogAnimations.SlideUp);
				_lastPressedButtonData = button.data;
				
				if(_buttonClose != null)
					_buttonClose.SignalRelease -= HandleButtonRelease;
			}
		}
		
		private void UpdateRandomButton() {
			if(Settings.instance.randomizeCannon) {
				_buttonRandom.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_On");
			} else {
				_buttonRandom.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_Off");
			}
		}
		
		/// <summary>
		/// The list is updated every frame. After a purchase, the unlock waits until at least 0.5
		/// seconds have passed and the list has stopped moving. It then unlocks the selected view,
		/// refreshes the buy button and lays out the button row again.
		/// </summary>
		private void Update() {			
			_scrollList.Update();
			
			if(_unlocking) {
				_unlockProgress += Core.time;
				
				if(_unlockProgress >= 0.5f && _scrollList.isMoving == false) {
					FSpacer selectedSpacer = _scrollList.selectedSpacer;
					
					if(selectedSpacer is CannonView) {
						CannonView cannonView = selectedSpacer as CannonView;
						if(cannonView != null) {
							// The view is only unlocked while CannonData still has info for its
							// id.
							CannonInfo info = CannonData.instance.GetCannonInfo(cannonView.cannonId);
							if(info != null) {
								cannonView.Unlock();
							}
						}
					}
					
					_buttonUnlock.UpdateLabels();
					
					_unlocking = false;
					
					// Runs after UpdateLabels, so the row is laid out using the buy button's
					// refreshed labels.
					_buttonSpacer.UpdatePositions();
				}
			}
		}
				
		public override void HandleUpdate() {
			base.HandleUpdate();
		}
	}
}
