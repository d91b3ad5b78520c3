/*
 * Two bosses built on Ball. BossMini is a white ball with a spike sprite behind it and a cross on
 * top, and both turn with the ball. BossEight is the main boss: face sprites sit in one container,
 * and its own Update switches between an Appearing drop-in and a Normal sway. While Normal, a
 * timer periodically spawns balls through BallBlastGame.SpawnBossBall, limited by a cap. The spawn
 * interval, the cap and the spawn sizes are derived in the constructor from Stats.instance level
 * and attempts. Both bosses test bullets with a vertical band check followed by a point-in-circle
 * check.
 */
using UnityEngine;

namespace JalneRen
{
	public class BossMini : Boss
	{
		/// <summary>
		/// Spikes are moved behind every other child and the cross sits on top; Reset sizes both of
		/// them and Update spins them.
		/// </summary>
		private FSprite _cross;
		private FSprite _spikes;

		Color _hitColor = RXColor.GetColorFromHex(0xF37574);

		/// <summary>
		/// The sprites must exist before Reset(1, 0) runs, because the Reset override sizes them
		/// from _ball.
		/// </summary>
		public BossMini() {
			_cross = new FSprite("Cross");
			_spikes = new FSprite("Themes/Spikes");
			AddChild(_spikes);
			_spikes.MoveToBack();
			AddChild(_cross);

			isMainBoss = false;

			Reset(1, 0);
		}

		/// <summary>
		/// Base Reset runs first, and the cross and spike sizes are read from _ball after it: the
		/// cross gets half the ball's width and height, and the spikes 1.1 times its scale.
		/// </summary>
		public override void Reset(int size, long value) {
			base.Reset(size, value);
			_ball.SetElementByName("Bosses/Eight/Ball");
			_highlight.isVisible = false;
			_label.isVisible = false;
			_labelShadow.isVisible = false;

			_cross.width = _ball.width * 0.5f;
			_cross.height = _ball.height * 0.5f;

			_spikes.scale = _ball.scale * 1.1f;
		}

		/// <summary>
		/// The band test rejects most bullets cheaply. For example, with y 100 and height 80, any
		/// bullet outside 60..140 fails before the circle test against radius runs.
		/// </summary>
		public override bool CollidesWith(Bullet bullet) {
			if (bullet.y >= y - height*0.5f && bullet.y <= y + height*0.5f) {
				return NMMath.PointIsInsideCircle(bullet.GetPosition(), x, y, radius);
			}
			return false;
		}

		/// <summary>
		/// The value argument plays no part; the result is white.
		/// </summary>
		public override Color CalcBallColor(float value) {
			return RXColor.GetColorFromHex(0xFFFFFF);
		}

		/// <summary>
		/// The spikes take the ball color moved halfway to black, so a white ball gives spikes of
		/// (0.5, 0.5, 0.5).
		/// </summary>
		public override void UpdateLabels() {
			base.UpdateLabels();

			_cross.color = Color.white;
			_spikes.color = Color.Lerp(_ball.color, Color.black, 0.5f);
		}

		/// <summary>
		/// The overlays copy _ballRotation after base Update, so they use the angle the base step
		/// left.
		/// </summary>
		public override void Update() {
			base.Update();
			_spikes.rotation = _ballRotation;
			_cross.rotation = _ballRotation;
		}

		public override Color hitColor {
			get {
				return _hitColor;
			}
		}
	}

	/// <summary>
	/// Main boss that drops in, sways across the screen, and periodically spawns smaller boss
	/// balls.
	/// </summary>
	public class BossEight : Boss
	{
		/// <summary>
		/// All face sprites share this container, so copying the ball's scale and rotation onto it
		/// moves the whole face together.
		/// </summary>
		private FSpacer _faceContainer;
		private FSprite _mouth;
		private FSprite _mouthOpen;
		private Eyes _eyes;
		private FSprite _brows;
		private FSprite _nose;

		Color _hitColor = RXColor.GetColorFromHex(0x2C1B42);

		/// <summary>
		/// _baseX and _baseY are the centre of the sway path.
		/// </summary>
		private float _baseX;
		private float _baseY;
		/// <summary>
		/// _moveProgress is the sway phase; _appearProgress runs from 0 to 1 during the drop-in;
		/// _spitTimer counts down to the next spawn and is reloaded from _spitTime.
		/// </summary>
		private float _moveProgress;
		private float _appearProgress;
		private float _spitTimer;
		private float _spitTime;

		/// <summary>
		/// Caps spawns in UpdateNormal; _sizes supplies, through Next, the size of each spawned
		/// ball.
		/// </summary>
		private int _maxNrOfMiniBosses = 0;
		private ShuffleBag<int> _sizes;

