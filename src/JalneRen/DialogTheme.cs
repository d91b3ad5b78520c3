/*
 * Displays a theme's preview with its unlock requirement. When the requirement has a target value,
 * it also shows a progress label and bar. In Unlock mode it adds a "new" header, a particle blast
 * and spray, two counter-rotating ray sprites and a delayed unlock sound, all centred on the theme
 * view once layout is done. While a locked theme is shown, the lock icon blinks open and closed.
 * The private Update drives these animations and is registered only while the dialog is on stage.
 * OK hides the dialog with an animation chosen by the mode.
 */
using System;
using UnityEngine;

namespace JalneRen {
	public class DialogTheme : DialogBallBlast {
		private ThemeInfo _themeInfo;
		
		private ThemeView _themeView;
		
		private FSprite _lock;
		private NMLabel _labelUnlock;
		private NMLabel _labelProgress;
		
		private NMButton _buttonOk;
		
		private float _lockAnimationProgress;
		/// <summary>
		/// Current state of the blinking lock. The first Update toggles it to true and shows the
		/// closed lock.
		/// </summary>
		private bool _lockAnimationLocked;
		
		private FSprite _progressBarBottom;
		private FWipeSprite _progressBarTop;
		
		private DialogThemeModes _mode;
		
		private FSprite _rays1;
		private FSprite _rays2;
		private ParticleSystems _particleSystem;
		private FContainer _particleLayer;
		
		public DialogTheme(ThemeInfo themeInfo, DialogThemeModes mode) : base("DialogTheme") {
			_themeInfo = themeInfo;
			_mode = mode;
			
			StartContent();
			
			// UNLOCK MODE config
			if(_mode == DialogThemeModes.Unlock) {
				// The particle system and its layer exist only in Unlock mode. Update checks for
				// null before advancing them.
				_particleSystem = new ParticleSystems(32, 8);
				
				_particleLayer = new FContainer();
				_content.AddStaticChild(_particleLayer);
				
				// blast
				ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Particles/Speck", _particleLayer);
				Effects.InitEmitter_Theme_Unlocked_Sparkle_Blast(emitter, Vector2.zero, 100f, ThemeManager.instance.unlockEffectColor);

				// spray
				emitter = _particleSystem.AddParticleEmitter("Particles/Speck", _particleLayer);
				Effects.InitEmitter_Theme_Unlocked_Sparkle_Spray(emitter, Vector2.zero, ThemeManager.instance.unlockEffectColor);
				
				// rays 1
				_rays1 = new FSprite("Particles/Rays");
				_rays1.color = ThemeManager.instance.unlockEffectColor;
				_rays1.shader = FShader.Additive;
				_rays1.scale = 2f;
				_content.AddStaticChild(_rays1);
				
				// rays 2
				_rays2 = new FSprite("Particles/Rays");
				_rays2.color = ThemeManager.instance.unlockEffectColor;
				_rays2.shader = FShader.Additive;
				_rays2.scale = 2f;
				_content.AddStaticChild(_rays2);
				
				SoundPlayer.instance.PlaySoundDelayed("Unlock", 0.25f);
			}

			
			if(_mode == DialogThemeModes.Unlock)
				AddHeader(TextManager.GetInstance().GetText("NEW"));
			
			_themeView = new ThemeView(themeInfo.themeId, false);
			_content.AddChild(_themeView);
			
			FSpacer unlockSpacer = new FSpacer(FSpacerType.Horizontal, false);
			unlockSpacer.spacing = Defines.GUI_SPACING;
			
			// The lock icon is created only for a locked theme, and its presence is what enables
			// the blink in Update.
			if(_themeInfo.unlocked == false) {
				_lock = new FSprite("Lock_Small");
				_lock.y = 3f;
				unlockSpacer.AddChild(_lock);
			}
			
			float labelWidth = 150f;

			string unlockText = themeInfo.textId;
			// The upper-cased textId is used as the text key. Its text is a format string that
			// receives unlockValue.
			unlockText = unlockText.ToUpper();

			_labelUnlock = CreateSmallLabel(string.Format(TextManager.GetInstance().GetText(unlockText), themeInfo.unlockValue));
			_labelUnlock.WrapToFitWidth(labelWidth);
			unlockSpacer.AddChild(_labelUnlock);
			
			unlockSpacer.UpdatePositions();
			
			_content.AddChild(unlockSpacer);
			
			// progress
			if(themeInfo.unlockValue > 0) {
				AddDummy(5f);
				
				FSpacer progressSpacer = new FSpacer(FSpacerType.Vertical, false);
				progressSpacer.spacing = Defines.GUI_SPACING * 0.5f;
				
				long currentValue = themeInfo.GetCurrentValue();
				string progressStr = string.Format("{0}/{1}", currentValue, themeInfo.unlockValue);

				// From 100000 upward, both numbers are shortened with ToSimpleK. Only the current
				// value decides this.
				if(currentValue >= 100000L) {
					progressStr = string.Format("{0}/{1}", currentValue.ToSimpleK(), themeInfo.unlockValue.ToSimpleK());
				}

				_labelProgress = CreateSmallLabel(progressStr);
				progressSpacer.AddChild(_labelProgress);
				
				_progressBarBottom = new FSprite("Progress_Bar");
				progressSpacer.AddChild(_progressBarBottom);
				
				_progressBarTop = new FWipeSprite("Progress_Bar_Fill");
				// The fill is the fraction reached; for example, 30 of 120 gives 0.25.
				_progressBarTop.wipeLeftAmount = (float)currentValue / themeInfo.unlockValue;
				progressSpacer.AddStaticChild(_progressBarTop);
				
				progressSpacer.UpdatePositions();
				_content.AddChild(progressSpacer);
				
				// The fill is a static child, so the spacer does not place it. It is aligned to
				// the background bar after layout instead.
				_progressBarTop.x = _progressBarBottom.x;
				_progressBarTop.y = _progressBarBottom.y;
			}
			
			FSpacer buttonSpacer = new FSpacer(FSpacerType.Horizontal, false);
			buttonSpacer.spacing = Defines.GUI_SPACING;
			
			_buttonOk = CreateButton(TextManager.GetInstance().GetText("OK"));
			buttonSpacer.AddChild(_buttonOk);
			
			buttonSpacer.UpdatePositions();
			_content.AddChild(buttonSpacer);

			
			EndContent(DialogModes.FixedSize);
			
			// Positions are copied after EndContent, once layout has placed the theme view.
			if(_mode == DialogThemeModes.Unlock) {
				_rays1.x = _themeView.x;
				_rays1.y = _themeView.y;
				_rays2.x = _rays1.x;
				_rays2.y = _rays1.y;
				
				_particleLayer.x = _rays1.x;
				_particleLayer.y = _rays1.y;
			}
			
			UpdateColors();
		}
		
