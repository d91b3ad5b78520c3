using UnityEngine;

namespace JalneRen {
	public enum DialogAnimations {
		SlideDown,
		SlideUp,
		GrowShrink
	}

	/// <summary>
	/// Base of every dialog. Show animates it in from its current place (the place the subclass
	/// set up), Hide animates it out. Opened runs once the show animation has ended, Closed once
	/// the hide animation has ended; Closed raises DialogClosed, whose listener takes the dialog
	/// off its container.
	/// </summary>
	public class Dialog : FContainer {
		public delegate void DialogEventHandler(Dialog dialog);
		public event DialogEventHandler DialogClosed;

		public string dialogId;

		private const float _animationTime = 0.35f;
		private FContainer _updater;
		private bool _hiding;

		public Dialog(string dialogId) {
			this.dialogId = dialogId;
			
			// HandleUpdate is driven by a child node, so subclasses keep ListenForUpdate for
			// their own use.
			_updater = new FContainer();
			AddChild(_updater);
			_updater.ListenForUpdate(HandleUpdate);
		}

		/// <summary>
		/// SlideDown comes in from above, SlideUp from below, GrowShrink grows from nothing.
		/// </summary>
		public void Show(DialogAnimations animation) {
			if(animation == DialogAnimations.GrowShrink) {
				float restScale = scale;
				scale = 0f;
				Go.to(this, _animationTime, new TweenConfig().floatProp("scale", restScale).setEaseType(EaseType.BackOut));
			} else {
				float restY = y;
				y = restY + (animation == DialogAnimations.SlideDown ? Core.guiHeight : -Core.guiHeight);
				Go.to(this, _animationTime, new TweenConfig().floatProp("y", restY).setEaseType(EaseType.BackOut));
			}
			
			Futile.instance.StartDelayedCallback(Opened, _animationTime);
		}

		/// <summary>
		/// SlideUp leaves upwards, SlideDown downwards, GrowShrink shrinks away. A second Hide
		/// while one is running does nothing.
		/// </summary>
		public void Hide(DialogAnimations animation) {
			if(_hiding)
				return;
			_hiding = true;
			
			if(animation == DialogAnimations.GrowShrink) {
				Go.to(this, _animationTime, new TweenConfig().floatProp("scale", 0f).setEaseType(EaseType.BackIn));
			} else {
				float endY = y + (animation == DialogAnimations.SlideUp ? Core.guiHeight : -Core.guiHeight);
				Go.to(this, _animationTime, new TweenConfig().floatProp("y", endY).setEaseType(EaseType.BackIn));
			}
			
			Futile.instance.StartDelayedCallback(Closed, _animationTime);
		}

		public virtual void Opened() {
		}

		public virtual void Closed() {
			if(DialogClosed != null)
				DialogClosed(this);
		}

		/// <summary>
		/// Runs every frame while the dialog is on a stage.
		/// </summary>
		public virtual void HandleUpdate() {
		}
	}
}
