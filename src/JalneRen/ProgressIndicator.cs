using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// A darkened screen with a turning spinner while the store works. It starts fully transparent;
	/// the owner fades it in and out.
	/// </summary>
	public class ProgressIndicator : FContainer {
		private FSprite _spinner;
		
		public ProgressIndicator() {
			FSprite cover = new FSprite("Blank");
			cover.width = Core.guiWidth;
			cover.height = Core.guiHeight;
			cover.color = Color.black;
			cover.alpha = 0.5f;
			AddChild(cover);
			
			_spinner = new FSprite("Progress_Spinner");
			_spinner.color = ThemeManager.instance.textColor;
			AddChild(_spinner);
			
			alpha = 0f;
			ListenForUpdate(Update);
		}
		
		private void Update() {
			_spinner.rotation += 360f * Time.deltaTime;
		}
	}
}
