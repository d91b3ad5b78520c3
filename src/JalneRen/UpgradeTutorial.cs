using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// Shown once coins wait for a first upgrade: the screen behind the tabs is darkened and a
	/// finger bobs over the fire-rate upgrade button. The owner removes it after the first
	/// upgrade.
	/// </summary>
	public class UpgradeTutorial : FContainer {
		private FSprite _finger;
		private float _fingerY;
		private float _time;
		
		/// <summary>
		/// upgradeButtonPos is in the tab row's space; the row's pages are 100 + safeAreaBottom
		/// high and rest on the bottom edge of the screen.
		/// </summary>
		public UpgradeTutorial(Vector2 upgradeButtonPos) {
			FSprite cover = new FSprite("Blank");
			cover.width = Core.guiWidth;
			cover.height = Core.guiHeight;
			cover.color = Color.black;
			cover.alpha = 0.5f;
			AddChild(cover);
			
			float pageHeight = 100f + Core.safeAreaBottom;
			float buttonY = upgradeButtonPos.y - Core.guiHalfHeight + pageHeight * 0.5f;
			
			// The finger hangs upside down just above the button.
			_finger = new FSprite("Tutorial_Finger");
			_finger.x = upgradeButtonPos.x;
			_fingerY = buttonY + Defines.GUI_SPACING * 5f + _finger.height * 0.5f;
			_finger.y = _fingerY;
			_finger.rotation = 180f;
			AddChild(_finger);
			
			ListenForUpdate(Update);
		}
		
		private void Update() {
			_time += Time.deltaTime;
			_finger.y = _fingerY + Mathf.Abs(Mathf.Sin(_time * 4f)) * 15f;
		}
	}
}
