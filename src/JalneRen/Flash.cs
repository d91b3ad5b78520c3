/*
 * Additive flash sprite whose alpha falls from 0.5 to zero as it grows from 10 to 15 times size
 * while progress runs from 0 to 1. At the default speed of 3 this takes about a third of a second.
 * It then sets obsolete, leaving removal to the caller.
 */
using UnityEngine;

namespace JalneRen {
    public class Flash : FContainer {
		public float progress;
		public bool obsolete;

		public float speed;
		
        FSprite _flash;

		public float size;

		float _baseAlphaBlast = 0.5f;
		float _baseAlphaHalo = 0.75f;

		public Flash () : base () {
			_flash = new FSprite ("Particles/Flash");
			_flash.scale = 4;
            _flash.shader = FShader.Additive;
			AddChild (_flash);
			
			Reset();
		}

		public void Reset() {
			obsolete = false;
			
			progress = 0;
			size = 1;

			speed = 3;
			
			_flash.alpha = _baseAlphaBlast;
		}

		public Color color {
			set {
				_flash.color = value;
			}
		}

		public void Update(float time) {
			progress += time * speed;	
			_flash.alpha = _baseAlphaBlast-progress*_baseAlphaBlast;
			_flash.scale = NMMath.Lerp_ease (10*size, 15*size, progress, EaseMethods.easeMethodOutCubic);

			if (progress > 1) {
				obsolete = true;
			}
		}

	}
}
