using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// A cannon skin on a square: the real Cannon in preview mode, drawn dark with a lock while
	/// the skin is locked. Unlock shows it in colour and lets the lock pop away.
	/// </summary>
	public class CannonView : FSpacer {
		public string cannonId;
		
		private FSprite _frame;
		private Cannon _cannon;
		private FSprite _lock;
		
		public CannonView(string cannonId) : base(FSpacerType.Vertical, false) {
			this.cannonId = cannonId;
			
			// The frame alone sets the view's size.
			_frame = new FSprite("Blank");
			_frame.width = 200f;
			_frame.height = 200f;
			AddChild(_frame);
			
			_cannon = new Cannon();
			_cannon.scale = 4f;
			AddStaticChild(_cannon);
			ShowCannon();
			
			if(!unlocked) {
				_lock = new FSprite("Lock_Small");
				_lock.y = -_frame.height * 0.3f;
				AddStaticChild(_lock);
			}
			
			UpdatePositions();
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
		
		public bool unlocked {
			get { return CannonData.instance.GetCannonInfo(cannonId).unlocked; }
		}
		
		private void ShowCannon() {
			_cannon.Reset(CannonData.instance.GetCannonInfo(cannonId));
			_cannon.SetToPreviewMode(!unlocked);
		}
		
		public void UpdateColors() {
			_frame.color = Color.Lerp(ThemeManager.instance.dialogColor, ThemeManager.instance.buttonColor, 0.1f);
			
			// The cannon takes the theme's colours itself; this darkens a locked one again.
			_cannon.SetToPreviewMode(!unlocked);
			
			if(_lock != null)
				_lock.color = ThemeManager.instance.dialogTextColor;
		}
		
		public void Unlock() {
			ShowCannon();
			
			if(_lock != null) {
				Go.to(_lock, 0.3f, new TweenConfig().floatProp("scale", 0f).setEaseType(EaseType.BackIn).removeWhenComplete());
				_lock = null;
			}
			
			SoundPlayer.instance.PlaySound("Unlock");
		}
		
		private void Update() {
			// Keeps the skin's own effect (engines, tracks) running.
			_cannon.UpdateEffects();
		}
	}
}
