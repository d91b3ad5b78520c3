/*
 * Two ways of drawing shots. Bullet is a sprite container that moves along an angle, optionally
 * slides from a start X to an end X over 0.1 time units, and becomes obsolete above the top edge
 * after living 0.5. Bullets is a fixed pool of Speck records drawn as quads of one facet node.
 * AddSpeck takes a free Speck, or overwrites one when the pool is full. Update ages, slides and
 * raises each live Speck and returns expired ones to the free stack. Redraw and
 * PopulateRenderLayer then write one quad per pool slot.
 */
using UnityEngine;

namespace JalneRen
{
	public class Bullet : FContainer
	{
		private FSprite _bullet;
		/// <summary>
		/// A 1-unit strip under the bullet sprite, colored by power.
		/// </summary>
		private FSprite _band;

		private float _speedX;
		private float _speedY;
		private int _power;

		private float _lifeTime;

		private bool _shifting;
		private float _shiftProgress;
		private float _shiftStartX;
		private float _shiftEndX;

		public bool obsolete;

		public Bullet() {
			_bullet = new FSprite("Bullet");
			_bullet.color = Color.black;
			AddChild(_bullet);

			_band = new FSprite("Blank");
			_band.width = _bullet.width * 1.0f;
			_band.height = 1.0f;
			// Puts the band's top edge at the sprite's bottom; for example, a sprite height of 20
			// gives a band centre of -10.5.
			_band.y = -_bullet.height*0.5f - _band.height*0.5f;
			AddChild(_band);
			_band.color = Color.white;
		}

		/// <summary>
		/// Re-initialises every per-shot field, so an instance can be reused.
		/// </summary>
		public void Reset(float xPosStart, float xPosEnd, float yPos, int power, float angle) {
			x = xPosStart;
			_shifting = false;
			// A differing end X starts a slide; _shiftProgress grows by 10 per time unit, so the
			// slide lasts 0.1.
			if (xPosStart != xPosEnd) {
				_shifting = true;
				_shiftProgress = 0.0f;
				_shiftStartX = xPosStart;
				_shiftEndX = xPosEnd;
			}
			y = yPos;

			// The angle is in degrees from straight up toward +X: sin gives the X speed and cos
			// the Y speed. For example, 30° gives speedX = 0.5·bulletSpeed and speedY ≈
			// 0.866·bulletSpeed.
			if (angle != 0.0f) {
				float angleRadians = NMMath.DegreesToRadians(angle);
				_speedX = Mathf.Sin(angleRadians) * Core.bulletSpeed;
				_speedY = Mathf.Cos(angleRadians) * Core.bulletSpeed;
				rotation = angle;
			} else {
				_speedX = 0.0f;
				_speedY = Core.bulletSpeed;
				rotation = 0.0f;
			}
			_power = power;

			obsolete = false;
			_lifeTime = 0.0f;

			if (Core.useSpecialBullets) {
				_bullet.SetElementByName("Cannons/Space/Bullet");
				_bullet.scaleX = 0.5f;
				// Power is clamped through power/5 into 0..1, so power 0 gives the 0.25 end of the
				// range and power 5 or more the 2.0 end, each halved.
				_bullet.scaleY = NMMath.Lerp( 0.25f, 2.0f, Mathf.Clamp01(power/5.0f) ) * 0.5f;
				_bullet.color = Color.white;
				_band.isVisible = false;
				_bullet.shader = FShader.Additive;
			} else {
				_bullet.SetElementByName("Bullet");
				_bullet.scaleX = 1.0f;
				_bullet.scaleY = 1.0f;
				_bullet.color = ThemeManager.instance.bulletColor;
				_band.isVisible = true;
				_bullet.shader = FShader.Basic;
			}

			// The hue steps 0.1 per power level and wraps via Mod: power 2 gives 0.4, and power 8
			// gives 1.0, which wraps to 0.
			if (_power <= 1)
				_band.color = ThemeManager.instance.textColor;
			else
				_band.color = RXColor.ColorFromHSL(RXMath.Mod(0.2f + _power * 0.1f, 1.0f), 0.7f, 0.5f);
		}

