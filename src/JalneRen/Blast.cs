/*
 * Ring effect built on Circle. Update drives alpha and radius from progress and marks the blast
 * obsolete once progress exceeds 1. Reset readies an instance for reuse.
 */
using UnityEngine;

namespace JalneRen
{
	public class Blast : Circle
	{
		private float _baseAlphaFlash = 1.0f;

		public float progress;
		public bool obsolete;
		public float radiusEnd;
		public float speed;
		public float delay;

		public Blast () : base("Blank", 0, 3.0f, 50) {}

		public void Reset(float blastThickness = 3.0f) {
			obsolete = false;
			progress = 0.0f;
			radius = 0.0f;
			radiusEnd = 0.0f;
			thickness = blastThickness;
			speed = 2.0f;
			delay = 0.0f;
		}

		public void Update(float time) {
			if (delay > 0.0f) {
				// Delay counts down at the same speed scale, and progress stays frozen until the
				// delay reaches 0.
				delay -= time * speed;
			} else {
				progress += time * speed;
			}
			alpha = NMMath.C_curve(progress);
			radius = NMMath.Lerp_ease( 10.0f, radiusEnd, progress, EaseMethods.easeMethodOutCubic );
			if (progress > 1.0f) {
				obsolete = true;
			}
		}
	}
}
