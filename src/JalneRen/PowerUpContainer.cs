/*
 * Box drawn as two lid halves over two counter-rotating ray sprites that crosses the screen, takes
 * bullet damage and opens once its hit points run out. Reset picks a random direction and height
 * and enters Appearing. Hit subtracts damage and starts a short scale bump. Update moves the box
 * along a wavy path. When hit points reach zero, it asks BallBlastGame for confetti and a power-up
 * at its position, then swings the lids open. Moving past the far side ends in Done.
 */
using UnityEngine;

namespace JalneRen {
	public class PowerUpContainer : FContainer {
		
		public PowerUpStates powerUpState;

		private float _moveProgress;
		private float _startX;
		private float _endX;
		private long _hitPoints;
		private float _baseY;
		
		private float _openProgress;
		
		private FSpacer _powerUpContainer;
		
		private FSprite _rays1;
		private FSprite _rays2;
		
		private FSprite _powerUpLeft;
		private FSprite _powerUpRight;

		public float containerWidth;
		public float containerHeight;
		public float containerRadius;
		
		private float _bumpSize;
		private bool _bumping;
		private float _bumpProgress;
		
		public PowerUpContainer() {
			_powerUpContainer = new FSpacer(FSpacerType.Horizontal, false);

			_rays1 = new FSprite("Particles/Rays");
			_rays1.color = ThemeManager.instance.unlockEffectColor;
			_rays1.shader = FShader.Additive;
			_rays1.scale = 0.7f;
			_rays1.alpha = 0.5f;
			_powerUpContainer.AddStaticChild(_rays1);

			_rays2 = new FSprite("Particles/Rays");
			_rays2.color = ThemeManager.instance.unlockEffectColor;
			_rays2.shader = FShader.Additive;
			_rays2.scale = 0.7f;
			_rays2.alpha = 0.5f;
			_powerUpContainer.AddStaticChild(_rays2);

			_powerUpLeft = new FSprite("PowerUp_Left");
			_powerUpLeft.scale = 0.35f;
			_powerUpContainer.AddChild(_powerUpLeft);

			_powerUpRight = new FSprite("PowerUp_Right");
			_powerUpRight.scale = 0.35f;
			_powerUpContainer.AddChild(_powerUpRight);

			_powerUpContainer.UpdatePositions();
			
			// Anchoring each half at its top inner corner lets the lids pivot where they meet. The
			// offsets below undo the visual shift the anchor change causes.
			_powerUpLeft.anchorX = 1;
			_powerUpLeft.anchorY = 1;
			_powerUpRight.anchorX = 0;
			_powerUpRight.anchorY = 1;
			
			_powerUpLeft.x += _powerUpLeft.width * 0.5f;
			_powerUpLeft.y += _powerUpLeft.height * 0.5f;
			
			_powerUpRight.x -= _powerUpRight.width * 0.5f;
			_powerUpRight.y += _powerUpLeft.height * 0.5f;

			// Measured once here after layout and reused by every Reset.
			containerWidth = _powerUpContainer.width;
			containerHeight = _powerUpContainer.height;
			containerRadius = _powerUpContainer.halfWidth;
		}

		public void Reset(long hitPoints) {
			_hitPoints = hitPoints;

			// Starts two lid widths beyond the left edge and ends one beyond the right; the swap
			// below reverses direction half the time. Move overwrites x on the first Update.
			_startX = -Core.gameHalfWidth - _powerUpLeft.width * 2;
			_endX = Core.gameHalfWidth + _powerUpLeft.width;

			x = _startX;
			if (NMRandom.Int (100) < 50) {
				float tt = _endX;
				_endX = _startX;
				_startX = tt;
			}

			// Height is picked between 10% of game height below zero and 25% above.
			_baseY = NMRandom.Range(-Core.gameHeight*0.1f, Core.gameHeight*0.25f);

			AddChild(_powerUpContainer);

			_bumping = false;
			_bumpProgress = 0;

			// The bump peaks at scale 1 + 1.5 × bumpSize: a 100-unit-wide box reaches 1.03, about
			// 3 units wider, whatever its size.
			_bumpSize = 2 / containerWidth;

			_powerUpLeft.rotation = 0;
			_powerUpRight.rotation = 0;

			_moveProgress = 0;
			_openProgress = 0;
			
			powerUpState = PowerUpStates.Appearing;
		}

		/// <summary>
		/// Hit points are clamped at zero, and the return value is the damage actually taken: 3
		/// remaining points hit with power 5 returns 3.
		/// </summary>
		public int Hit(int bulletPower) {
			long oldHitPoints = _hitPoints;
			if (_hitPoints >= bulletPower) {
				_hitPoints -= bulletPower;
			} else {
				_hitPoints = 0;
			}
			
			_baseY += 0.25f;

			// A hit during a running bump does not restart it.
			if (!_bumping) {
				_bumping = true;
				_bumpProgress = 0;
			}

			return (int) (oldHitPoints - _hitPoints);
		}

		void Move() {
			// Progress rises 0.2 per second, so a crossing takes 5 s, with five vertical waves of
			// amplitude 5.
			_moveProgress += Core.time * 0.2f;
			x = NMMath.Lerp(_startX, _endX, _moveProgress);
			y = _baseY + Mathf.Cos(_moveProgress * Mathf.PI * 10) * 5;

			if (_moveProgress >= 1) {
				powerUpState = PowerUpStates.Done;
			}
		}

		public void Update() {
			_rays1.rotation += 20 * Core.time;
			_rays2.rotation -= 50 * Core.time;

			switch (powerUpState) {
				case PowerUpStates.Appearing:
					Move();
					if (_hitPoints <= 0) {
						// The ±40 argument follows the direction of travel.
						BallBlastGame.instance.AddConfettiOnSpot(x, y, (_endX > _startX) ? (40) : (-40));
						BallBlastGame.instance.AddPowerUpOnSpot(x, y);
						powerUpState = PowerUpStates.Opening;
					}
					break;
				case PowerUpStates.Opening:
					Move();

					_openProgress += Core.time * 1.5f;
					// The lids bounce open to ±50 degrees over about 0.67 s, while the box keeps
					// moving.
					_powerUpLeft.rotation = NMMath.Lerp_clamp_ease (0,50, _openProgress,EaseMethods.easeMethodOutBounce);
					_powerUpRight.rotation = -_powerUpLeft.rotation;

					if (_openProgress >= 1) {
						powerUpState = PowerUpStates.Waiting;
					}

					break;
				case PowerUpStates.Waiting:
					Move();
					break;
				case PowerUpStates.Done:
					break;
			}
			
			if (_bumping) {

				// A bump lasts 0.1 s and then resets scale to exactly 1.
				_bumpProgress += Core.time * 10;
				scale = 1 + _bumpSize * 0.5f + Mathf.Sin(_bumpProgress * Mathf.PI) * _bumpSize;
				
				if (_bumpProgress >= 1) {
					scale = 1;
					_bumping = false;
					_bumpProgress = 0;
				}
			}
		}
	}
}
