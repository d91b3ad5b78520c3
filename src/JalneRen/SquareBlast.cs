/*
 * A four-section Circle, so a diamond outline, that grows from radius 10 toward radiusEnd, fades
 * via C_curve, spins by rotationSpeed, and is marked obsolete past progress 1. Reset leaves
 * rotationSpeed unchanged.
 */
using UnityEngine;

namespace JalneRen
{
	public class SquareBlast : Circle
	{
		private float _baseAlphaFlash = 1.0f;

		public float progress;
		public bool obsolete;
		public float radiusEnd;
		public float speed;
		public float rotationSpeed;

		public SquareBlast () : base("Blank", 0, 4.0f, 4) {}

		public void Reset(float blastThickness = 3.0f) {
			obsolete = false;
			progress = 0.0f;
			radius = 0.0f;
			radiusEnd = 0.0f;
			thickness = blastThickness;
			speed = 2.0f;
		}

		public void Update(float time) {
			progress += time * speed;
			alpha = NMMath.C_curve(progress);
			radius = NMMath.Lerp_ease( 10.0f, radiusEnd, progress, EaseMethods.easeMethodOutCubic );
			rotation += time * rotationSpeed;
			if (progress > 1.0f) {
				obsolete = true;
			}
		}
	}
}
