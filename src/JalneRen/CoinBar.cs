using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// Coin balance in the top right corner, on the tabs stage so MoveToFront lifts it over tabs and
	/// dialogs. Collected coins are credited at once and fly to the coin icon
	/// (Core.coinCollectX/Y); while autoUpdateBalance is off the shown balance only grows as they
	/// land, otherwise it follows Stats every frame.
	/// </summary>
	public class CoinBar : SlideInBar
	{
		private class FlyingCoin
		{
			public CoinSprite sprite;
			public Vector2 start;
			public float startScale;
			public float progress;
			public float speed;
			public int value;
		}

		private static CoinBar _instance;

		public bool autoUpdateBalance = true;

		private CoinSprite _icon;
		private float _iconScale = 0.5f;
		private float _iconSize;
		private long _balance = -1;
		private List<FlyingCoin> _flyingCoins = new List<FlyingCoin>();

		public CoinBar()
		{
			_icon = new CoinSprite();
			_icon.coinValue = 1;
			_icon.scale = _iconScale;
			_iconSize = _icon.width * _iconScale;
			_icon.x = -_iconSize * 0.5f;
			AddChild(_icon);

			_openY = Core.guiHalfHeight - Core.safeAreaTop - Defines.GUI_SPACING * 2f - _iconSize;
			_closedY = Core.guiHalfHeight + _iconSize * 2f;
			y = _closedY;

			Core.coinCollectX = x + _icon.x;
			Core.coinCollectY = _openY;

			BallBlastMain.stageTabs.AddChild(this);
			ListenForUpdate(Update);
			UpdateBalance(Stats.instance.coinsBalance);
		}

		public static CoinBar instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new CoinBar();
				}
				return _instance;
			}
		}

		public void ShowCoin(float speed, float delay)
		{
			SlideIn(speed, delay);
		}

		/// <summary>
		/// Credits the coin and sends a copy of it from where it was picked up to the icon, taking
		/// 1/speed seconds. Off stage or at a huge speed it lands at once.
		/// </summary>
		public void CoinCollected(Coin coin, float speed)
		{
			int value = coin.coinValue;
			Stats.instance.coinsBalance += value;
			Stats.instance.coinsCollectedGame += value;
			Stats.instance.coinsCollectedTotal += value;

			if (speed >= 1000 || coin.container == null || !isOnStage || !isVisible)
			{
				CoinLanded(value);
				return;
			}

			FlyingCoin flyingCoin = new FlyingCoin();
			flyingCoin.sprite = new CoinSprite();
			flyingCoin.sprite.coinValue = value;
			flyingCoin.start = coin.container.LocalToOther(coin.GetPosition(), this);
			flyingCoin.startScale = 0.25f * Core.gameScale * Core.guiScaleInv;
			flyingCoin.speed = speed;
			flyingCoin.value = value;
			flyingCoin.sprite.SetPosition(flyingCoin.start);
			flyingCoin.sprite.scale = flyingCoin.startScale;
			AddChild(flyingCoin.sprite);
			_flyingCoins.Add(flyingCoin);
		}

		private void CoinLanded(int value)
		{
			if (!autoUpdateBalance)
			{
				UpdateBalance(_balance + value);
			}
			_icon.scale = _iconScale * 1.3f;
		}

		private void UpdateBalance(long balance)
		{
			if (balance == _balance)
			{
				return;
			}
			_balance = balance;
			SetText(_balance.ToSimpleK(), _iconSize);
		}

		private void Update()
		{
			UpdateSlide();

			if (autoUpdateBalance)
			{
				UpdateBalance(Stats.instance.coinsBalance);
			}

			_icon.scale = NMMath.Merge(_icon.scale, _iconScale, 10 * Core.time);

			Vector2 target = _icon.GetPosition();
			for (int i = _flyingCoins.Count - 1; i >= 0; i--)
			{
				FlyingCoin flyingCoin = _flyingCoins[i];
				flyingCoin.progress = Mathf.Min(1, flyingCoin.progress + Core.time * flyingCoin.speed);
				float t = NMMath.EaseInSine(flyingCoin.progress);
				flyingCoin.sprite.x = NMMath.Lerp(flyingCoin.start.x, target.x, t);
				flyingCoin.sprite.y = NMMath.Lerp(flyingCoin.start.y, target.y, t);
				flyingCoin.sprite.scale = NMMath.Lerp(flyingCoin.startScale, _iconScale, t);

				if (flyingCoin.progress >= 1)
				{
					flyingCoin.sprite.RemoveFromContainer();
					_flyingCoins.RemoveAt(i);
					CoinLanded(flyingCoin.value);
				}
			}
		}

		/// <summary>
		/// Lower edge of the bar once shown; the heart bar sits under it.
		/// </summary>
		public float openBottomY
		{
			get { return _openY - _background.height * 0.5f; }
		}
	}
}
