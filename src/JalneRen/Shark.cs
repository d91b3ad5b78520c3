/*
 * Animates one pass of a shark fin across a strip of waves. Show arms a pass only while idle,
 * choosing a direction and whether the fin appears at all. Update is called each frame by the
 * owner: it scrolls the waves, slides and bobs the fin, and fades both in and out. When the pass
 * ends it hides them and sets idle again.
 */
using UnityEngine;

namespace JalneRen
{
	public class Shark : FContainer
	{
		private FWipeSprite _shark;
		private float _sharkWidth;
		private Waves _waves;
		private float _progress;
		/// <summary>
		/// Base fin colour; Show blends it toward _hazeColor by depth.
		/// </summary>
		private UnityEngine.Color _sharkColor = RXColor.GetColorFromHex(0x555658);
		private UnityEngine.Color _hazeColor;
		public bool idle = true;
		private int dir = 1;

		public Shark(UnityEngine.Color waveColor, UnityEngine.Color hazeColor)
		{
			_hazeColor = hazeColor;
			_shark = new FWipeSprite("Shark");
			this.AddChild(_shark);
			_sharkWidth = _shark.width;
			
			_waves = new Waves(5, waveColor);
			AddChild(_waves);
			_waves.isVisible = false;
			_shark.isVisible = false;
		}

		public void Show(float depth)
		{
			if (idle)
			{
				_progress = 0;
				idle = false;
				
				// The sign of dir sets the wave scroll speed, mirrors the fin sprite and chooses
				// which end the fin starts from.
				dir = (int)NMRandom.PlusMin();
				_waves.speed = dir;
				_shark.scaleX = dir;
				_waves.isVisible = true;
				
				if (NMRandom.Int(100) < 75)
				{
					_shark.isVisible = true;
					// Depth is halved, so depth 1 gives an even blend of fin and haze colour.
					_shark.color = UnityEngine.Color.Lerp(_sharkColor, _hazeColor, depth*0.5f);
				}
			}
		}
		
		public void Update()
		{
			_waves.Update();
			
			if (!idle)
			{
				// At 0.3 per second a pass lasts about 3.3 s, and the first and last 0.05 of
				// progress (about 0.17 s each) are the fades.
				_progress += Core.time*0.3f;
				
				float alpha = 0;
				
				if (_progress < 0.05f)
				{
					alpha = NMMath.Lerp(0, 1, _progress*20);
				}
				else if (_progress > 0.95f)
				{
					alpha = NMMath.Lerp(1, 0, (_progress-0.95f)*20);
				}
				else
				{
					alpha = 1;
				}
				
				// With dir > 0 the fin starts at the positive-x end; otherwise the same path is
				// run backwards.
				float progress = dir > 0 ? _progress : 1-_progress;
				
				_shark.x = NMMath.Lerp(_waves.totalWidth*0.5f - _sharkWidth*0.5f, -_waves.totalWidth*0.5f + _sharkWidth*0.5f, progress);
				
				// The cosine adds a bob of ±0.05 around a level just below full height, so the fin
				// rises and sinks as it travels.
				float calcAlpha = alpha - 0.025f + Mathf.Cos(_progress*25) * 0.05f;
				// When calcAlpha is 1 the fin stands a half-height above the middle of the wave
				// row; at 0 it sits one full height lower, and the wipe hides it.
				_shark.y = (1-calcAlpha) * -_shark.height - _waves.waveHeight*0.5f + _shark.height*0.5f;
				_shark.wipeTopAmount = calcAlpha;
				_waves.alpha = alpha;
				
				if (_progress >= 1)
				{
					_waves.isVisible = false;
					_shark.isVisible = false;
					idle = true;
				}
			}
		}
	}
}
