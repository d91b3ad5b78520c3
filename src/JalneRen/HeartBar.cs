using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// Extra lives held (Stats.heartsBalance), under the coin bar on the tabs stage. A tap while
	/// the menu is open and no dialog is up starts the extra-lives purchase.
	/// </summary>
	public class HeartBar : SlideInBar
	{
		private static HeartBar _instance;

		private FSliceSprite _background;
		private FSprite _heart;
		private NMLabel _label;
		private FButton _button;
		private float _size;
		private long _hearts = -1;

		public HeartBar()
		{
			_background = new FSliceSprite("Shadow", 10f, 10f, 10f, 10f, 10f, 10f);
			AddChild(_background);

			_heart = new FSprite("Heart");
			_size = _heart.height;
			_heart.x = -_size * 0.5f;
			AddChild(_heart);

			_label = new NMLabel(Assets.font, "0", Defines.textFontSize);
			_label.shouldDestroyOnRemoveFromStage = false;
			AddChild(_label);

			_button = new FButton("Empty");
			AddChild(_button);
			_button.SignalRelease += HandleButtonRelease;

			x = Core.guiHalfWidth - Defines.GUI_SPACING * 3f;
			_openY = CoinBar.instance.openBottomY - Defines.GUI_SPACING * 1.5f - _size * 0.5f;
			_closedY = Core.guiHalfHeight + _size * 4f;
			y = _closedY;
			isVisible = false;

			BallBlastMain.stageTabs.AddChild(this);
			ListenForUpdate(Update);
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			UpdateColors();
			UpdateHearts();
		}

		public static HeartBar instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new HeartBar();
				}
				return _instance;
			}
		}

		public void ShowHearts(float speed, float delay)
		{
			SlideIn(speed, delay);
		}

		private void HandleButtonRelease(FButton button)
		{
			if (!isVisible || Menu.instance.menuState != MenuStates.Open || Menu.instance.dialogOpen)
			{
				return;
			}
			Menu.instance.ShowProgressIndicator();
			VoodooSauceManager.instance.StartPurchase(VoodooSauceManager.extraLivesProductId);
		}

		private void UpdateHearts()
		{
			long hearts = Stats.instance.heartsBalance;
			if (hearts == _hearts)
			{
				return;
			}
			// A rise pops the heart.
			if (_hearts >= 0 && hearts > _hearts)
			{
				_heart.scale = 1.5f;
			}
			_hearts = hearts;
			_label.text = _hearts.ToString();

			_label.x = -_size - Defines.GUI_SPACING - _label.width * 0.5f;
			_background.width = _size + Defines.GUI_SPACING * 3f + _label.width;
			_background.height = _size + Defines.GUI_SPACING;
			_background.x = Defines.GUI_SPACING - _background.width * 0.5f;
			_button.sprite.width = _background.width;
			_button.sprite.height = _background.height;
			_button.x = _background.x;
		}

		private void UpdateColors()
		{
			_background.color = ThemeManager.instance.shadowColor;
			_heart.color = Color.red;
			_label.color = ThemeManager.instance.textColor;
		}

		private void Update()
		{
			UpdateSlide();

			UpdateHearts();
			_heart.scale = NMMath.Merge(_heart.scale, 1, 10 * Core.time);
		}
	}
}
