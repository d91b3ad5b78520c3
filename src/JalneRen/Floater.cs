/*
 * Text label that drifts upward, wobbles and cycles between two theme colours while Update steps a
 * state machine. Appearing pops it in with an elastic scale. Floating lasts until its lifetime or
 * a requested collection. Disappearing fades and shrinks it, and Collecting eases it toward x 0
 * and y -Core.offset.y. Done stops the state changes, but drift, wobble and colour continue.
 */
using UnityEngine;

namespace JalneRen {
	public class Floater : FLabel {
		FloaterStates _state;
		float _progress;
		public uint multiplier = 1;

		public float baseScale;
		float _lifeTime;

		bool _collectable;
		float _collectDelay;

		Color _color1 = RXColor.GetColorFromHex(0xD92E3B);
		Color _color2 = RXColor.GetColorFromHex(0xFF7A03);
		
		float _velocity;
		
		public Floater () : base ("Font_Big", "+1") {
			Reset (10, 1);
		}

		public void Reset (float lifeTime, float baseScale) {
			this.baseScale = baseScale;

			_progress = 0;
			baseScale = 1.25f;
			scale = baseScale;
			alpha = 1;
			_lifeTime = lifeTime;

			_collectable = false;
			_collectDelay = 0;

			_state = FloaterStates.Appearing;

			_color1 = ThemeManager.instance.textColor;
			_color2 = ThemeManager.instance.gameOverHightLightColor;
		}

		/// <summary>
		/// Killing while Appearing zeroes the lifetime, so the first Floating update moves straight
		/// to Disappearing; Kill does nothing in the other states.
		/// </summary>
		public void Kill() {
			if (_state == FloaterStates.Appearing) {
				_lifeTime = 0;
			} else if (_state == FloaterStates.Floating) {
				_state = FloaterStates.Disappearing;
				_progress = 0;
			}
		}

		/// <summary>
		/// Takes effect only in Floating, where the delay counts down. The velocity starts at -5,
		/// so progress first falls below zero before climbing.
		/// </summary>
		public void Collect(float delay) {
			_velocity = -5;
			_collectable = true;
			_collectDelay = delay;
		}

		public void Update(float time) {
			y += time * 50;
			rotation = Mathf.Cos (Time.timeSinceLevelLoad * 5)*10;
			// The colour blend repeats every 0.5 of progress.
			color = Color.Lerp (_color1, _color2, RXMath.Mod(_progress * 2, 1));

			switch (_state) {
				case FloaterStates.Appearing:
					_progress += time * 2;
					scale = baseScale * NMMath.EaseOutElastic (_progress);

					if (_progress >= 1) {
						_progress = 0;
						_state = FloaterStates.Floating;
					}
					break;

				case FloaterStates.Floating:
					_progress += time;
					
					if (_collectable) {
						_collectDelay -= time;
						
						if (_collectDelay <= 0) {
							_progress = 0;
							_state = FloaterStates.Collecting;
						}
					}

					if (_progress >= _lifeTime) {
						_progress = 0;
						_state = FloaterStates.Disappearing;
					}
					break;

				case FloaterStates.Disappearing:
					_progress += time * 4;
					alpha = 1 - _progress;
					scale -= time * 6;
					scale = Mathf.Clamp01 (scale);

					if (_progress >= 1) {
						_progress = 0;
						_state = FloaterStates.Done;
					}
					break;
					
				case FloaterStates.Collecting:
					// Velocity rises 35 per second from -5 and is capped at 5. Collecting uses
					// Core.time rather than the time argument.
					_velocity += 35f * Core.time;
					_velocity = Mathf.Min(_velocity, 5f);

					_progress += _velocity * Core.time;
					// Each frame lerps from the current position, so the approach speeds up as
					// progress grows.
					x = NMMath.Lerp_ease (x, 0, _progress, EaseMethods.easeMethodInCubic);
					y = NMMath.Lerp_ease (y, -Core.offset.y, _progress, EaseMethods.easeMethodInCubic);
					
					if (_progress >= 1) {
						_state = FloaterStates.Done;
					}
					break;

				case FloaterStates.Done:
					break;
			}
		}

		public FloaterStates state {
			get {
				return _state;
			}
		}

		public float progress {
			get {
				return _progress;
			}
		}
	}
}
