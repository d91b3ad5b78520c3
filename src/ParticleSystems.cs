using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gravity: each particle keeps a velocity changed by gravity and by radial/tangential
/// acceleration about its spawn point. Linear: each particle travels speed × lifespan along its
/// angle, eased by moveEaseMethod, and gravity adds its pull on top.
/// </summary>
public enum ParticleTypes {
	Gravity,
	Linear
}

/// <summary>
/// Point: spawn in a box of ± sourcePositionVariance. Circle: in an ellipse of those radii.
/// </summary>
public enum EmitterSpawnTypes {
	Point,
	Circle
}

/// <summary>
/// StartEnd: eases from rotationStart to rotationEnd over the life. PerSecond: starts at
/// rotationStart and turns rotatePerSecond degrees each second.
/// </summary>
public enum RotationTypes {
	StartEnd,
	PerSecond
}

/// <summary>
/// RGB: start to finish colour. HSL: the hue runs from hslProgress at hslSpeed turns per second,
/// with saturation and lumination; alpha still goes from start to finish.
/// </summary>
public enum ColorTypes {
	RGB,
	HSL
}

/// <summary>
/// One source of particles. Its fields are set by the Effects.InitEmitter_* methods. A variance
/// gives a random spread of ± that amount. emissionRate particles a second are made while it
/// runs, at most maxParticles alive at once; it stops after duration seconds (-1: never) or when
/// killed, and goes back to its system when its last particle is gone. Its settings are not reset
/// on reuse.
/// </summary>
public class ParticleEmitter {
	public ParticleTypes emitterType;
	public EmitterSpawnTypes spawnType;
	public RotationTypes rotationType;
	public ColorTypes colorType;

	public float particleLifespan, particleLifespanVariance;
	public float duration;
	public int maxParticles;
	public float angle, angleVariance;
	public Vector2 gravity;
	public Vector2 sourcePosition, sourcePositionVariance;
	public EaseMethods moveEaseMethod;
	public float speed, speedVariance;
	public float startParticleSize, startParticleSizeVariance;
	public float finishParticleSize, finishParticleSizeVariance;
	public EaseMethods particleSizeEaseMethod;
	public Color startColor, startColorVariance;
	public Color finishColor, finishColorVariance;
	public bool fadeParticlesIn;
	public EaseMethods colorEaseMethod;
	public float hslProgress, hslProgressVariance;
	public float hslSpeed, hslSpeedVariance;
	public float saturation, saturationVariance;
	public float lumination, luminationVariance;
	// Orbit radii of a radial emitter; no radial type is used, so these have no effect.
	public float maxRadius, maxRadiusVariance, minRadius;
	public float rotatePerSecond, rotatePerSecondVariance;
	public float rotationStart, rotationStartVariance;
	public float rotationEnd, rotationEndVariance;
	public EaseMethods rotationEaseMethod;
	public float radialAcceleration, radialAccelVariance;
	public float tangentialAcceleration, tangentialAccelVariance;

	public float emissionRate;
	public float emitCounter;
	public float elapsedTime;
	public int particleCount;

	internal string elementName;
	internal FContainer container;
	internal bool active;
	internal List<Particle> particles = new List<Particle>();

	internal class Particle {
		public FSprite sprite;
		public Vector2 origin, position, velocity, direction;
		public float age, life, distance;
		public float startSize, finishSize;
		public Color startColor, finishColor;
		public float rotationStart, rotationEnd, rotationSpeed;
		public float radialAccel, tangentialAccel;
		public float hue, hueSpeed, saturation, lumination;
	}

	private static float Spread (float variance) {
		return variance * NMRandom.Range(-1f, 1f);
	}

	private static Color SpreadColor (Color c, Color variance) {
		return new Color(Mathf.Clamp01(c.r + Spread(variance.r)), Mathf.Clamp01(c.g + Spread(variance.g)),
			Mathf.Clamp01(c.b + Spread(variance.b)), Mathf.Clamp01(c.a + Spread(variance.a)));
	}

