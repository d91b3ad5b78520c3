/*
 * Shows the coins earned while the game was away, with options to collect them or to watch a
 * rewarded video for double. Collecting adds the amount, saves, tells OfflineManager the payout is
 * done and plays a coin burst. The double path does the same from RewardedVideoComplete, paying
 * twice the amount only when the video was watched. Button handlers are attached in Opened and
 * removed on the first press. While no rewarded video is available, HandleUpdate checks again
 * every 0.25 seconds and keeps the double button greyed.
 */
using UnityEngine;

namespace JalneRen {
	public class DialogOfflinePayout : DialogBallBlast {
		private NMLabel _text;
		private NMButton _buttonTake;
		private NMButton _buttonTakeX2;
		
		private long _coinsEarned;
		
		private float _timer;
		/// <summary>
		/// True while the last check found no rewarded video. HandleUpdate only polls while this is
		/// set.
		/// </summary>
		private bool _checkForAvailableAd;
		
		public DialogOfflinePayout(long coinsEarned) : base("DialogOfflinePayout") {
			StartContent();
			
			_coinsEarned = coinsEarned;
			
			_text = CreateLabel(TextManager.GetInstance().GetText("EARNED_WHILE_AWAY"));
			_text.color = ThemeManager.instance.dialogTextColor;
			_text.FitToWidth(Futile.screen.width - Defines.GUI_SPACING * 8f);
			_content.AddChild(_text);

			FSpacer coinSpacer = new FSpacer(FSpacerType.Vertical, false);
			coinSpacer.marginTop = Defines.GUI_SPACING * 2f;
			coinSpacer.marginBottom = Defines.GUI_SPACING * 2f;
			coinSpacer.marginLeft = Defines.GUI_SPACING * 2f;
			coinSpacer.marginRight = Defines.GUI_SPACING * 2f;
			coinSpacer.spacing = Defines.GUI_SPACING * 2f;

			NMLabel earnedLabel = CreateSmallLabel(TextManager.GetInstance().GetText("YOU_EARNED"));
			earnedLabel.color = ThemeManager.instance.dialogTextColor;
			coinSpacer.AddChild(earnedLabel);
			
			FSpacer priceSpacer = new FSpacer(FSpacerType.Horizontal, false);
			priceSpacer.spacing = Defines.GUI_SPACING;
			
			Coin coin = new Coin(0.25f);
			coin.scale = 2.5f;
			coin.y = 2f;
			priceSpacer.AddChild(coin);

			NMLabel coinsLabel = new NMLabel(Assets.font, _coinsEarned.ToSimpleK(), Defines.textFontSize, -1, -1);
			coinsLabel.color = ThemeManager.instance.dialogTextColor;
			coinsLabel.shouldDestroyOnRemoveFromStage = false;
			priceSpacer.AddChild(coinsLabel);
			
			priceSpacer.UpdatePositions();
			coinSpacer.AddChild(priceSpacer);
			
			coinSpacer.UpdatePositions();
			_content.AddChild(coinSpacer);
			
			FSpacer buttonSpacer = new FSpacer(FSpacerType.Vertical, false);
			buttonSpacer.spacing = Defines.GUI_SPACING;
			_content.AddChild(buttonSpacer);
			
			_buttonTake = NMButton.CreateWithLabel("Button", Assets.font, Defines.buttonFontSize,
				ThemeManager.instance.buttonTextColor, TextManager.GetInstance().GetText("COLLECT"), Vector2.zero);
			_buttonTake.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
			buttonSpacer.AddChild(_buttonTake);
			
			_buttonTakeX2 = NMButton.CreateWithLabelAndBadge("Button", Assets.font, Defines.buttonFontSize,
					ThemeManager.instance.buttonTextColor, TextManager.GetInstance().GetText("DOUBLE"), "Watch", Vector2.zero, new Vector2(0, 2f), Defines.GUI_SPACING);
			_buttonTakeX2.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
			
			_buttonTakeX2.badge.color = ThemeManager.instance.buttonTextColor;
			
			buttonSpacer.AddChild(_buttonTakeX2);
			
			buttonSpacer.UpdatePositions();
			
			EndContent(DialogModes.FixedSize);

			// Added after EndContent, sized to the coin panel's final size and moved behind the
			// panel's children.
			FSprite newBG = new FSprite("Blank");
			newBG.width = coinSpacer.width;
			newBG.height = coinSpacer.height;
			newBG.color = Color.Lerp(ThemeManager.instance.dialogColor, Color.black, 0.25f);
			coinSpacer.AddStaticChild(newBG);
			newBG.MoveToBack();
			
			// SCALE TO FIT
			// fit horizontal
			float guiRatioX = Core.guiWidth / _content.width;
			
			// fit vertical
			float guiRatioY = (Core.guiHalfHeight - Core.safeAreaTop) / _content.height;

			// apply fit
			float scaleRatio = Mathf.Min(guiRatioX, guiRatioY);
			// The scale is min(guiWidth / content width, (guiHalfHeight - safeAreaTop) / content
			// height), applied only when it is below 1, so the dialog can shrink but never grows.
			// For example, widths 600 over 800 give 0.75 and heights 450 over 300 give 1.5, so the
			// scale becomes 0.75.
			if(scaleRatio < 1f) {
				scale = scaleRatio;
			}
			
			// position
			y = _content.halfHeight * this.scale;
			
			// Sets the double button's initial colour and starts polling if no video is ready.
			UpdateX2Button();
		}
		
