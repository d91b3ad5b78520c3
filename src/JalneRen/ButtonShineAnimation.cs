using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// A shine that sweeps over a button now and then: the frames prefix1 to prefixN play one
	/// after another, then the sprite waits unseen before the next sweep.
	/// </summary>
	public class ButtonShineAnimation : FSprite {
		private const float _frameTime = 0.05f;
		private const float _pauseTime = 2f;
		
		private string _prefix;
		private int _frameCount;
		private float _time;
		
		public ButtonShineAnimation(string prefix, int frameCount) : base(prefix + 1) {
			_prefix = prefix;
			_frameCount = frameCount;
			alpha = 0f;
		}
		
		public override void HandleAddedToStage() {
			base.HandleAddedToStage();
			ListenForUpdate(Update);
		}
		
		public override void HandleRemovedFromStage() {
			RemoveListenForUpdate();
			base.HandleRemovedFromStage();
		}
		
		private void Update() {
			_time = RXMath.Mod(_time + Time.deltaTime, _frameCount * _frameTime + _pauseTime);
			
			int frame = (int)(_time / _frameTime);
			if(frame < _frameCount) {
				SetElementByName(_prefix + (frame + 1));
				alpha = 1f;
			} else {
				alpha = 0f;
			}
		}
	}
}
