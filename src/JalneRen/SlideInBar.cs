using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// A bar on the tabs stage that stays hidden above the screen until shown, then slides down to
	/// its open place. CoinBar and HeartBar are such bars.
	/// </summary>
	public class SlideInBar : FContainer
	{
		protected float _openY;
		protected float _closedY;

		private bool _showing;
		private float _showProgress;
		private float _showSpeed;
		private float _showDelay;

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
