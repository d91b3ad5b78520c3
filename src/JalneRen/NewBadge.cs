using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// The pulsing dot on a menu button that says something new is waiting behind it.
	/// </summary>
	public class NewBadge : FContainer {
		private FSprite _dot;
		private float _time;
		
		public NewBadge() {
			_dot = new FSprite("Badge_New");
			AddChild(_dot);
			
			UpdateColors();
		}
		
		public override void HandleAddedToStage() {
			base.HandleAddedToStage();
			ListenForUpdate(Update);
		}
		
		public override void HandleRemovedFromStage() {
			RemoveListenForUpdate();
			base.HandleRemovedFromStage();
		}
		
		public void UpdateColors() {
			_dot.color = ThemeManager.instance.newBadgeColor;
		}
		
		private void Update() {
			// The dot pulses; the badge's own scale stays free for the owner's tweens.
			_time += Time.deltaTime;
			_dot.scale = 1f + 0.1f * Mathf.Sin(_time * 6f);
		}
	}
}