		public void Update() {
			if (_shifting) {
				// During the slide, x is reset from the lerp each frame, so X velocity only
				// accumulates after the slide ends.
				_shiftProgress += Core.time * 10;

				x = NMMath.Lerp_ease(_shiftStartX, _shiftEndX, _shiftProgress, EaseMethods.easeMethodInCirc);

				if (_shiftProgress >= 1.0f) {
					_shifting = false;
					x = _shiftEndX;
				}
			}
			x += _speedX * Core.time;
			y += _speedY * Core.time;

			_lifeTime += Core.time;

			// The 0.5 lifetime gate keeps a bullet that starts above the top edge alive for at
			// least half a time unit.
			if (y > Core.gameHalfHeight && _lifeTime > 0.5f) {
				obsolete = true;
			}
		}

		public int power {
			get { return _power; }
		}
	}

	/// <summary>
	/// Per-bullet record for Bullets; a Speck is live while timeRemaining is above 0.
	/// </summary>
	public class Speck
	{
		public float x;
		public float y;
		public int power;
		public Color color;
		public float timeRemaining;
		public float lifeTime;
		public bool shifting;
		public float shiftProgress;
		public float shiftStartX;
		public float shiftEndX;
	}

	public class Bullets : FFacetNode
	{
		private int _maxParticleCount;
		private Speck[] _particles;
		
		/// <summary>
		/// Stack of free specks, with its top at _availableParticleCount - 1. When the stack is
		/// empty, _unavailableParticleIndex walks down through this array, wrapping at 0, to choose
		/// a speck to overwrite.
		/// </summary>
		private Speck[] _availableParticles;
		private int _availableParticleCount;

		private int _unavailableParticleIndex;

		public bool shouldNewParticlesOverwriteExistingParticles = true;
		private bool _isMeshDirty;
		private bool _hasInited;
		
		private FAtlasElement _element;
		public bool elementInitDone;
		public float elementHalfWidth;
		public float elementHalfHeight;
		public Vector2 uvTopLeft;
		public Vector2 uvTopRight;
		public Vector2 uvBottomRight;
		public Vector2 uvBottomLeft;
		public Vector2 initialTopLeft;
		public Vector2 initialTopRight;
		public Vector2 initialBottomRight;
		public Vector2 initialBottomLeft;
		
		public float resultTopLeftX;
		public float resultTopLeftY;
		public float resultTopRightX;
		public float resultTopRightY;
		public float resultBottomRightX;
		public float resultBottomRightY;
		public float resultBottomLeftX;
		public float resultBottomLeftY;

		/// <summary>
		/// Both arrays start with the same specks, all free, because a new Speck has timeRemaining
		/// 0.
		/// </summary>
		public Bullets(int maxParticleCount) {
			_maxParticleCount = maxParticleCount;
			_particles = new Speck[_maxParticleCount];
			_availableParticles = new Speck[_maxParticleCount];
			_availableParticleCount = _maxParticleCount;
			_unavailableParticleIndex = _maxParticleCount-1;
			for(int p = 0; p < _maxParticleCount; p++) {
				_particles[p] = _availableParticles[p] = new Speck();
			}
			_element = Futile.atlasManager.GetElementWithName("Bullet");
		}

