/*
 * Draws and animates the player's cannon: a themed body on two wheels with a shield, muzzle flash
 * and shadow, plus an optional CannonEffect chosen by cannon id. Reset applies a CannonInfo layout
 * and swaps the effect. After that the owner drives the cannon each frame through Update
 * (movement, clamping, turret bounce, invincibility flicker), UpdateBlink and UpdateEffects, or
 * through UpdateTutorial for a scripted sway. Colours follow ThemeManager through its
 * ThemeSwitched event, and preview mode reuses the same sprites as a solid-coloured silhouette.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JalneRen {
public class Cannon : FContainer {
	/// <summary>
	/// _backLayer is added first and _frontLayer last, so the sprites an effect places in them
	/// through CannonEffect.Init draw behind or in front of the body and wheels.
	/// </summary>
	FContainer _backLayer;

	Shield _shield;
	FSprite _muzzle;
	FSprite _shadow;

	FSprite _cannon;
	FSprite _wheelLeft;
	FSprite _wheelRight;

	FContainer _frontLayer;

	FSprite _block;
	FSprite _turret;

	float _speedX;
	float _turretBaseY;
	float _cannonBaseY;
	bool _turretBouncing;
	float _turretBounceProgress;
	bool _blinking;
	float _blinkProgress;
	float _wheelLength;
	public float width { get { return _block.width; } }
	public float height { get { return _block.height; } }
	public bool isInvincible { get { return _invincibleTime > 0; } }
	float _invincibleTime;

	public bool gameOver;
	float _tutorialTime;

	bool _rotateWheels;
	bool _preview;

	/// <summary>
	/// Effects are cached by cannonId, so each one is built and initialised once and reused on
	/// later Resets.
	/// </summary>
	Dictionary<string, CannonEffect> _cannonEffects = new Dictionary<string, CannonEffect>();
	CannonEffect _currentCannonEffect;

	public Cannon () : base() {
		_backLayer = new FContainer();
		AddChild(_backLayer);

		_shield = new Shield();
		_shield.y = 5;
		_backLayer.AddChild(_shield);

		_block = new FSprite("Blank");
		_block.width = Core.cellWidth * 0.75f;
		_block.height = Core.cellHeight * 0.75f - Core.cellHeight * 0.2f;

		_turret = new FSprite("Blank");
		_turret.width = Core.cellWidth * 0.2f;
		_turret.height = Core.cellHeight * 0.2f;
		_turret.y = _block.height * 0.5f + _turret.height * 0.5f;
		_turretBaseY = _turret.y;

		_muzzle = new FSprite("Muzzle");
		_muzzle.shader = FShader.Additive;
		_muzzle.alpha = 0;
		_muzzle.anchorY = 0.25f;
		AddChild(_muzzle);

		_shadow = new FSprite("Blank");
		_shadow.color = ThemeManager.instance.shadowColor;
		AddChild(_shadow);

		_cannon = new FSprite("Cannons/Space/Cannon");
		_cannon.scale = 0.5f;
		_cannon.y = 3;
		AddChild(_cannon);
		_cannonBaseY = _cannon.y;

		_wheelLeft = new FSprite("Cannons/Space/Wheel");
		_wheelLeft.scale = 0.5f;
		_wheelLeft.x = -7;
		_wheelLeft.y = -4;
		AddChild(_wheelLeft);

		_wheelRight = new FSprite("Cannons/Space/Wheel");
		_wheelRight.scale = 0.5f;
		_wheelRight.x = 7;
		_wheelRight.y = -4;
		AddChild(_wheelRight);

		_frontLayer = new FContainer();
		AddChild(_frontLayer);

		// Converts horizontal position into wheel rotation, as pi times half the wheel width;
		// UpdateWheels multiplies x by this value.
		_wheelLength = Mathf.PI * _wheelLeft.width * 0.5f;

		y = Core.baseY + _block.height * 0.5f + 2.5f;

		_shadow.width = _cannon.width + 4;
		_shadow.height = 2;
		_shadow.y = -5.5f;

		_rotateWheels = false;

		UpdateColors();

		ThemeManager.instance.ThemeSwitched += UpdateColors;

		_block.MoveToFront();
	}

	private void UpdateColors () {
		_block.color = ThemeManager.instance.textColor;
		_turret.color = ThemeManager.instance.textColor;
		_cannon.color = Color.white;
		_wheelLeft.color = Color.white;
		_wheelRight.color = Color.white;
		// A darkened preview keeps its silhouette, in the new theme's colour.
		if (_cannon.shader == FShader.SolidColored) {
			SetToPreviewMode(true);
		}
	}

	public void Reset (CannonInfo cannonInfo) {
		_cannon.SetElementByName(cannonInfo.cannonElement);
		_cannon.y = cannonInfo.cannonY;
		_wheelLeft.SetElementByName(cannonInfo.wheelElement);
		_wheelLeft.x = cannonInfo.wheelLeftX;
		_wheelLeft.y = cannonInfo.wheelsY;
		_wheelRight.SetElementByName(cannonInfo.wheelElement);
		_wheelRight.x = cannonInfo.wheelRightX;
		_wheelRight.y = cannonInfo.wheelsY;

		_rotateWheels = cannonInfo.rotateWheels;
		_shadow.width = cannonInfo.shadowWidth;

		_cannonBaseY = _cannon.y;
		_turretBaseY = _turret.y;

		// Shaders go back to Basic before UpdateColors runs, so its SolidColored check does not
		// re-darken a cannon that was left in preview mode.
		_cannon.shader = FShader.Basic;
		_wheelLeft.shader = FShader.Basic;
		_wheelRight.shader = FShader.Basic;

		x = 0;
		_speedX = 0;
		_blinking = false;
		_blinkProgress = 0;
		UpdateColors();
		_invincibleTime = 0;
		alpha = 1;
		_wheelLeft.rotation = 0;
		_wheelRight.rotation = 0;

		_preview = false;

		gameOver = false;

		// The outgoing effect is cleaned up before the next one starts, but it stays in the cache.
		if (_currentCannonEffect != null) {
			_currentCannonEffect.CleanUp();
			_currentCannonEffect = null;
		}
		// The effect class is looked up by name: cannonId "Tank" resolves to
		// JalneRen.CannonEffectTank. An id with no matching class gives null, and the cannon then
		// runs without an effect.
		if (_cannonEffects.ContainsKey(cannonInfo.cannonId)) {
			_currentCannonEffect = _cannonEffects[cannonInfo.cannonId];
		} else {
			CannonEffect effect = Assembly.GetExecutingAssembly().CreateInstance("JalneRen.CannonEffect" + cannonInfo.cannonId) as CannonEffect;
			if (effect != null) {
				effect.Init(_frontLayer, _backLayer);
				_cannonEffects[cannonInfo.cannonId] = effect;
				_currentCannonEffect = effect;
			}
		}

		if (_currentCannonEffect != null) {
			_currentCannonEffect.Start();
		}
	}

	public void ActivateShield () {
		_shield.Reset();
	}
	public void StopShield () {
		_shield.Stop();
	}

	public bool IsShieldActive () {
		return _shield.active;
	}

	public void SetToPreviewMode (bool darken) {
		_preview = true;
		// Preview sits at a fixed height that does not depend on Core.baseY, and its shadow is
		// hidden. With darken set, the SolidColored shader also serves as the marker that
		// UpdateColors checks.
		y = -17 + _block.height * 0.5f + 2.5f;
		_shadow.width = 0;
		if (darken) {
			_cannon.color = Color.Lerp(ThemeManager.instance.buttonColor, Color.black, 0.25f);
			_wheelLeft.color = _cannon.color;
			_wheelRight.color = _cannon.color;
			_cannon.shader = FShader.SolidColored;
			_wheelLeft.shader = FShader.SolidColored;
			_wheelRight.shader = FShader.SolidColored;
		}
	}

	public void Fire () {
		// A shot during a running bounce does not restart it, and a new flash is only rolled once
		// the previous one has faded to alpha 0 or below.
		if (!_turretBouncing) {
			_turretBouncing = true;
			_turretBounceProgress = 0;
		}
		if (_muzzle.alpha <= 0) {
			_muzzle.scale = NMRandom.Range(0.25f, 0.75f);
			_muzzle.scaleX *= NMRandom.PlusMin();
			_muzzle.alpha = 1;
		}
	}
	public void Blink () {
		_blinking = true;
		_blinkProgress = 0;
	}
	public void MakeInvincible () {
		// Lasts five time units. Any running blink is cancelled and its red or white tint replaced
		// with the normal colours.
		_invincibleTime = 5;
		_blinking = false;
		_block.color = ThemeManager.instance.textColor;
		_turret.color = _block.color;
		_cannon.color = Color.white;
	}

	void UpdateWheels () {
		if (_rotateWheels) {
			// Rotation follows absolute x rather than frame movement, so the same position always
			// gives the same angle. The value is passed to the effect even when rotateWheels is
			// false.
			_wheelLeft.rotation = x * _wheelLength;
			_wheelRight.rotation = _wheelLeft.rotation;
		}
		if (_currentCannonEffect != null) {
			_currentCannonEffect.wheelRotation = x * _wheelLength;
		}
	}

	public void UpdateTutorial () {
		_tutorialTime += Core.time * 2;
		// Sways between x = -7 and 7 with the phase advancing at twice Core.time; this path
		// applies no play-area clamp.
		x = Mathf.SmoothDamp(x, Mathf.Sin(_tutorialTime) * 7, ref _speedX, 0.1f, 500, Core.time);
		UpdateWheels();
	}

	public void Update () {
		if (Core.touched && !gameOver) {
			x = Mathf.SmoothDamp(x, Core.touchPos.x, ref _speedX, 0.1f, 500, Core.time);
		}

		if (x + width * 0.5f > Core.playAreaHalfWidth) {
			x = Core.playAreaHalfWidth - width * 0.5f;
		}
		if (x - width * 0.5f < -Core.playAreaHalfWidth) {
			x = -Core.playAreaHalfWidth + width * 0.5f;
		}

		UpdateWheels();

		if (_turretBouncing) {
			// Progress grows by ten times Core.time, so a bounce lasts about 0.1 time units. The
			// turret dips by up to half its height and the cannon by a tenth of its own height.
			_turretBounceProgress += Core.time * 10;
			_turretBounceProgress = Mathf.Clamp01(_turretBounceProgress);
			_turret.y = _turretBaseY + NMMath.Lerp(0, -_turret.height * 0.5f, NMMath.C_curve(_turretBounceProgress));
			_cannon.y = _cannonBaseY + NMMath.Lerp(0, -_cannon.height * 0.1f, NMMath.C_curve(_turretBounceProgress));
			if (_turretBounceProgress >= 1) {
				_turretBounceProgress = 0;
				_turretBouncing = false;
			}
		}

		if (_invincibleTime > 0) {
			_invincibleTime -= Core.time;
			// The flicker toggles every 0.1 time units: 4.85 gives 48, which is even, so alpha is
			// 1; 4.95 gives 49, which is odd, so alpha is 0. When the time runs out, alpha is
			// forced back to 1 so the cannon cannot stay hidden.
			alpha = (int)(_invincibleTime * 10) % 2 == 0 ? 1 : 0;
			if (_invincibleTime <= 0) {
				alpha = 1;
			}
		}
	}
	public void UpdateBlink () {
		if (_blinking) {
			// Progress moves at half of Core.time, so a blink lasts two time units and the
			// red/white tint swaps every 0.2 units.
			_blinkProgress += Core.time * 0.5f;
			_block.color = (int)(_blinkProgress * 10) % 2 == 0 ? Color.red : Color.white;
			_turret.color = _block.color;
			_cannon.color = _block.color;
			if (_blinkProgress >= 1) {
				_block.color = ThemeManager.instance.textColor;
				_turret.color = _block.color;
				_cannon.color = Color.white;
				_blinking = false;
			}
		}
	}
	public void UpdateEffects () {
		if (_muzzle.alpha > 0) {
			// The flash stays on the cannon's top edge, which moves during the bounce, while
			// NMMath.Merge steps its alpha toward 0 by 250 times Core.time.
			_muzzle.y = _cannon.y + _cannon.height * 0.5f;
			_muzzle.alpha = NMMath.Merge(_muzzle.alpha, 0, 250 * Core.time);
		}
		if (_currentCannonEffect != null) {
			_currentCannonEffect.Update();
		}
	}
}

}