		public BossEight(long hitPoints) {
			_faceContainer = new FSpacer(FSpacerType.Vertical, false);
			AddChild(_faceContainer);
			_eyes = new Eyes("Bosses/Eight/Eight_Eyes",
								"Bosses/Eight/Eight_Eyes_Pupils",
								"Bosses/Eight/Eight_Eyes_Shines",
								"Bosses/Eight/Eight_Eyes_Lids",
								4.5f, 2.3f);
			_faceContainer.AddChild(_eyes);
			_brows = new FSprite("Bosses/Eight/Eight_Brows");
			_faceContainer.AddChild(_brows);
			_nose = new FSprite("Bosses/Eight/Eight_Nose");
			_faceContainer.AddChild(_nose);
			_mouth = new FSprite("Bosses/Eight/Eight_Mouth");
			_faceContainer.AddChild(_mouth);
			_mouthOpen = new FSprite("Bosses/Eight/Eight_Mouth_Open");
			_faceContainer.AddChild(_mouthOpen);

			_baseX = 0.0f;
			_baseY = Core.gameHalfHeight * 0.25f;

			isMainBoss = true;

			// Each attempt on the level adds 0.5, and the total is capped at 7.5. For example, a
			// level term of 3.25 plus three attempts gives 4.75, while nine attempts would give
			// 7.75, which is capped to 7.5.
			_spitTime = NMMath.Lerp_clamp_ease(5.0f, 1.5f, Stats.instance.currentLevel/100.0f, EaseMethods.easeMethodLinear);
			_spitTime += Stats.instance.currentLevelAttempts * 0.5f;
			_spitTime = Mathf.Min(_spitTime, 7.5f);

			// The (int) cast truncates, so a level term of 1.5 allows 1 spawn slot and 4.9 allows
			// 4.
			_maxNrOfMiniBosses = (int)(NMMath.Lerp_clamp_ease(1.5f, 5.0f, Stats.instance.currentLevel/100.0f, EaseMethods.easeMethodLinear));
            _sizes = new ShuffleBag<int>();
            // Sizes 1 and 2 are added with second arguments derived from the level; size 2 uses
            // level/200, so it scales more slowly than size 1.
            _sizes.Add(1, (int)(NMMath.Lerp_clamp_ease(100, 20, Stats.instance.currentLevel/100.0f, EaseMethods.easeMethodLinear)));
			_sizes.Add(2, (int)(NMMath.Lerp_clamp_ease(0, 100, Stats.instance.currentLevel/200.0f, EaseMethods.easeMethodLinear)));

			// Reset runs last because the override positions the face sprites and seeds _spitTimer
			// from _spitTime, so both must already be set.
			Reset(4, hitPoints);
		}

		/// <summary>
		/// Face offsets are in container space and scale with the ball. The first spit comes after
		/// half the interval, for example 2 when _spitTime is 4.
		/// </summary>
		public override void Reset(int size, long value) {
			base.Reset(size, value);
			_ball.SetElementByName("Bosses/Eight/Eight_Body");
			_highlight.isVisible = false;
			_label.isVisible = false;
			_labelShadow.isVisible = false;
			_faceContainer.scale = _ball.scale;
			_eyes.y = 10.0f;
			_mouth.y = -20.0f;
			_mouthOpen.y = -30.0f;
			_nose.y = -12.0f;
			_brows.y = _eyes.y;
			_mouth.isVisible = true;
			_mouthOpen.isVisible = false;

			_spitTimer = _spitTime/2.0f;
		}

		public override bool CollidesWith(Bullet bullet) {
			if (bullet.y >= y - height*0.5f && bullet.y <= y + height*0.5f) {
				return NMMath.PointIsInsideCircle(bullet.GetPosition(), x, y, radius);
			}
			return false;
		}

		/// <summary>
		/// The sway phase grows by 1.5 per unit of Core.time and _appearProgress by 0.35, so the
		/// drop-in takes about 2.86 units. The x amplitude of gameHalfWidth minus half the ball
		/// width keeps the ball's edge within ±gameHalfWidth. The y bob runs at twice the x
		/// frequency with 0.3 of the ball height as amplitude.
		/// </summary>
		protected override void UpdateAppearing() {
			float delta = Core.time * 0.6f;
			_moveProgress += delta * 2.5f;
			_appearProgress += Core.time * 0.35f;
			// Drop offset starts a full screen height up and eases to 0 with an overshoot, so the
			// boss drops in while already drifting.
			float dropOffset = NMMath.Lerp_clamp_ease(Core.gameHeight, 0, _appearProgress, EaseMethods.easeMethodOutBack);
			_xPos = _baseX + Mathf.Sin(_moveProgress) * (Core.gameHalfWidth - _ball.width * 0.5f);
			_yPos = _baseY + Mathf.Cos(_moveProgress * 2.0f) * _ball.height * 0.3f + dropOffset;

			// _moveProgress is not reset, so the Normal sway continues from the same phase.
			if (_appearProgress >= 1.0f) {
				_appearProgress = 0.0f;
				ballState = BallStates.Normal;
			}
			RotateBall();
		}

