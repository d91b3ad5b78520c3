using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// A small picture of a theme in its own colours: sky, ground and a ball, dimmed while the
	/// theme is locked. With showLock a locked theme also shows a lock.
	/// </summary>
	public class ThemeView : FSpacer {
		public string themeId;
		
		private FSprite _sky;
		private FSprite _ground;
		private FSprite _ball;
		private FSprite _lock;
		
		public ThemeView(string themeId, bool showLock) : base(FSpacerType.Vertical, false) {
			this.themeId = themeId;
			ThemeInfo info = ThemeData.instance.GetThemeInfo(themeId);
			
			// The sky alone sets the view's size; the rest is placed on it.
			_sky = new FSprite("Blank");
			_sky.width = 180f;
			_sky.height = 260f;
			AddChild(_sky);
			
			_ground = new FSprite(info.backgroundBottomElement);
			_ground.width = _sky.width;
			_ground.height = _sky.height * 0.3f;
			_ground.y = -_sky.height * 0.35f;
			AddStaticChild(_ground);
			
			_ball = new FSprite(info.ballElement);
			_ball.width = 70f;
			_ball.height = 70f;
			_ball.y = 20f;
			AddStaticChild(_ball);
			
			if(showLock && !info.unlocked) {
				_lock = new FSprite("Lock_Small");
				AddStaticChild(_lock);
			}
			
			UpdatePositions();
			UpdateColors();
		}
		
		public bool unlocked {
			get { return ThemeData.instance.GetThemeInfo(themeId).unlocked; }
		}
		
		public void UpdateColors() {
			Theme theme = ThemeManager.instance.GetTheme(themeId);
			float dim = unlocked ? 0f : 0.5f;
			
			_sky.color = Color.Lerp(theme.backgroundColor, Color.black, dim);
			_ground.color = Color.Lerp(theme.backgroundBottomColor, Color.black, dim);
			_ball.color = Color.Lerp(theme.ballColor1, Color.black, dim);
			
			if(_lock != null)
				_lock.color = ThemeManager.instance.dialogTextColor;
		}
	}
}
