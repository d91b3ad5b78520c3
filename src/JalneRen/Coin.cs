/*
 * Handles dropped coins, gems and power-ups. CoinSprite chooses artwork and tints from a value:
 * negative means a power-up icon, 50 and above a gem, and smaller values a bordered coin; gems and
 * power-ups also get random sparkles. Coin wraps a scaled CoinSprite in simple physics. It is
 * launched toward the centre, falls under gravity, bounces on the floor and off the play-area
 * sides, and slides to a stop. It blinks during its last two time units and then raises obsolete.
 */
using System;
using UnityEngine;

namespace JalneRen {
public class CoinSprite : FSpacer {
	FSprite _coinBase;
	FSprite _coinBorder;
	FSprite _coinBevel;

	int _coinValue;
	PowerUpTypes _powerUpType;

	FSprite _sparkle;

	bool _sparkling;
	float _sparkleProgress;
	float _sparkleRotationSpeed;
	float _sparkleSize;

	public CoinSprite () : base(FSpacerType.Horizontal, false) {
		_coinBase = new FSprite("CoinBase");
		AddStaticChild(_coinBase);

		_coinBorder = new FSprite("CoinBorder");
		AddStaticChild(_coinBorder);

		_coinBevel = new FSprite("CoinBevel");
		AddStaticChild(_coinBevel);

		_sparkle = new FSprite("Particles/Sparkle");
		AddStaticChild(_sparkle);

		width = _coinBorder.width;
		height = _coinBorder.height;

		UpdateColors();
	}

	public override void HandleAddedToStage () {
		base.HandleAddedToStage();
		ListenForUpdate(Update);
	}

	public override void HandleRemovedFromStage () {
		RemoveListenForUpdate();
		base.HandleRemovedFromStage();
	}

	public void UpdateColors () {
		_coinBorder.isVisible = false;
		_coinBevel.isVisible = false;
		_sparkling = false;
		_sparkle.isVisible = false;

		// Power-ups are keyed on the type, which must be set before coinValue because only the
		// coinValue setter refreshes the art. A negative value with any other type falls through
		// to the coin branches.
		if (_coinValue < 0) {
			switch (_powerUpType) {
			case PowerUpTypes.Shield:
				_coinBase.SetElementByName("Powerup_Shield");
				_coinBase.color = Color.white;
				return;
			case PowerUpTypes.Freeze:
				_coinBase.SetElementByName("Powerup_Freeze");
				_coinBase.color = Color.white;
				return;
			case PowerUpTypes.Split:
				_coinBase.SetElementByName("Powerup_Split");
				_coinBase.color = Color.white;
				return;
			}
		}

		// In single-colour mode every gem gets one tint. Otherwise 1000, 250, 100 and 50 each get
		// their own tint, and any other value of 50 or more takes the coin branch.
		if (Core.useSingleColorCoins && _coinValue >= 50) {
			_coinBase.SetElementByName("Gem");
			_coinBase.color = RXColor.GetColorFromHex(0xFFF20B);
		} else if (_coinValue == 1000) {
			_coinBase.SetElementByName("Gem");
			_coinBase.color = RXColor.GetColorFromHex(0xE556DD);
		} else if (_coinValue == 250) {
			_coinBase.SetElementByName("Gem");
			_coinBase.color = RXColor.GetColorFromHex(0xE54345);
		} else if (_coinValue == 100) {
			_coinBase.SetElementByName("Gem");
			_coinBase.color = RXColor.GetColorFromHex(0x2859E5);
		} else if (_coinValue == 50) {
			_coinBase.SetElementByName("Gem");
			_coinBase.color = RXColor.GetColorFromHex(0xFFF20B);
		} else {
			_coinBase.SetElementByName("CoinBase");

			_coinBorder.SetElementByName("CoinBorder");
			_coinBevel.SetElementByName("CoinBevel");
			_coinBorder.isVisible = true;
			_coinBevel.isVisible = true;

			if (Core.useSingleColorCoins) {
				_coinBase.color = RXColor.GetColorFromHex(0xFFF20B);
				_coinBorder.color = RXColor.GetColorFromHex(0xFFBC00);
				_coinBevel.color = RXColor.GetColorFromHex(0xFF6700);
			} else if (_coinValue == 10) {
				_coinBase.color = RXColor.GetColorFromHex(0xE556DD);
				_coinBorder.color = RXColor.GetColorFromHex(0xFF61F4);
				_coinBevel.color = RXColor.GetColorFromHex(0xCC4EC4);
			} else if (_coinValue == 5) {
				_coinBase.color = RXColor.GetColorFromHex(0xE54345);
				_coinBorder.color = RXColor.GetColorFromHex(0xFF4A4D);
				_coinBevel.color = RXColor.GetColorFromHex(0xCC3B3E);
			} else if (_coinValue == 2) {
				_coinBase.color = RXColor.GetColorFromHex(0x2859E5);
				_coinBorder.color = RXColor.GetColorFromHex(0x2B64FF);
				_coinBevel.color = RXColor.GetColorFromHex(0x2350CC);
			} else {
				_coinBase.color = RXColor.GetColorFromHex(0xFFF20B);
				_coinBorder.color = RXColor.GetColorFromHex(0xFFBC00);
				_coinBevel.color = RXColor.GetColorFromHex(0xFF6700);
			}
		}
	}

