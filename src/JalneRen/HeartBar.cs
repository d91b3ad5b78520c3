/*
 * A singleton bar that slides in under the coin bar; each frame it slides, refreshes the heart
 * count from Stats and eases a popped heart back to normal size.
 */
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

		private FSprite _heart;
		private FButton _button;
		private float _size;
		private long _hearts = -1;

		public HeartBar()
		{
			_heart = new FSprite("Heart");
			_heart.color = Color.red;
			_size = _heart.height;
			_heart.x = -_size * 0.5f;
			AddChild(_heart);

			// Invisible button, resized in UpdateHearts to cover the bar's background, so a tap
			// anywhere on the bar counts.
			_button = new FButton("Empty");
			AddChild(_button);
			_button.SignalRelease += HandleButtonRelease;

			// Reading CoinBar.instance creates the coin bar first if needed; the heart's centre
			// sits 15 units plus half its height below the coin bar's lower edge.
			_openY = CoinBar.instance.openBottomY - Defines.GUI_SPACING * 1.5f - _size * 0.5f;
			_closedY = Core.guiHalfHeight + _size * 4f;
			y = _closedY;

			BallBlastMain.stageTabs.AddChild(this);
			ListenForUpdate(Update);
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
			// _hearts starts at -1, so the first call always sets the text and, by the check
			// below, does not pop.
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
			// New text can change the background, so the button follows its size and place.
			SetText(_hearts.ToString(), _size);
			_button.sprite.width = _background.width;
			_button.sprite.height = _background.height;
			_button.x = _background.x;
		}

		private void Update()
		{
			UpdateSlide();

			UpdateHearts();
			_heart.scale = NMMath.Merge(_heart.scale, 1, 10 * Core.time);
		}
	}
}