		public void AddSpeck (float xStartPos, float xEndPos, float yPos, int power) {
			// The quad buffer is created on the first AddSpeck, sized to one quad per pool slot;
			// later calls only check that the atlas matches.
			if(_hasInited) {
				if(_element.atlas != _atlas) throw new FutileException("All elements added to a particle system must be from the same atlas");
			} else {
				_hasInited = true;
				Init(FFacetType.Quad,_element.atlas,_maxParticleCount);
				
				// Under unity if the mesh isn't marked as not readable and a draw occurs before
				// this step, an error glitch will occur
				// Solution is to declare immediate FacetsChanged right here
				if(stage != null) {
					stage.HandleFacetsChanged();
				}
			}
			
			Speck speck;
			// With no free speck, one is either overwritten in index order (with 3 slots: 2, 1, 0,
			// 2, …) or the new bullet is dropped.
			if(_availableParticleCount == 0) {
				if(shouldNewParticlesOverwriteExistingParticles) {
					speck = _availableParticles[_unavailableParticleIndex--];
					if(_unavailableParticleIndex < 0) _unavailableParticleIndex = _maxParticleCount-1; //stay in bounds
				} else {
					return;
				}
			} else {
				_availableParticleCount--;
				speck = _availableParticles[_availableParticleCount];
			}
			
			// Init speck
			speck.x = xStartPos;
			speck.shifting = false;
			if (xStartPos != xEndPos) {
				speck.shifting = true;
				speck.shiftProgress = 0.0f;
				speck.shiftStartX = xStartPos;
				speck.shiftEndX = xEndPos;
			}
			speck.y = yPos;
			speck.power = power;
			if (power <= 1) {
				speck.color = Color.grey;
			} else {
				speck.color = RXColor.ColorFromHSL(RXMath.Mod(0.2f + power * 0.1f, 1.0f), 0.8f, 0.5f);
			}
			// A speck lives 2 time units unless it is overwritten first.
			speck.lifeTime = 1;
			speck.timeRemaining = 2;
			
			// first time innit stuff...
			if(!elementInitDone) {
				// Corner offsets and UVs come from the element's source size; for example, a 6×12
				// source gives corners at (±3, ±6). The result fields are the offsets
				// PopulateRenderLayer adds to each speck position.
				elementHalfWidth =  _element.sourceSize.x * 0.5f;
				elementHalfHeight = _element.sourceSize.y * 0.5f;
				uvTopLeft = _element.uvTopLeft;
				uvTopRight = _element.uvTopRight;
				uvBottomRight = _element.uvBottomRight;
				uvBottomLeft = _element.uvBottomLeft;
				initialTopLeft = new Vector2(-elementHalfWidth, elementHalfHeight);
				initialTopRight = new Vector2(elementHalfWidth, elementHalfHeight);
				initialBottomRight = new Vector2(elementHalfWidth, -elementHalfHeight);
				initialBottomLeft = new Vector2(-elementHalfWidth, -elementHalfHeight);

				resultTopLeftX = initialTopLeft.x;
				resultTopLeftY = initialTopLeft.y;
				resultTopRightX = initialTopRight.x;
				resultTopRightY = initialTopRight.y;
				resultBottomRightX = initialBottomRight.x;
				resultBottomRightY = initialBottomRight.y;
				resultBottomLeftX = initialBottomLeft.x;
				resultBottomLeftY = initialBottomLeft.y;
			}
		}

		/// <summary>
		/// The time argument drives aging and sliding, while the climb uses Core.bulletSpeed.
		/// </summary>
		public void Update (float time) {
			for(int p = 0; p < _maxParticleCount; p++) {
				Speck speck = _particles[p];
				
				if(speck.timeRemaining <= 0) continue;
				
				// A speck whose remaining time fits within this step is freed instead of moved
				// (for example 0.01 left with a time of 0.016), and zeroing it makes later passes
				// skip it.
				if(speck.timeRemaining <= time) {
					_availableParticles[_availableParticleCount] = speck;
					++_availableParticleCount;
					speck.timeRemaining = 0;
				} else {
					speck.timeRemaining -= time;
					speck.lifeTime += time;

					if (speck.shifting) {
						speck.shiftProgress += time * 10;

						speck.x = NMMath.Lerp_ease(speck.shiftStartX, speck.shiftEndX, speck.shiftProgress, EaseMethods.easeMethodInCirc);

						if (speck.shiftProgress >= 1.0f) {
							speck.shifting = false;
							speck.x = speck.shiftEndX;
						}
					}

					speck.y += Core.bulletSpeed * time;
				}
			}
			
			// Positions change on every call, so the mesh is always marked for rebuild.
			_isMeshDirty = true;
		}

