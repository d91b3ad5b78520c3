/*
 * Page for the fire-power upgrade, built like the other upgrade tabs. Its own labels and button
 * are created before base.CreateContent positions them and attaches the purchase handler. Each
 * purchase raises bulletPowerUpgradesBought and reports it to GameAnalytics.
 */
using UnityEngine;

namespace JalneRen
{						
	public class TabFirePower : Tab
	{
		public TabFirePower(string tabElementName, float tabX, float pageWidth, float pageHeight, Color tabColor) : base(tabElementName, tabX, pageWidth, pageHeight, tabColor)
		{
		}

		public override void CreateContent()
		{
			_infoSpacer = new FSpacer(FSpacerType.Vertical, false);
			_infoSpacer.spacing = Defines.GUI_SPACING * 2.0f;
			_infoSpacer.y = Core.safeAreaBottom * 0.5f;

			_labelText = new NMLabel(Assets.font, TextManager.GetInstance().GetText("FIRE_POWER"), Defines.textFontSizeTiny);
			_labelText.shouldDestroyOnRemoveFromStage = false;
			_infoSpacer.AddChild(_labelText);

			_labelValue = new NMLabel(Assets.font, "0", Defines.textFontSize);
			_labelValue.shouldDestroyOnRemoveFromStage = false;
			_infoSpacer.AddChild(_labelValue);
			_infoSpacer.UpdatePositions();
			AddChild(_infoSpacer);

			_buttonUpgrade = new ButtonUpgrade(ButtonUpgradeModes.Bullet_Power, _tabColor);
			AddChild(_buttonUpgrade);

			base.CreateContent();
		}

		/// <summary>
		/// Asks Stats for the current price, which the base compares with the coin balance at each
		/// release.
		/// </summary>
		public override long GetPriceForUpgrade()
		{
			return Stats.instance.CalcCurrentBulletPowerPrice();
		}

		public override void UpgradeBought()
		{
			Stats.instance.bulletPowerUpgradesBought += 1;
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "bulletPowerUpgrade", Stats.instance.bulletPowerUpgradesBought);
		}
		
		public override void UpdateContents()
		{
			_labelText.text = TextManager.GetInstance().GetText("FIRE_POWER");
			// With an initial power of 1.0, 0.05 per upgrade and 4 bought, (1.0 + 4 × 0.05) × 100
			// = 120, shown as 120%.
			var percentage = Mathf.RoundToInt((Core.initialFirePower + (Stats.instance.bulletPowerUpgradesBought  * Core.additionalFirePowerPerUpgrade)) * 100);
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