		private void UpdateColors() {
			if(_lock != null) {
				_lock.color = ThemeManager.instance.dialogTextColor;
			}
			_labelUnlock.color = ThemeManager.instance.dialogTextColor;
			
			if(_labelProgress != null) {
				_labelProgress.color = ThemeManager.instance.dialogTextColor;
				_progressBarBottom.color = ThemeManager.instance.progressBackColor;
				_progressBarTop.color = ThemeManager.instance.progressFillColor;
			}

			_buttonOk.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
			_buttonOk.SetTextColor(ThemeManager.instance.buttonTextColor);
		}
		
		public override void HandleAddedToStage() {
			_buttonOk.SignalRelease += HandleButtonRelease;
			
			ListenForUpdate(Update);

			base.HandleAddedToStage();
		}
		
		public override void HandleRemovedFromStage() {
			_buttonOk.SignalRelease -= HandleButtonRelease;
			
			RemoveListenForUpdate();

			base.HandleRemovedFromStage();
		}

		/// <summary>
		/// The mode decides the closing animation: slide up in Normal mode, grow-shrink otherwise.
		/// </summary>
		private void HandleButtonRelease(FButton button) {
			_lastPressedButtonData = button.data;
			
			if (button == _buttonOk) {
				if(_mode == DialogThemeModes.Normal) {
					Hide(DialogAnimations.SlideUp);
				} else {
					Hide(DialogAnimations.GrowShrink);
				}
				
				if (_buttonClose != null)
					_buttonClose.SignalRelease -= HandleButtonRelease;
			} else {
				string language = (string)button.data;
				if(TextManager.GetInstance().language.Equals(language) == false) {
					Settings.instance.language = language;
					Settings.instance.Save();
					
					TextManager.GetInstance().LoadLanguage(Settings.instance.language);
				}
			}
		}
		
		private void Update() {
			if(_lock != null) {
				_lockAnimationProgress -= Core.time;
				// Toggles every 0.5 seconds between the closed and open lock sprites.
				if(_lockAnimationProgress < 0f) {
					_lockAnimationLocked = !_lockAnimationLocked;
					
					if(_lockAnimationLocked) {
						_lock.SetElementByName("Lock_Small");
					} else {
						_lock.SetElementByName("Lock_Small_Open");
					}
					_lockAnimationProgress = 0.5f;
				}
			}
			
			if(_rays1 != null) {
				// The two ray sprites spin in opposite directions, at 20 and 50 per second.
				_rays1.rotation += 20f * Core.time;
				_rays2.rotation -= 50f * Core.time;
			}
			
			if(_particleSystem != null) {
				_particleSystem.Update(Core.time);
			}
		}
				
		public override void HandleUpdate() {
			base.HandleUpdate();
		}
	}
}