		private void UpdateX2Button() {			
			Color buttonColor = ThemeManager.instance.buttonColor;
			
			bool adAvailable = VoodooSauce.IsRewardedVideoAvailable();
			
			if(adAvailable) {
				_checkForAvailableAd = false;
			} else {
				// Mixes 85 percent grey into the button colour to mark the video as unavailable.
				// Only the colour changes.
				buttonColor = Color.Lerp(buttonColor, Color.gray, 0.85f);
				_checkForAvailableAd = true;
			}
			
			_buttonTakeX2.SetColors(buttonColor, buttonColor);
		}
		
		private void HandleButtonRelease(FButton button) {
			// Both handlers are removed before acting on any press, so a second press on either
			// button does nothing.
			if(_buttonTake != null)
				_buttonTake.SignalRelease -= HandleButtonRelease;
			
			if(_buttonTakeX2 != null)
				_buttonTakeX2.SignalRelease -= HandleButtonRelease;
			
			if(button == _buttonTake) {
				Hide(DialogAnimations.SlideUp);
				_lastPressedButtonData = button.data;
				
				Stats.instance.coinsBalance += _coinsEarned;
				Stats.instance.Save();
				
				OfflineManager.instance.PayoutDone();
				BallBlastGame.instance.CreateCoinBurst(_coinsEarned);
			}
			
			if(button == _buttonTakeX2) {
				// Nothing is paid here. The payout happens in RewardedVideoComplete once the video
				// call reports back.
				VoodooSauce.ShowRewardedVideo(RewardedVideoComplete);
			}
		}
		
		/// <summary>
		/// Pays double when the video was watched and the base amount otherwise, so the player is
		/// paid in both cases.
		/// </summary>
		private void RewardedVideoComplete(bool videoWatched) {
			if(videoWatched) {
				Stats.instance.coinsBalance += _coinsEarned * 2;
			} else {
				Stats.instance.coinsBalance += _coinsEarned;
			}
			
			Stats.instance.Save();
			
			Hide(DialogAnimations.SlideUp);
			
			OfflineManager.instance.PayoutDone();
			BallBlastGame.instance.CreateCoinBurst(_coinsEarned);
		}
		
		public override void Closed() {
			VoodooSauce.HideCrossPromo();
			base.Closed();
		}
		
		public override void Opened() {
			if(_buttonTake != null)
				_buttonTake.SignalRelease += HandleButtonRelease;
			
			if(_buttonTakeX2 != null)
				_buttonTakeX2.SignalRelease += HandleButtonRelease;
			
			VoodooSauce.ShowCrossPromo(null, null);
			base.Opened();
		}
		
		public override void HandleUpdate() {
			if(_checkForAvailableAd) {
				// _timer starts at zero, so the first check runs on the first frame. Later checks
				// run every 0.25 seconds until a video is found.
				_timer -= Core.time;
				
				if(_timer <= 0f) {
					UpdateX2Button();
					
					_timer = 0.25f;
				}
			}
			
			base.HandleUpdate();
		}
	}
}
