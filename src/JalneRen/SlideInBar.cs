using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// A bar in the top right corner of the tabs stage: a number left of an icon on a shadow
	/// background, in the theme's colours. It stays hidden above the screen until shown, then slides
	/// down to its open place. CoinBar and HeartBar are such bars.
	/// </summary>
	public class SlideInBar : FContainer
	{
		protected FSliceSprite _background;
		protected NMLabel _label;
		protected float _openY;
		protected float _closedY;

		private bool _showing;
		private float _showProgress;
		private float _showSpeed;
		private float _showDelay;

		protected SlideInBar()
		{
			_background = new FSliceSprite("Shadow", 10f, 10f, 10f, 10f, 10f, 10f);
			AddChild(_background);

			_label = new NMLabel(Assets.font, "0", Defines.textFontSize);
			_label.shouldDestroyOnRemoveFromStage = false;
			AddChild(_label);

			x = Core.guiHalfWidth - Defines.GUI_SPACING * 3f;
			isVisible = false;

			ThemeManager.instance.ThemeSwitched += UpdateColors;
			UpdateColors();
		}

		/// <summary>
		/// Shows the text left of an icon of the given size whose right edge sits at x 0; the
		/// background grows to the left around both.
		/// </summary>
		protected void SetText(string text, float iconSize)
		{
			_label.text = text;
			_label.x = -iconSize - Defines.GUI_SPACING - _label.width * 0.5f;
			_background.width = iconSize + Defines.GUI_SPACING * 3f + _label.width;
			_background.height = iconSize + Defines.GUI_SPACING;
			_background.x = Defines.GUI_SPACING - _background.width * 0.5f;
		}

		private void UpdateColors()
		{
			_background.color = ThemeManager.instance.shadowColor;
			_label.color = ThemeManager.instance.textColor;
		}

		/// <summary>
		/// Slides the bar in after delay seconds, taking 1/speed seconds; a huge speed shows it at
		/// once. Does nothing while it is already shown.
		/// </summary>
		protected void SlideIn(float speed, float delay)
		{
			if (_showing)
			{
				return;
			}
			_showing = true;
			_showSpeed = speed;
			_showDelay = delay;
			_showProgress = 0;
		}

		protected void UpdateSlide()
		{
			if (_showing && _showProgress < 1)
			{
				if (_showDelay > 0)
				{
					_showDelay -= Core.time;
				}
				else
				{
					isVisible = true;
					_showProgress = Mathf.Min(1, _showProgress + Core.time * _showSpeed);
					y = NMMath.Lerp(_closedY, _openY, NMMath.EaseOutBack(_showProgress));
				}
			}
		}
	}
}
