/*
 * Page for the coin upgrade. CreateContent builds a vertical spacer holding a caption and a value
 * label, plus an upgrade button, then calls base.CreateContent last because the base positions
 * these and wires the purchase. The price comes from Stats, and each purchase raises
 * coinUpgradesBought and reports a completed progression event to GameAnalytics.
 */
using UnityEngine;

namespace JalneRen
{						
	public class TabCoins : Tab
	{
		public TabCoins(string tabElementName, float tabX, float pageWidth, float pageHeight, Color tabColor) : base(tabElementName, tabX, pageWidth, pageHeight, tabColor)
		{
		}

		public override void CreateContent()
		{
			_infoSpacer = new FSpacer(FSpacerType.Vertical, false);
			_infoSpacer.spacing = Defines.GUI_SPACING * 2.0f;
			_infoSpacer.y = Core.safeAreaBottom * 0.5f;

			_labelText = new NMLabel(Assets.font, TextManager.GetInstance().GetText("COINS"), Defines.textFontSizeTiny);
			_labelText.shouldDestroyOnRemoveFromStage = false;
			_infoSpacer.AddChild(_labelText);

			_labelValue = new NMLabel(Assets.font, "0", Defines.textFontSize);
			_labelValue.shouldDestroyOnRemoveFromStage = false;
			_infoSpacer.AddChild(_labelValue);
			_infoSpacer.UpdatePositions();
			AddChild(_infoSpacer);

			_buttonUpgrade = new ButtonUpgrade(ButtonUpgradeModes.Coins, _tabColor);
			AddChild(_buttonUpgrade);

			base.CreateContent();
		}

		public override long GetPriceForUpgrade()
		{
			return Stats.instance.CalcCurrentCoinUpgradePrice();
		}

		public override void UpgradeBought()
		{
			Stats.instance.coinUpgradesBought += 1;
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "coinUpgrade", Stats.instance.coinUpgradesBought);
		}

		public override void UpdateContents()
		{
			_labelText.text = TextManager.GetInstance().GetText("COINS");
			// With an initial speed of 1.0, 0.1 per upgrade and 3 upgrades bought, (1.0 + 3 × 0.1)
			// × 100 rounds to 130, shown as 130%.
			var percentage = Mathf.RoundToInt((Core.initialCoinSpeed + (Stats.instance.coinUpgradesBought  * Core.additionalCoinSpeedPerUpgrade)) * 100);
			_labelValue.text = string.Format("{0}%", percentage);
			_infoSpacer.UpdatePositions();
			// Both labels are left-aligned four spacings in from the tab's left edge; the upgrade
			// button mirrors this on the right.
			_labelText.x = -this.width * 0.5f + _labelText.width * 0.5f + Defines.GUI_SPACING * 4.0f;
			_labelValue.x = -this.width * 0.5f + _labelValue.width * 0.5f + Defines.GUI_SPACING * 4.0f;
			_buttonUpgrade.UpdateLabels();
			_buttonUpgrade.x = this.width * 0.5f - _buttonUpgrade.width * 0.5f - Defines.GUI_SPACING * 4.0f;
			_buttonShineAnimation.isVisible = _buttonUpgrade.canAffordUpgrade && _enabled;
		}
	}
}
