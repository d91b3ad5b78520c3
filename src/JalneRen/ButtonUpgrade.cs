using UnityEngine;

namespace JalneRen {
	public enum ButtonUpgradeModes {
		Bullet_Frequency,
		Bullet_Power,
		Coins,
		Offline,
		Buy_Cannon
	}

	/// <summary>
	/// Buy button that shows the current price of its upgrade with a coin, or a video badge and
	/// "free" while that upgrade is offered for a video. canAffordUpgrade tells whether a press may
	/// buy: the coins cover the price and there is something left to buy. A button that cannot buy
	/// is greyed. The owner handles the press and calls UpdateLabels afterwards.
	/// </summary>
	public class ButtonUpgrade : NMButton {
		public bool canAffordUpgrade;
		
		private ButtonUpgradeModes _mode;
		private Color _color;
		private Coin _coin;
		
		public ButtonUpgrade(ButtonUpgradeModes mode, Color color) : base("Button") {
			_mode = mode;
			_color = color;
			
			content = new FSpacer(FSpacerType.Horizontal, false);
			content.spacing = Defines.GUI_SPACING;
			content.y = Defines.buttonTextOffset.y;
			AddChild(content);
			
			_coin = new Coin(0.25f);
			_coin.scale = 1.5f;
			content.AddChild(_coin);
			
			badge = new FSprite("Watch");
			content.AddChild(badge);
			
			label = new NMLabel(Assets.font, "0", Defines.buttonFontSize, -1, -1);
			label.shouldDestroyOnRemoveFromStage = false;
			content.AddChild(label);
			
			UpdateLabels();
		}
		
		public float width {
			get { return _sprite.width; }
		}
		
		private long price {
			get {
				switch(_mode) {
				case ButtonUpgradeModes.Bullet_Frequency:
					return Stats.instance.CalcCurrentBulletFrequencePrice();
				case ButtonUpgradeModes.Bullet_Power:
					return Stats.instance.CalcCurrentBulletPowerPrice();
				case ButtonUpgradeModes.Coins:
					return Stats.instance.CalcCurrentCoinUpgradePrice();
				case ButtonUpgradeModes.Offline:
					return Stats.instance.CalcCurrentOfflineUpgradePrice();
				default:
					return Stats.instance.CalcCurrentCannonPrice();
				}
			}
		}
		
		public void UpdateLabels() {
			long currentPrice = price;
			
			bool soldOut = (_mode == ButtonUpgradeModes.Bullet_Frequency && Stats.instance.bulletFrequencyUpgradesBought >= Core.maxBulletFrequencyUpgrades)
				|| (_mode == ButtonUpgradeModes.Buy_Cannon && CannonData.instance.CountCannonsLeftToUnlock() <= 0);
			canAffordUpgrade = !soldOut && currentPrice <= Stats.instance.coinsBalance;
			
			bool free = currentPrice == 0L;
			_coin.isVisible = !free && !soldOut;
			badge.isVisible = free && !soldOut;
			
			if(soldOut) {
				label.text = TextManager.GetInstance().GetText("MAX");
			} else if(free) {
				label.text = TextManager.GetInstance().GetText("FREE");
			} else {
				label.text = currentPrice.ToSimpleK();
			}
			
			content.UpdatePositions();
			UpdateWidth(content.width);
			
			Color color = canAffordUpgrade ? _color : Color.Lerp(_color, Color.gray, 0.85f);
			SetColors(color, color);
			SetTextColor(ThemeManager.instance.buttonTextColor);
		}
	}
}
