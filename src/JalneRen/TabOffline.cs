/*
 * Page for the offline-earnings upgrade, built like the other upgrade tabs. It creates its labels
 * and button before base.CreateContent places them and wires the purchase. Each purchase raises
 * offlineUpgradesBought and sends a GameAnalytics progression event.
 */
using UnityEngine;

namespace JalneRen
{						
	public class TabOffline : Tab
	{
		public TabOffline(string tabElementName, float tabX, float pageWidth, float pageHeight, Color tabColor) : base(tabElementName, tabX, pageWidth, pageHeight, tabColor)
		{
		}

		public override void CreateContent()
		{
			_infoSpacer = new FSpacer(FSpacerType.Vertical, false);
			_infoSpacer.spacing = Defines.GUI_SPACING * 2.0f;
			_infoSpacer.y = Core.safeAreaBottom * 0.5f;

			_labelText = new NMLabel(Assets.font, TextManager.GetInstance().GetText("OFFLINE_EARNINGS"), Defines.textFontSizeTiny);
			_labelText.shouldDestroyOnRemoveFromStage = false;
			_infoSpacer.AddChild(_labelText);

			_labelValue = new NMLabel(Assets.font, "0", Defines.textFontSize);
			_labelValue.shouldDestroyOnRemoveFromStage = false;
			_infoSpacer.AddChild(_labelValue);
			_infoSpacer.UpdatePositions();
			AddChild(_infoSpacer);

			// The Offline mode is passed to the button that the base wires for purchases.
			_buttonUpgrade = new ButtonUpgrade(ButtonUpgradeModes.Offline, _tabColor);
			AddChild(_buttonUpgrade);

			base.CreateContent();
		}

		public override long GetPriceForUpgrade()
		{
			return Stats.instance.CalcCurrentOfflineUpgradePrice();
		}
		
		public override void UpgradeBought()
		{
			Stats.instance.offlineUpgradesBought += 1;
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "offlineUpgrade", Stats.instance.offlineUpgradesBought);
		}

		public override void UpdateContents()
		{
			_labelText.text = TextManager.GetInstance().GetText("OFFLINE_EARNINGS");
			// With an initial rate of 1.0, 0.25 per upgrade and 2 bought, (1.0 + 2 × 0.25) × 100 =
			// 150, shown as 150%.
			var percentage = Mathf.RoundToInt((Core.initialOfflineCoinsPerHour + (Stats.instance.offlineUpgradesBought  * Core.additionalOfflineCoinsPerUpgrade)) * 100);
			_labelValue.text = string.Format("{0}%", percentage);
			_infoSpacer.UpdatePositions();
			_labelText.x = -this.width * 0.5f + _labelText.width * 0.5f + Defines.GUI_SPACING * 4.0f;
			_labelValue.x = -this.width * 0.5f + _labelValue.width * 0.5f + Defines.GUI_SPACING * 4.0f;
			_buttonUpgrade.UpdateLabels();
			_buttonUpgrade.x = this.width * 0.5f - _buttonUpgrade.width * 0.5f - Defines.GUI_SPACING * 4.0f;
			// The shine shows only when the upgrade is affordable and the tab is enabled.
			_buttonShineAnimation.isVisible = _buttonUpgrade.canAffordUpgrade && _enabled;
		}
	}
}
