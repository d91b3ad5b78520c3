/*
 * A single paint splat sprite. Reset sets new random drift and timing. Once on stage, Update runs
 * each frame: the splat grows quickly, keeps drifting, waits out its lifetime and then fades. When
 * it has faded out it raises obsolete, and the owner reclaims it.
 */
using System;
using UnityEngine;

namespace JalneRen
{
	public class Splatter : FSprite
	{
		public float startSize;
		public float endSize;
		private float _progress = 0.0f;
		public bool obsolete = false;
		
		private int _type;
		
		private float lifeTime = 0.0f;
		private float speed = 0;
		
		public Splatter(string elementName) : base(elementName)
		{ 
		}
		
		public void Reset()
		{
			alpha = 0.7f;
			_progress = 0;
			startSize = 2.0f;
			endSize = 2.2f;
			obsolete = false;
			
			// A negative start delays the 3 s fade threshold by up to 0.25 s, so splats from one
			// burst fade at different times.
			lifeTime = NMRandom.Range(-0.25f, 0);
			speed = NMRandom.Range(2.5f, 10);
		}
		
		public void Finish()
		{
			_progress = 1;
			scale = endSize;
		}
		
		public override void HandleAddedToStage()
		{
			base.HandleAddedToStage();
			ListenForUpdate(Update);
		}
		
		public override void HandleRemovedFromStage()
		{
			RemoveListenForUpdate();
			base.HandleRemovedFromStage();
		}
		
		public void Update()
		{
			lifeTime += Core.time;
			
			// y falls by speed units per second for as long as the splat is on stage.
			y -= speed * Core.time;
			
			_progress += Core.time * 2;
			
			_progress = Mathf.Clamp01(_progress);
			
			// Progress rises at 2 per second, so this first growth step takes 0.05 s.
			if (_progress < 0.1f)
			{
				scale = NMMath.Lerp(startSize*0.5f, startSize, _progress*10);
			}
			else if (_progress < 1)
			{
				scale = NMMath.Lerp(startSize, endSize, _progress);
			}
			else if (lifeTime > 3)
			{
				// Fading at 1 per second, a splat at 0.7 alpha is gone in 0.7 s.
				alpha -= 1 * Core.time;
				
			}
			
			if (alpha <= 0)
			{
				obsolete = true;
			}
		}
		
		public int type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
				// Setting the type swaps the sprite to the atlas element named "Splatter" followed
				// by the number.
				SetElementByName("Splatter" + type);
			}
		}
	}
}
