/*
 * Runs short-lived spike sprites that fly outward from a point. Spikes keeps them in a pool.
 * AddSpikeOn takes a spike, sets its start, end, size and a random start delay, and puts it on
 * screen. Update, driven by the owner with the frame time, moves each spike along its path and
 * returns it to the pool when its flight ends.
 */
using System;
using UnityEngine;

namespace JalneRen
{
	public class Spikes : FContainer
	{
		private ObjectPool<Spike> _spikes;

		public Spikes(string elementName)
		{
			_spikes = new ObjectPool<Spike>(() => { return new Spike(elementName); }, 0);
			
			// Taking and returning 30 spikes builds them up front, so early effects find ready
			// objects.
			for (int i = 0; i < 30; i++)
			{
				Spike spike = _spikes.GetObject();
				_spikes.PutObject(spike);
			}
		}
		
		public void AddSpikeOn(float sourceX, float sourceY, float destX, float destY, float size, UnityEngine.Color color)
		{
			Spike spike = _spikes.GetObject();
			spike.x = sourceX;
			spike.y = sourceY;
			
			spike.startPos.x = sourceX;
			spike.startPos.y = sourceY;
			spike.endPos.x = destX;
			spike.endPos.y = destY;
			spike.dir.x = destX - sourceX;
			spike.dir.y = destY - sourceY;
			// The normalised direction is used only to turn the sprite toward its target.
			spike.dir.Normalize();
			
			spike.size = size;
			
			spike.rotation = RXUtils.GetAngle(spike.dir);

			spike.alpha = 0;
			spike.scaleX = 0;
			// The random delay of up to 0.1 keeps spikes from one burst from starting together.
			spike.delay = NMRandom.Range(0, 0.1f);
			spike.progress = 0;
			spike.color = color;
			
			AddChild(spike);
		}
		
		public void Update(float time)
		{
			int amount = _spikes.objects.Count;
			
			// The loop runs backwards because PutObject removes spikes from the same objects list.
			for (int i = amount - 1; i >= 0; i--)
			{
				Spike spike = _spikes.objects[i];
				
				if (spike.delay > 0)
				{
					spike.delay -= time;
				}
				else if (spike.progress <= 1)
				{
					// At 2 per unit of time, a flight lasts 0.5 s once the delay has run out.
					spike.progress += time * 2;
							
					float sigProg = NMMath.Sig_curve(spike.progress);
					spike.x = NMMath.Lerp(spike.startPos.x, spike.endPos.x, sigProg);
					spike.y = NMMath.Lerp(spike.startPos.y, spike.endPos.y, sigProg);
					spike.alpha = NMMath.C_curve(spike.progress);
					// The spike shrinks as it flies: with size 1.75 at progress 0.25, scaleX is
					// 0.75 × 1.75 ≈ 1.31.
					spike.scaleX = (1.0f-spike.progress)*spike.size;
				}
				else
				{
					spike.RemoveFromContainer();
					_spikes.PutObject(spike);
				}
			}
		}
	}

	/// <summary>
	/// A sprite that carries its own flight state for Spikes to read and update.
	/// </summary>
	public class Spike : FSprite
	{
		public Vector2 startPos;
		public Vector2 endPos;
		public Vector2 dir;
		public float size;
		public float delay;
		public float progress;
		
		public Spike(string elementName) : base(elementName)
		{
			
		}
	}
}
