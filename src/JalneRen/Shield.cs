/*
 * Draws a timed shield as six pulsing shine sprites inside an inner container. Reset starts the
 * shield and Stop ends it early. While the shield is on stage, Update runs every frame: it adds or
 * removes the container to follow the active flag, and it clears the flag once 20 s have passed.
 * Each sprite loops through growing and fading at its own phase.
 */
using UnityEngine;

namespace JalneRen
{
	public class Shield : FContainer
	{
		private FContainer _container;
		private float _attractProgress;
		private float _shieldTime;
		private float _activeTime;
		private bool _active;
		private FSprite[] _shields = new FSprite[6];

		public Shield()
		{
			_container = new FContainer();
			
			for (int i = 0; i < _shields.Length; i++)
			{
				_shields[i] = new FSprite("Themes/Shine");
				_shields[i].color = RXColor.GetColorFromHex(0xD5FFFF);
				_container.AddChild(_shields[i]);
			}
			
			// Each Reset gives 20 seconds of shield.
			_shieldTime = 20;
		}

		public void Reset()
		{
			_activeTime = 0;
			_active = true;
		}
		
		public void Stop()
		{
			_active = false;
		}

		public bool active
		{
			get
			{
				return _active;
			}
		}

		public override void HandleAddedToStage()
		{
			this.ListenForUpdate(this.Update);
			base.HandleAddedToStage();
		}
		 
		public override void HandleRemovedFromStage()
		{
			this.RemoveListenForUpdate();
			base.HandleRemovedFromStage();
		}

		private void Update()
		{
			// Update keeps running while inactive, so a later Reset brings the container back on
			// the next frame.
			if (!_active)
			{
				if (_container.stage != null)
				{
					_container.RemoveFromContainer();
				}
				return;
			}
			else
			{
				if (_container.stage == null)
				{
					AddChild(_container);
				}
			}
			
			_activeTime += Core.time;
			
			// The flag drops here, but the rest of this frame still draws; the container is
			// removed on the next frame.
			if (_activeTime >= _shieldTime)
			{
				_active = false;
			}
			
			const float attractSpeed = 0.4f;
			// At 0.4 per second, one grow-and-fade cycle takes 2.5 s.
			_attractProgress += Core.time * attractSpeed;
			
			if (_attractProgress > 1)
			{
				_attractProgress--;
			}
			
			
			
			float alphaMod = 1;
			
			float timeToStop = _shieldTime-_activeTime;
			if (timeToStop < 0.5f)
			{
				alphaMod = timeToStop * 2;
			}
			
			// Here _activeTime is under 2.5, so the shield blinks while it starts up.
			if (timeToStop > (_shieldTime-2.5f))
			{
				float blinkProgress = _activeTime/2.5f;
				alphaMod = Mathf.Abs(Mathf.Sin(blinkProgress * 25));
			}
			
			// This check comes last, so in the final 2.5 s its faster blink replaces the 0.5 s
			// fade set above.
			if (timeToStop < 2.5f)
			{
				float blinkProgress = _activeTime/2.5f;
				alphaMod = Mathf.Abs(Mathf.Sin(blinkProgress * 50));
			}
			
			for (int i = 0; i < _shields.Length; i++)
			{
				// Phases step by 0.25 and wrap, so sprites 4 and 5 repeat the phases of 0 and 1
				// and differ only in rotation.
				float progress = _attractProgress + i*0.25f;
				
				while (progress > 1)
				{
					progress--;
				}
				
				float scale = NMMath.Lerp(0.12f, 0.45f, NMMath.EaseInSine(progress));
				float alpha;
				if (progress < 0.5f)
				{
					alpha = NMMath.EaseInOutCubic(progress * 2);
				}
				else
				{
					alpha = 1-NMMath.EaseInQuad((progress-0.5f) * 2);
				}
				
				_shields[i].alpha = alpha * alphaMod * 0.5f;
				_shields[i].scale = scale;
				// The noise of the index gives each sprite a fixed starting angle, and it turns up
				// to 180 degrees over each cycle.
				_shields[i].rotation = NMMath.noise(i)*360 + progress*180;
			}
		}
	}
}
