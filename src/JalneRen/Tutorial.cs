using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// The "hold and move" hint under the middle of the screen: a line of text and a finger that
	/// swings from side to side. Destroy ends its update and its theme listening; the owner then
	/// removes it.
	/// </summary>
	public class Tutorial : FContainer {
		private NMLabel _label;
		private FSprite _finger;
		private float _time;
		
		public Tutorial() {
			_label = new NMLabel(Assets.font, TextManager.GetInstance().GetText("TUTORIAL"), Defines.textFontSize, -1, -1);
			_label.y = -Core.guiHalfHeight * 0.3f;
			AddChild(_label);
			
			_finger = new FSprite("Tutorial_Finger");
			_finger.y = _label.y - _label.height - _finger.height * 0.5f - Defines.GUI_SPACING * 2f;
			AddChild(_finger);
			
			UpdateColors();
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			
			ListenForUpdate(Update);
		}
		
		public float width {
			get { return Mathf.Max(_label.width, _finger.width + 160f); }
		}
		
		public void Destroy() {
			ThemeManager.instance.ThemeSwitched -= UpdateColors;
			RemoveListenForUpdate();
		}
		
		private void UpdateColors() {
			_label.color = ThemeManager.instance.tapToStartColor;
			_finger.color = ThemeManager.instance.tapToStartColor;
		}
		
		private void Update() {
			_time += Time.deltaTime;
			_finger.x = Mathf.Sin(_time * 2f) * 80f;
		}
	}
}
