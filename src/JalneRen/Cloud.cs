/*
 * A background cloud drifts right at a random speed; once fully past the right edge, it reappears
 * beyond the left edge with a new size, height and speed.
 */
using System;
using UnityEngine;

namespace JalneRen
{
	public class Cloud : FSprite
	{
		private float speedX;

		public Cloud (string elementName) : base(elementName)
		{
			speedX = NMRandom.Range(5, 15);
			scale = NMRandom.Range(0.5f, 1.0f);
		}

		public override void HandleAddedToStage ()
		{
			base.HandleAddedToStage ();
			ListenForUpdate(Update);
		}

		public void Update()
		{
			x += speedX * Core.time;

			if ((x - width * 0.5f) > Core.gameHalfWidth)
			{
				width = NMRandom.Range(50, 100);
				x = -Core.gameHalfWidth - width * 0.5f - NMRandom.Range(0, 50);
				y = NMRandom.Range(-Core.gameHalfHeight * 0.5f, Core.gameHalfHeight);
				scale = NMRandom.Range(0.5f, 1.0f);
				speedX = NMRandom.Range(5, 15);
			}
		}
	}
}