		public override void Redraw (bool shouldForceDirty, bool shouldUpdateDepth)
		{
			// _isMatrixDirty is read first, so its value from before UpdateDepthMatrixAlpha
			// decides the rebuild.
			bool isMatrixDirty = _isMatrixDirty;
			
			UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
			
			if(shouldUpdateDepth)
			{
				UpdateFacets();
			}
			
			if(isMatrixDirty || shouldForceDirty || shouldUpdateDepth)
			{
				_isMeshDirty = true;
			}
			
			if(_isMeshDirty)
			{
				PopulateRenderLayer();
			}
		}
		
		public override void PopulateRenderLayer ()
		{
			// Each pool slot owns four consecutive vertices from _firstFacetIndex*4, live or not.
			// Corners go through the concatenated 2D matrix: x' = x·a + y·c + tx and y' = x·b +
			// y·d + ty.
			if(_isOnStage && _firstFacetIndex != -1)
			{
				_isMeshDirty = false;
				
				Vector3[] vertices = _renderLayer.vertices;
				Vector2[] uvs = _renderLayer.uvs;
				Color[] colors = _renderLayer.colors;
				
				float a = _concatenatedMatrix.a;
				float b = _concatenatedMatrix.b;
				float c = _concatenatedMatrix.c;
				float d = _concatenatedMatrix.d;
				float tx = _concatenatedMatrix.tx;
				float ty = _concatenatedMatrix.ty;
				
				int vertexIndex = _firstFacetIndex*4;
				int v0 = vertexIndex + 0;
				int v1 = vertexIndex + 1;
				int v2 = vertexIndex + 2;
				int v3 = vertexIndex + 3;
				
				float x, y;
				
				for(int i = 0; i < _maxParticleCount; i++) {
					Speck particle = _particles[i];
					if(particle.timeRemaining > 0.0f) {
						x = particle.x + resultTopLeftX; y = particle.y + resultTopLeftY;
						vertices[v0] = new Vector3(x*a+y*c+tx, x*b+y*d+ty, _meshZ);
						x = particle.x + resultTopRightX; y = particle.y + resultTopRightY;
						vertices[v1] = new Vector3(x*a+y*c+tx, x*b+y*d+ty, _meshZ);
						x = particle.x + resultBottomRightX; y = particle.y + resultBottomRightY;
						vertices[v2] = new Vector3(x*a+y*c+tx, x*b+y*d+ty, _meshZ);
						x = particle.x + resultBottomLeftX; y = particle.y + resultBottomLeftY;
						vertices[v3] = new Vector3(x*a+y*c+tx, x*b+y*d+ty, _meshZ);
						
						uvs[v0] = uvTopLeft;
						uvs[v1] = uvTopRight;
						uvs[v2] = uvBottomRight;
						uvs[v3] = uvBottomLeft;
						
						colors[v0] = particle.color;
						colors[v1] = particle.color;
						colors[v2] = particle.color;
						colors[v3] = particle.color;
					} else { // not alive
						// A dead slot keeps its four vertices but moves them to z 1,000,000 and
						// leaves its old UVs and colors in place, so the slot-to-vertex mapping
						// never shifts.
						vertices[v0].Set(50, 0, 1000.0f * 1000.0f);
						vertices[v1].Set(50, 0, 1000.0f * 1000.0f);
						vertices[v2].Set(50, 0, 1000.0f * 1000.0f);
						vertices[v3].Set(50, 0, 1000.0f * 1000.0f);
					}

					vertexIndex += 4;
					v0 += 4;
					v1 += 4;
					v2 += 4;
					v3 += 4;
				}
				
				_renderLayer.HandleVertsChange();
			}
		}

		/// <summary>
		/// Exposes the whole pool, dead specks included; callers need to skip those with
		/// timeRemaining at or below 0.
		/// </summary>
		public Speck[] bullets {
			get { return _particles; }
		}
	}
}