		protected override void UpdateNormal() {
			float delta = Core.time * 0.6f;
			_moveProgress += delta * 2.5f;
			_xPos = _baseX + Mathf.Sin(_moveProgress) * (Core.gameHalfWidth - _ball.width * 0.5f);
			_yPos = _baseY + Mathf.Cos(_moveProgress * 2.0f) * _ball.height * 0.3f;
			_ballRotation += Core.time * _rotationSpeed;
			_ball.rotation = _ballRotation;
			_labelShadow.rotation = _ballRotation;
			_label.rotation = _ballRotation;
			// When the timer runs out, a spawn happens at the boss position only while
			// nrOfActiveBosses is below _maxNrOfMiniBosses + 1 (for example below 3 for a cap of
			// 2). The timer reloads whether or not a spawn happened.
			_spitTimer -= Core.time;
			if (_spitTimer <= 0.0f) {
				if (BallBlastGame.instance.nrOfActiveBosses < _maxNrOfMiniBosses + 1) {
					BallBlastGame.instance.SpawnBossBall(_xPos, _yPos, _sizes.Next());
				}
				_spitTimer = _spitTime;
			}
			// The mouth shows open during the last 0.25 of the countdown, and only when a spawn
			// would be allowed.
			if (_spitTimer < 0.25f && BallBlastGame.instance.nrOfActiveBosses < _maxNrOfMiniBosses + 1) {
				_mouth.isVisible = false;
				_mouthOpen.isVisible = true;
			} else {
				_mouth.isVisible = true;
				_mouthOpen.isVisible = false;
			}
			// RotateBall recomputes _ballRotation from _moveProgress, so the final tilt comes from
			// the sway phase.
			RotateBall();
		}

		/// <summary>
		/// The tilt rocks between -10 and +10 with the sway phase. While the highlight is visible
		/// the ball stays upright, and the face always copies the ball's actual rotation.
		/// </summary>
		protected override void RotateBall() {
			_ballRotation = Mathf.Cos(_moveProgress) * 10.0f;
			_ball.rotation = _highlight.isVisible ? 0.0f : _ballRotation;
			_faceContainer.rotation = _ball.rotation;
		}

		public override Color CalcBallColor(float value) {
			return RXColor.GetColorFromHex(0xFFFFFF);
		}

		public override void UpdateLabels() {
			base.UpdateLabels();

			_mouth.color = Color.white;
		}

		protected override void Bump() {
			// when in middle bump back to full normal, when in bump mode set to bump version
			float oldProgress = _bumpProgress;
			// The image swaps happen only when the C_curve value crosses 0.9 between the previous
			// and current progress, so SetElementByName is not called every frame. When not
			// bumping, a nonzero previous progress restores the body image.
			base.Bump();
			if (_bumping) {
				if (NMMath.C_curve(oldProgress) <= 0.9f && NMMath.C_curve(_bumpProgress) > 0.9f) {
					_ball.SetElementByName("Bosses/Eight/Ball");
				}
				if (NMMath.C_curve(oldProgress) > 0.9f && NMMath.C_curve(_bumpProgress) <= 0.9f) {
					_ball.SetElementByName("Bosses/Eight/Eight_Body");
				}
			} else {
				if (oldProgress > 0.0f) {
					_ball.SetElementByName("Bosses/Eight/Eight_Body");
				}
			}
		}


		/// <summary>
		/// Replaces base Update without calling it. SyncPos runs last, after _xPos and _yPos have
		/// been set for this frame.
		/// </summary>
		public override void Update() {
			
			if (_labelsAreDirty) {
				UpdateLabels();
			}
			// The eyes follow the touch point every frame, in any state.
			_eyes.LookAt(Core.touchPos.x, Core.touchPos.y);

			switch (ballState) {
				case BallStates.Appearing:
					UpdateAppearing();
					break;
				case BallStates.Normal:
					UpdateNormal();
					break;
				default:
					break;
			}
			Bump();
			SyncPos();
		}

		public override Color hitColor {
			get {
				return _hitColor;
			}
		}
	}
}
