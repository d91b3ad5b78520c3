using System;
using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// Numbered bouncing ball. It slides in from a side wall (Appearing), then falls and bounces on
	/// the floor and off the walls (Normal). Bullet hits count its value down; at zero the game
	/// splits it in two smaller balls or pops it. Motion runs in play-area units in _xPos/_yPos;
	/// SyncPos squeezes the height above the floor by Core.verticalScale on short screens. Bosses
	/// subclass it and replace the protected parts.
	/// </summary>
	public class Ball : FContainer
	{
		public BallStates ballState;

		protected FSprite _ball;
		private FSprite _spikes;
		protected FSprite _highlight;
		protected FLabel _labelShadow;
		protected FLabel _label;

		protected float _xPos;
		protected float _yPos;
		protected float _velocityX;
		protected float _velocityY;
		protected float _ballRotation;
		protected float _rotationSpeed;

		protected bool _bumping;
		protected float _bumpProgress;
		protected bool _labelsAreDirty;

		private int _size;
		private long _value;
		private long _originalValue;
		private float _bounceVelocity;

		private bool _blinking;
		private float _blinkProgress;

		public Ball()
		{
			// The tester panel's spikes show behind the balls built while they are switched on.
			_spikes = new FSprite("Themes/Spikes");
			_spikes.isVisible = Core.spikesEnabled;
			AddChild(_spikes);
			_ball = new FSprite("Blank");
			AddChild(_ball);
			_highlight = new FSprite("Blank");
			AddChild(_highlight);
			_labelShadow = new FLabel("Font_Big", "0");
			AddChild(_labelShadow);
			_label = new FLabel("Font_Big", "0");
			AddChild(_label);
		}

		/// <summary>
		/// Size 1 is the smallest ball; each size up is 0.35 cells wider and bounces 1.5 cells
		/// higher (size 4: 1.9 cells wide, apex 9.5 cells above the floor). The ball starts just
		/// outside a random side wall in the upper part of the play area, heading inward.
		/// </summary>
		public virtual void Reset(int size, long value)
		{
			_size = size;
			_value = value;
			_originalValue = value;

			ThemeInfo themeInfo = ThemeData.instance.GetActiveThemeInfo();
			_ball.SetElementByName(themeInfo.ballElement);
			_ball.scale = 1;
			_ball.scale = Core.cellWidth * (0.5f + size * 0.35f) / _ball.width;
			_ball.rotation = 0;
			_spikes.scale = _ball.scale * 1.1f;
			_highlight.SetElementByName(themeInfo.ballHighlightElement);
			_highlight.scale = _ball.scale;
			_highlight.isVisible = true;

			_label.y = themeInfo.ballTextOffsetY * _ball.scale;
			_labelShadow.y = _label.y - _ball.height * 0.04f;
			_label.isVisible = !Core.hideBallNumbers;
			_labelShadow.isVisible = _label.isVisible;

			scale = 1;
			_bumping = false;
			_bumpProgress = 0;
			_blinking = false;
			_ballRotation = 0;
			// Speed that lifts the ball's bottom to its apex height against gravity.
			_bounceVelocity = Mathf.Sqrt(-2 * Core.gravity * Core.cellHeight * (3.5f + size * 1.5f));

			float side = NMRandom.PlusMin();
			_xPos = side * (Core.playAreaHalfWidth + radius);
			_yPos = Core.baseY + Core.playAreaHeight * NMRandom.Range(0.6f, 0.75f);
			SetVelocityX(-side * speedX);
			_velocityY = 0;
			ballState = BallStates.Appearing;

			UpdateLabels();
			SyncPos();
		}

		/// <summary>
		/// Places the ball at a point (unscaled height) heading left or right; it falls from there.
		/// </summary>
		public void MoveToLocation(float xPos, float yPos, bool left)
		{
			_xPos = xPos;
			_yPos = yPos;
			SetVelocityX(left ? -speedX : speedX);
			_velocityY = 0;
			ballState = BallStates.Normal;
			SyncPos();
		}

		/// <summary>
		/// A half of a popped ball: it starts where the parent was and jumps up to its side.
		/// </summary>
		public void Split(float xPos, float yPos, bool left)
		{
			MoveToLocation(xPos, yPos, left);
			_velocityY = _bounceVelocity * 0.6f;
		}

		/// <summary>
		/// Counts the value down by the bullet power, at most what is left, and returns the points
		/// scored: value 3 hit with power 5 returns 3. A running bump is not restarted.
		/// </summary>
		public int Hit(int power)
		{
			long points = Math.Min(power, _value);
			_value -= points;
			_labelsAreDirty = true;
			if (!_bumping)
			{
				_bumping = true;
				_bumpProgress = 0;
			}
			return (int)points;
		}

		public void Blink()
		{
			_blinking = true;
			_blinkProgress = 0;
		}

		/// <summary>
		/// Like the cannon's: 2 s switching between red and the ball colour every 0.1 s.
		/// </summary>
		public void UpdateBlink()
		{
			if (_blinking)
			{
				_blinkProgress += Core.time * 0.5f;
				_ball.color = (int)(_blinkProgress * 10) % 2 == 0 ? Color.red : CalcBallColor(_value);
				if (_blinkProgress >= 1)
				{
					_blinking = false;
					UpdateLabels();
				}
			}
		}

		/// <summary>
		/// Blends through the theme's five ball colours as the value rises from 0 to
		/// Core.ballRedValue; higher values keep the last colour.
		/// </summary>
		public virtual Color CalcBallColor(float value)
		{
			ThemeManager theme = ThemeManager.instance;
			Color[] colors = { theme.ballColor1, theme.ballColor2, theme.ballColor3, theme.ballColor4, theme.ballColor5 };
			float t = Mathf.Clamp01(value / Mathf.Max(1, Core.ballRedValue)) * (colors.Length - 1);
			int i = Mathf.Min((int)t, colors.Length - 2);
			return Color.Lerp(colors[i], colors[i + 1], t - i);
		}

		/// <summary>
		/// Colour and number from the current value; the number (1.50k style) is scaled to fit
		/// inside the ball.
		/// </summary>
		public virtual void UpdateLabels()
		{
			_labelsAreDirty = false;
			_ball.color = CalcBallColor(_value);
			_highlight.color = Color.white;
			_spikes.color = Color.Lerp(_ball.color, Color.black, 0.5f);
			_label.color = ThemeManager.instance.ballTextColor;
			_labelShadow.color = Color.Lerp(_ball.color, Color.black, 0.3f);
			_label.text = _value.ToSimpleK();
			_labelShadow.text = _label.text;
			_label.scale = 1;
			_label.scale = Mathf.Min(_ball.width * 0.45f / _label.textRect.height, _ball.width * 0.7f / _label.textRect.width);
			_labelShadow.scale = _label.scale;
		}

		public virtual void Update()
		{
			if (_labelsAreDirty)
			{
				UpdateLabels();
			}
			// Freeze stops the balls where they are.
			if (!Core.frozen)
			{
				switch (ballState)
				{
					case BallStates.Appearing:
						UpdateAppearing();
						break;
					case BallStates.Normal:
						UpdateNormal();
						break;
				}
			}
			Bump();
			SyncPos();
		}

		/// <summary>
		/// Slides inward at the appear speed (faster when no ball is in play) until the whole ball
		/// is inside the walls, then falls in.
		/// </summary>
		protected virtual void UpdateAppearing()
		{
			_xPos += _velocityX * Core.ballAppearSpeed * Core.time;
			if (Mathf.Abs(_xPos) + radius <= Core.playAreaHalfWidth)
			{
				ballState = BallStates.Normal;
			}
			RotateBall();
		}

		/// <summary>
		/// Every floor hit sends the ball up at its size's bounce speed, so it always reaches the
		/// same height. Walls only turn it while it moves into them.
		/// </summary>
		protected virtual void UpdateNormal()
		{
			_velocityY += Core.gravity * Core.time;
			_xPos += _velocityX * Core.time;
			_yPos += _velocityY * Core.time;

			if (_yPos - radius < Core.baseY)
			{
				_yPos = Core.baseY + radius;
				_velocityY = _bounceVelocity;
				SyncPos();
				BallBlastGame.instance.BallHitFloor(this);
			}
			if ((_xPos + radius > Core.playAreaHalfWidth && _velocityX > 0) || (_xPos - radius < -Core.playAreaHalfWidth && _velocityX < 0))
			{
				SetVelocityX(-_velocityX);
			}
			RotateBall();
		}

		/// <summary>
		/// Rolls the ball with its sideways speed; a ball with a highlight stays upright so the
		/// shine stays on top. The number never turns.
		/// </summary>
		protected virtual void RotateBall()
		{
			_ballRotation += _rotationSpeed * Core.time;
			_ball.rotation = _highlight.isVisible ? 0 : _ballRotation;
			_spikes.rotation = _ballRotation;
		}

		/// <summary>
		/// A hit swells the whole ball by up to 10% and back over 0.1 s; progress is back at 0 when
		/// the bump ends.
		/// </summary>
		protected virtual void Bump()
		{
			if (_bumping)
			{
				_bumpProgress += Core.time * 10;
				if (_bumpProgress >= 1)
				{
					_bumpProgress = 0;
					_bumping = false;
				}
			}
			scale = 1 + NMMath.C_curve(_bumpProgress) * 0.1f;
		}

		protected void SyncPos()
		{
			x = _xPos;
			y = Core.baseY + radius + (_yPos - Core.baseY - radius) * Core.verticalScale;
		}

		private void SetVelocityX(float velocityX)
		{
			_velocityX = velocityX;
			// Rolls clockwise (positive in Futile) when moving right.
			_rotationSpeed = NMMath.RadiansToDegrees(velocityX / radius);
		}

		private float speedX
		{
			get { return Core.cellWidth * 1.25f; }
		}

		public int size
		{
			get { return _size; }
		}

		public long value
		{
			get { return _value; }
		}

		public long originalValue
		{
			get { return _originalValue; }
		}

		public float width
		{
			get { return _ball.width; }
		}

		public float height
		{
			get { return _ball.height; }
		}

		public float radius
		{
			get { return _ball.width * 0.5f; }
		}

		public float unscaledPosY
		{
			get { return _yPos; }
		}

		public Color color
		{
			get { return _ball.color; }
		}
	}
}