	void Sparkle () {
		if (_sparkling) {
			// A sparkle lasts half a time unit, since progress grows at twice Core.time. Between
			// sparkles, each update has an 8-in-100 chance of starting one.
			_sparkleProgress += Core.time * 2;
			_sparkle.alpha = Mathf.Clamp01(NMMath.C_curve(_sparkleProgress));
			_sparkle.scale = NMMath.Lerp(0.5f * _sparkleSize, 1.0f * _sparkleSize, NMMath.C_curve(_sparkleProgress));
			_sparkle.rotation += _sparkleRotationSpeed * Core.time;

			if (_sparkleProgress >= 1) {
				_sparkling = false;
				_sparkle.isVisible = false;
			}
		} else {
			if (NMRandom.Int(100) < 8) {
				_sparkling = true;
				_sparkleProgress = 0;
				_sparkleRotationSpeed = NMRandom.Range(20.0f, 40.0f) * NMRandom.PlusMin();
				_sparkleSize = NMRandom.Range(0.8f, 1.2f);
				_sparkle.isVisible = true;
				_sparkle.alpha = 0;

				_sparkle.y = NMRandom.Range(-_coinBase.width * 0.35f, _coinBase.width * 0.4f);
				// The horizontal spread widens with height: t runs from 0 at the bottom edge to 1
				// at the top, allowing up to 0.4 of the width on each side. For example, y = 0
				// gives t = 0.5, so x falls within ±0.2 of the width.
				float t = (_sparkle.y + _coinBase.height * 0.5f) / (_coinBase.height);
				float d = NMMath.Lerp(0, 0.4f, t);
				_sparkle.x = NMRandom.Range(-_coinBase.width * d, _coinBase.width * d);
			}
		}
	}

	public void Update () {
		// Only gems and power-ups sparkle; coin values from 0 to 10 do not.
		if (_coinValue > 10 || _coinValue < 0) {
			Sparkle();
		}
	}

	public int coinValue {
		get { return _coinValue; }
		set {
			_coinValue = value;
			UpdateColors();
		}
	}
	public PowerUpTypes powerUpType {
		get { return _powerUpType; }
		set {
			_powerUpType = value;
		}
	}
}

public class Coin : FSpacer {
	CoinSprite _coinSprite;
	public bool obsolete;

	bool _landed;
	int _coinValue;
	PowerUpTypes _powerType;
	float _lifeTime;
	float _baseY;

	float _velocityX;
	float _velocityY;

	public Coin (float coinScale = 0.25f) : base(FSpacerType.Horizontal, false)
	{
		_coinSprite = new CoinSprite();
		_coinSprite.scale = coinScale;
		AddChild(_coinSprite);

		UpdatePositions();
	}

