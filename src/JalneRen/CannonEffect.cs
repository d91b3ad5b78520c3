/*
 * Optional per-cannon decorations driven by Cannon. Cannon calls Init once with its front and back
 * layers, Start each time the cannon is selected, Update every frame after setting wheelRotation,
 * and CleanUp when another cannon replaces it. The base class only advances its particle system.
 * The spaceship variant adds two engine emitters, and the tank variant runs a loop of track dots
 * around the wheels.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JalneRen {
public class CannonEffect {
	protected ParticleSystems _particleSystem;

	protected FContainer _frontLayer;
	protected FContainer _backLayer;

	public float wheelRotation;

	public CannonEffect () {
		_particleSystem = new ParticleSystems(8, 8);
	}
	public virtual void Init (FContainer frontLayer, FContainer backLayer) {
		_frontLayer = frontLayer;
		_backLayer = backLayer;
	}
	public virtual void Start () {
	}
	public virtual void CleanUp () {
	}
	public virtual void Update () {
		_particleSystem.Update(Core.time, 0, 0);
	}
}

public class CannonEffectSpaceship : CannonEffect {
	ParticleEmitter _leftEmitter;
	ParticleEmitter _rightEmitter;

	public CannonEffectSpaceship () : base() {
	}
	public override void Start () {
		base.Start();
		_leftEmitter = _particleSystem.AddParticleEmitter("Cannons/Space/Bullet", _backLayer);
		Effects.InitEmitter_Spaceship_Engine(_leftEmitter, new Vector2(-5, 1.5f), Color.white);
		_rightEmitter = _particleSystem.AddParticleEmitter("Cannons/Space/Bullet", _backLayer);
		Effects.InitEmitter_Spaceship_Engine(_rightEmitter, new Vector2(5, 1.5f), Color.white);
	}
	/// <summary>
	/// Start creates new emitters on every selection, so both are killed here and any remaining
	/// particles are flushed.
	/// </summary>
	public override void CleanUp () {
		_particleSystem.KillEmitter(_leftEmitter);
		_particleSystem.KillEmitter(_rightEmitter);
		_particleSystem.Flush();
		base.CleanUp();
	}
}

public class CannonEffectTank : CannonEffect {
	List<FSprite> _dots;
	float _radius;
	float _distance;
	float _halfCircle;
	float _totalLength;
	float _offsetY;
	float _offset;

	public CannonEffectTank () : base() {
	}
	public override void Init (FContainer frontLayer, FContainer backLayer) {
		base.Init(frontLayer, backLayer);
		_radius = 4.25f;
		_distance = 14.5f;
		_halfCircle = Mathf.PI * _radius;
		// The track is a stadium shape: two straight runs of 14.5 joined by half circles of radius
		// 4.25, about 55.7 in total. It holds 20 evenly spaced dots, about 2.79 apart.
		_totalLength = _halfCircle * 2 + _distance * 2;
		_offsetY = -0.5f;

		_dots = new List<FSprite>();
		for (int i = 0; i < 20; i++) {
			FSprite dot = new FSprite("Blank");
			dot.scale = 0.45f;
			dot.color = RXColor.GetColorFromHex(0x2F2916);
			_dots.Add(dot);
		}
	}
	public override void Start () {
		foreach (FSprite dot in _dots) {
			_backLayer.AddChild(dot);
		}
		base.Start();
	}
	public override void CleanUp () {
		foreach (FSprite dot in _dots) {
			dot.RemoveFromContainer();
		}
		base.CleanUp();
	}

	protected void positionDot (FSprite dot, float dist) {
		// Segments run in this order: the bottom run from left to right at y = -4.75, the right
		// half circle, the top run from right to left at y = 3.75, then the left half circle. For
		// example, dist 20 lands 5.5 into the right arc, at t ≈ 0.41.
		dist = RXMath.Mod(dist, _totalLength);
		if (dist < _distance) {
			dot.x = -_distance * 0.5f + dist;
			dot.y = -_radius + _offsetY;
			dot.rotation = 0;
		} else if (dist < _distance + _halfCircle) {
			dist -= _distance;
			float t = dist / _halfCircle;
			float radians = Mathf.PI * 1.5f + Mathf.PI * t;
			dot.x = _distance * 0.5f + Mathf.Cos(radians) * _radius;
			dot.y = Mathf.Sin(radians) * _radius + _offsetY;
			dot.rotation = 180 - NMMath.RadiansToDegrees(radians);
		} else if (dist < _distance + _halfCircle + _distance) {
			dist -= _distance + _halfCircle;
			dot.x = _distance * 0.5f - dist;
			dot.y = _radius + _offsetY;
			dot.rotation = 0;
		} else {
			dist -= _distance + _halfCircle + _distance;
			float t = dist / _halfCircle;
			float radians = Mathf.PI * 0.5f + Mathf.PI * t;
			dot.x = -_distance * 0.5f + Mathf.Cos(radians) * _radius;
			dot.y = Mathf.Sin(radians) * _radius + _offsetY;
			dot.rotation = 180 - NMMath.RadiansToDegrees(radians);
		}
	}

	public override void Update () {
		// The track phase follows the wheel rotation that Cannon derives from x, so the dots
		// travel as the cannon moves.
		_offset = -wheelRotation / _halfCircle;
		float blockLength = _totalLength / _dots.Count;
		for (int i = 0; i < _dots.Count; i++) {
			positionDot(_dots[i], i * blockLength + _offset);
		}
		base.Update();
	}
}

}