	internal void Init (Particle p) {
		p.origin = sourcePosition;
		if(spawnType == EmitterSpawnTypes.Circle) {
			float a = NMRandom.Range(0f, Mathf.PI * 2f);
			float r = Mathf.Sqrt(NMRandom.Range(0f, 1f));
			p.origin += new Vector2(Mathf.Cos(a) * r * sourcePositionVariance.x, Mathf.Sin(a) * r * sourcePositionVariance.y);
		} else {
			p.origin += new Vector2(Spread(sourcePositionVariance.x), Spread(sourcePositionVariance.y));
		}
		p.position = p.origin;
		float radians = NMMath.DegreesToRadians(angle + Spread(angleVariance));
		p.direction = new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
		float particleSpeed = speed + Spread(speedVariance);
		p.velocity = p.direction * particleSpeed;
		p.age = 0;
		p.life = Mathf.Max(0.01f, particleLifespan + Spread(particleLifespanVariance));
		p.distance = particleSpeed * p.life;
		p.startSize = Mathf.Max(0, startParticleSize + Spread(startParticleSizeVariance));
		p.finishSize = Mathf.Max(0, finishParticleSize + Spread(finishParticleSizeVariance));
		p.startColor = SpreadColor(startColor, startColorVariance);
		p.finishColor = SpreadColor(finishColor, finishColorVariance);
		p.rotationStart = rotationStart + Spread(rotationStartVariance);
		p.rotationEnd = rotationEnd + Spread(rotationEndVariance);
		p.rotationSpeed = rotatePerSecond + Spread(rotatePerSecondVariance);
		p.radialAccel = radialAcceleration + Spread(radialAccelVariance);
		p.tangentialAccel = tangentialAcceleration + Spread(tangentialAccelVariance);
		p.hue = hslProgress + Spread(hslProgressVariance);
		p.hueSpeed = hslSpeed + Spread(hslSpeedVariance);
		p.saturation = Mathf.Clamp01(saturation + Spread(saturationVariance));
		p.lumination = Mathf.Clamp01(lumination + Spread(luminationVariance));
		p.sprite.rotation = p.rotationStart;
		Move(p, 0);
	}

	/// <summary>
	/// Ages the particle by dt and places, sizes and colours its sprite. False once it has died.
	/// </summary>
	internal bool Move (Particle p, float dt) {
		p.age += dt;
		if(p.age >= p.life)
			return false;
		float t = p.age / p.life;
		if(emitterType == ParticleTypes.Gravity) {
			Vector2 radial = (p.position - p.origin).normalized;
			Vector2 tangential = new Vector2(-radial.y, radial.x) * p.tangentialAccel;
			p.velocity += (radial * p.radialAccel + tangential + gravity) * dt;
			p.position += p.velocity * dt;
		} else {
			p.position = p.origin + p.direction * (p.distance * NMMath.Lerp_ease(0, 1, t, moveEaseMethod)) + gravity * (0.5f * p.age * p.age);
		}
		FSprite s = p.sprite;
		s.x = p.position.x;
		s.y = p.position.y;
		s.scale = NMMath.Lerp_ease(p.startSize, p.finishSize, t, particleSizeEaseMethod);
		if(rotationType == RotationTypes.PerSecond)
			s.rotation += p.rotationSpeed * dt;
		else
			s.rotation = NMMath.Lerp_ease(p.rotationStart, p.rotationEnd, t, rotationEaseMethod);
		float alpha = NMMath.Lerp_ease(p.startColor.a, p.finishColor.a, t, colorEaseMethod);
		if(colorType == ColorTypes.HSL) {
			p.hue += p.hueSpeed * dt;
			s.color = RXColor.ColorFromHSL(RXMath.Mod(p.hue, 1f), p.saturation, p.lumination);
		} else {
			s.color = new Color(NMMath.Lerp_ease(p.startColor.r, p.finishColor.r, t, colorEaseMethod),
				NMMath.Lerp_ease(p.startColor.g, p.finishColor.g, t, colorEaseMethod),
				NMMath.Lerp_ease(p.startColor.b, p.finishColor.b, t, colorEaseMethod));
		}
		// Fading in takes the first tenth of the life.
		if(fadeParticlesIn)
			alpha *= Mathf.Clamp01(t * 10f);
		s.alpha = alpha;
		return true;
	}
}

/// <summary>
/// Runs a set of emitters, at most maxEmitters at once and maxParticles particles in all.
/// AddParticleEmitter answers null when all emitters are in use.
/// </summary>
public class ParticleSystems {
	private int _maxParticles;
	private int _maxEmitters;
	private int _particlesAlive;
	private List<ParticleEmitter> _emitters = new List<ParticleEmitter>();
	private List<ParticleEmitter> _freeEmitters = new List<ParticleEmitter>();
	private List<ParticleEmitter.Particle> _freeParticles = new List<ParticleEmitter.Particle>();