	public void Reset (float xPos, float yPos, int coinValue) {
		x = xPos;
		y = yPos;
		_coinValue = coinValue;
		_coinSprite.coinValue = coinValue;
		_landed = false;
		_coinSprite.isVisible = true;
		_lifeTime = 10;
		obsolete = false;

		_baseY = Core.baseY + 1.4f;
		// The horizontal launch points toward the centre, so a coin at negative x moves right.
		// Coins pop upward at 25 to 150, while power-ups drop at up to 25.
		_velocityX = NMRandom.Range(25, 75) * (x < 0 ? 1 : -1);
		_velocityY = NMRandom.Range(25, 150);
	}
	public void ResetForPowerUp (float xPos, float yPos, int coinValue) {
		x = xPos;
		y = yPos;
		_coinValue = coinValue;
		_coinSprite.coinValue = coinValue;
		_landed = false;
		_coinSprite.isVisible = true;
		_lifeTime = 10;
		obsolete = false;

		_baseY = Core.baseY + 1.4f;
		_velocityX = NMRandom.Range(25, 75) * (x < 0 ? 1 : -1);
		_velocityY = NMRandom.Range(-25, 0);
	}
	public void Reset (float xPos, float yPos, PowerUpTypes powerUpType) {
		x = xPos;
		y = yPos;
		_coinValue = -1;
		_powerType = powerUpType;
		_coinSprite.powerUpType = powerUpType;
		// coinValue here is this coin's own property, already -1, so the sprite shows the power-up
		// icon set just above.
		_coinSprite.coinValue = coinValue;
		_landed = false;
		_coinSprite.isVisible = true;
		_lifeTime = 10;
		obsolete = false;

		_baseY = Core.baseY + 1.4f;
		_velocityX = NMRandom.Range(25, 75) * (x < 0 ? 1 : -1);
		_velocityY = NMRandom.Range(-25, 0);
	}

	public void Update () {
		// Movement runs at three quarters of game time, while the lifetime below counts full
		// Core.time.
		float delta = Core.time * 0.75f;
		x += _velocityX * delta;
		y += _velocityY * delta;

		if (!_landed) {
			_velocityY += Core.gravity * delta;
		}

		if ((y - height * 0.5f) < _baseY) {
			y = _baseY + height * 0.5f;
			// Each floor hit keeps 40% of the speed, now upward, and the coin settles once that is
			// 10 or less. For example, -30 bounces at 12, and -20 lands at 8.
			_velocityY *= -0.4f;
			if (Mathf.Abs(_velocityY) <= 10) {
				_velocityY = 0;
				_landed = true;
			}
		}

		if (_landed) {
			// Ground friction is applied once per update and is not scaled by time.
			_velocityX *= 0.97f;
			if (Mathf.Abs(_velocityX) < 0.2f) {
				_velocityX = 0;
			}
		}

		// Side walls reflect only outward motion, so a coin clamped to an edge cannot flip back
		// and forth.
		if (x + width * 0.5f > Core.playAreaHalfWidth && _velocityX > 0) {
			x = Core.playAreaHalfWidth - width * 0.5f;
			_velocityX *= -1;
		}
		if (x - width * 0.5f < -Core.playAreaHalfWidth && _velocityX < 0) {
			x = -Core.playAreaHalfWidth + width * 0.5f;
			_velocityX *= -1;
		}

		_lifeTime -= Core.time;
		// During the last two units the coin blinks every 0.1 units; at 0 it is flagged obsolete.
		if (_lifeTime < 2) {
			_coinSprite.isVisible = (int)(_lifeTime * 10) % 2 == 0 ? true : false;
			if (_lifeTime <= 0) {
				obsolete = true;
			}
		}
	}

	public int coinValue {
		get {
			return _coinValue;
		}
	}
	public PowerUpTypes powerUpType {
		get { return _powerType; }
	}
}

}
