/*
 * Shows a modal offer over a darkened cover on the GUI stage and waits for one choice. Show
 * rebuilds the column of buttons and restarts a countdown, and Update runs it down each frame and
 * declines when it hits zero. A button release records the pick in secondChanceResult, closes the
 * offer and raises the matching event. Close stops the updates and removes the view, so the next
 * Show adds it to the stage again.
 */
using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// The offer to play on after the cannon was hit: watch a video when one is ready, spend an
	/// extra life when hearts are held, or decline. Running out of time declines. The choice is left
	/// in secondChanceResult and reported through SecondChanceRequested or SecondChanceDeclined.
	/// </summary>
	public class SecondChance : FContainer
	{
		public delegate void SecondChanceEventHandler();
		public event SecondChanceEventHandler SecondChanceRequested;
		public event SecondChanceEventHandler SecondChanceDeclined;

		/// <summary>
		/// Watch_Ad, the enum's first value, until a pick is made; a decline leaves the previous
		/// value in place, so read it only after SecondChanceRequested.
		/// </summary>
		public SecondChanceResult secondChanceResult;

		private const float _offerTime = 5f;

		private static SecondChance _instance;

		private FSpacer _spacer;
		private FLabel _timerLabel;
		private NMButton _buttonVideo;
		private NMButton _buttonLife;
		private float _timer;

		public SecondChance()
		{
			FSprite cover = new FSprite("Blank");
			cover.width = Futile.screen.width * 1.5f;
			cover.height = Futile.screen.height * 1.5f;
			cover.color = Color.black;
			cover.alpha = 0.5f;
			AddChild(cover);
		}

		public static SecondChance instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SecondChance();
				}
				return _instance;
			}
		}

		public bool SecondChanceAvailable()
		{
			// Uses the same two conditions that Show uses to add the video and life buttons, so it
			// is true exactly when at least one of them would appear.
			return VoodooSauce.IsRewardedVideoAvailable() || (Core.extraLivesEnabled && Stats.instance.heartsBalance > 0);
		}

		/// <summary>
		/// Builds the offer anew each time, so it has the current language, colours and choices.
		/// </summary>
		public void Show()
		{
			if (_spacer != null)
			{
				_spacer.RemoveFromContainer();
			}
			_spacer = new FSpacer(FSpacerType.Vertical, false);
			_spacer.spacing = Defines.GUI_SPACING * 2f;
			AddChild(_spacer);

			NMLabel header = new NMLabel(Assets.font, TextManager.GetInstance().GetText("CONTINUE"), Defines.textFontSize);
			header.color = ThemeManager.instance.textColor;
			_spacer.AddChild(header);

			_timerLabel = new FLabel("Font_Big", string.Empty);
			_timerLabel.color = ThemeManager.instance.textColor;
			_spacer.AddChild(_timerLabel);

			// Reset to null so that a button from an earlier offer, or one not shown this time,
			// can never match in HandleButtonRelease.
			_buttonVideo = null;
			if (VoodooSauce.IsRewardedVideoAvailable())
			{
				_buttonVideo = NMButton.CreateWithLabelAndBadge("Button", Assets.font, Defines.buttonFontSize,
					ThemeManager.instance.buttonTextColor, TextManager.GetInstance().GetText("WATCH_VIDEO"), "Watch", Vector2.zero, new Vector2(0, 2f), Defines.GUI_SPACING);
				_buttonVideo.badge.color = ThemeManager.instance.buttonTextColor;
				AddButton(_buttonVideo, ThemeManager.instance.buttonRetryColor);
			}

			_buttonLife = null;
			if (Core.extraLivesEnabled && Stats.instance.heartsBalance > 0)
			{
				_buttonLife = NMButton.CreateWithLabelAndBadge("Button", Assets.font, Defines.buttonFontSize,
					ThemeManager.instance.buttonTextColor, string.Format(TextManager.GetInstance().GetText("USE_EXTRA_LIFE"), Stats.instance.heartsBalance), "Heart", Vector2.zero, new Vector2(0, 2f), Defines.GUI_SPACING);
				_buttonLife.badge.color = Color.red;
				AddButton(_buttonLife, ThemeManager.instance.buttonRetryColor);
			}

			AddButton(NMButton.CreateWithLabel("Button", Assets.font, Defines.buttonFontSize,
				ThemeManager.instance.buttonTextColor, TextManager.GetInstance().GetText("NO_THANKS"), Defines.buttonTextOffset), ThemeManager.instance.buttonColor);

			_spacer.UpdatePositions();

			// The countdown restarts even when the offer is already on stage, but ListenForUpdate
			// is only called when the view is newly added, which matches the single removal in
			// Close.
			_timer = _offerTime;
			UpdateTimerLabel();
			if (!isOnStage)
			{
				BallBlastMain.stageGui.AddChild(this);
				ListenForUpdate(Update);
			}
		}

		private void AddButton(NMButton button, Color color)
		{
			button.SetColors(color, color);
			button.SignalRelease += HandleButtonRelease;
			_spacer.AddChild(button);
		}

		private void HandleButtonRelease(FButton button)
		{
			// Any button that is neither the video nor the life button is "no thanks".
			if (button == _buttonVideo)
			{
				secondChanceResult = SecondChanceResult.Watch_Ad;
			}
			else if (button == _buttonLife)
			{
				// The heart is spent and saved before the event is raised.
				Stats.instance.heartsBalance--;
				Stats.instance.Save();
				secondChanceResult = SecondChanceResult.Extra_Life;
			}
			else
			{
				Decline();
				return;
			}

			Close();
			if (SecondChanceRequested != null)
			{
				SecondChanceRequested();
			}
		}

		private void Decline()
		{
			Close();
			if (SecondChanceDeclined != null)
			{
				SecondChanceDeclined();
			}
		}

		private void Close()
		{
			RemoveListenForUpdate();
			RemoveFromContainer();
		}

		private void UpdateTimerLabel()
		{
			// Rounds up: 5.0 down to 4.01 shows 5, and 0.3 left shows 1.
			_timerLabel.text = Mathf.CeilToInt(_timer).ToString();
		}

		private void Update()
		{
			_timer -= Core.time;
			// Decline closes the offer, so return skips updating the label of a view that is
			// already removed.
			if (_timer <= 0)
			{
				Decline();
				return;
			}
			UpdateTimerLabel();
		}
	}
}