	public ParticleSystems (int maxParticles, int maxEmitters) {
		_maxParticles = maxParticles;
		_maxEmitters = maxEmitters;
	}

	/// <summary>
	/// An emitter whose particles are sprites of the named element, added to container.
	/// </summary>
	public ParticleEmitter AddParticleEmitter (string elementName, FContainer container) {
		if(_emitters.Count >= _maxEmitters)
			return null;
		ParticleEmitter emitter;
		if(_freeEmitters.Count > 0) {
			emitter = _freeEmitters[_freeEmitters.Count - 1];
			_freeEmitters.RemoveAt(_freeEmitters.Count - 1);
		} else {
			emitter = new ParticleEmitter();
		}
		emitter.elementName = elementName;
		emitter.container = container;
		emitter.active = true;
		emitter.emitCounter = 0;
		emitter.elapsedTime = 0;
		emitter.particleCount = 0;
		_emitters.Add(emitter);
		return emitter;
	}

	/// <summary>
	/// Stops the emitter spawning; it is let go once its particles have died.
	/// </summary>
	public void KillEmitter (ParticleEmitter emitter) {
		if(emitter != null && _emitters.Contains(emitter))
			emitter.active = false;
	}

	/// <summary>
	/// Removes every particle and emitter at once.
	/// </summary>
	public void Flush () {
		foreach(ParticleEmitter emitter in _emitters) {
			for(int i = emitter.particles.Count - 1; i >= 0; i--)
				RemoveParticle(emitter, i);
			emitter.active = false;
			_freeEmitters.Add(emitter);
		}
		_emitters.Clear();
	}

	/// <summary>
	/// Moves everything on by dt seconds; every particle is also shifted by (offsetX, offsetY).
	/// </summary>
	public void Update (float dt, float offsetX = 0, float offsetY = 0) {
		Vector2 offset = new Vector2(offsetX, offsetY);
		for(int e = _emitters.Count - 1; e >= 0; e--) {
			ParticleEmitter emitter = _emitters[e];
			for(int i = emitter.particles.Count - 1; i >= 0; i--) {
				ParticleEmitter.Particle p = emitter.particles[i];
				p.origin += offset;
				p.position += offset;
				if(!emitter.Move(p, dt))
					RemoveParticle(emitter, i);
			}
			if(emitter.active) {
				if(emitter.emissionRate > 0) {
					float emitInterval = 1f / emitter.emissionRate;
					if(emitter.particleCount < emitter.maxParticles)
						emitter.emitCounter += dt;
					while(emitter.particleCount < emitter.maxParticles && emitter.emitCounter > emitInterval && _particlesAlive < _maxParticles) {
						AddParticle(emitter);
						emitter.emitCounter -= emitInterval;
					}
				}
				emitter.elapsedTime += dt;
				if(emitter.duration != -1 && emitter.elapsedTime > emitter.duration)
					emitter.active = false;
			}
			if(!emitter.active && emitter.particles.Count == 0) {
				_emitters.RemoveAt(e);
				_freeEmitters.Add(emitter);
			}
		}
	}

	private void AddParticle (ParticleEmitter emitter) {
		ParticleEmitter.Particle p;
		if(_freeParticles.Count > 0) {
			p = _freeParticles[_freeParticles.Count - 1];
			_freeParticles.RemoveAt(_freeParticles.Count - 1);
			p.sprite.SetElementByName(emitter.elementName);
		} else {
			p = new ParticleEmitter.Particle();
			p.sprite = new FSprite(emitter.elementName);
		}
		emitter.particles.Add(p);
		emitter.particleCount++;
		_particlesAlive++;
		emitter.Init(p);
		emitter.container.AddChild(p.sprite);
	}

	private void RemoveParticle (ParticleEmitter emitter, int index) {
		ParticleEmitter.Particle p = emitter.particles[index];
		p.sprite.RemoveFromContainer();
		emitter.particles.RemoveAt(index);
		emitter.particleCount--;
		_particlesAlive--;
		_freeParticles.Add(p);
	}
}
