/*
 * Page for the fire-frequency upgrade, built the same way as the other upgrade tabs. CreateContent
 * creates the labels, spacer and button and calls base.CreateContent last so the base can place
 * them and hook up the purchase. Each purchase increments bulletFrequencyUpgradesBought and sends
 * a GameAnalytics progression event.
 */
using UnityEngine;

namespace JalneRen
{						
	public class TabFireFrequency : Tab
	{
		public TabFireFrequency(string tabElementName, float tabX, float pageWidth, float pageHeight, Color tabColor) : base(tabElementName, tabX, pageWidth, pageHeight, tabColor)
		{
		}

		public override void CreateContent()
		{
			_infoSpacer = new FSpacer(FSpacerType.Vertical, false);
			_infoSpacer.spacing = Defines.GUI_SPACING * 2.0f;
			_infoSpacer.y = Core.safeAreaBottom * 0.5f;

			_labelText = new NMLabel(Assets.font, TextManager.GetInstance().GetText("FIRE_FREQUENCE"), Defines.textFontSizeTiny);
			_labelText.shouldDestroyOnRemoveFromStage = false;
			_infoSpacer.AddChild(_labelText);

			_labelValue = new NMLabel(Assets.font, "0m", Defines.textFontSize);
			_labelValue.shouldDestroyOnRemoveFromStage = false;
			_infoSpacer.AddChild(_labelValue);
			_infoSpacer.UpdatePositions();
			AddChild(_infoSpacer);

			_buttonUpgrade = new ButtonUpgrade(ButtonUpgradeModes.Bullet_Frequency, _tabColor);
			AddChild(_buttonUpgrade);

			base.CreateContent();
		}

		public override long GetPriceForUpgrade()
		{
			return Stats.instance.CalcCurrentBulletFrequencePrice();
		}

		public override void UpgradeBought()
		{
			Stats.instance.bulletFrequencyUpgradesBought += 1;
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "bulletFrequencyUpgrade", Stats.instance.bulletFrequencyUpgradesBought);
		}
		
		public override void UpdateContents()
		{
			_labelText.text = TextManager.GetInstance().GetText("FIRE_FREQUENCE");
			// The localized FIRE_FREQUENCE_VALUE text is the format string; it receives bought
			// upgrades plus the initial frequency as its first argument, so 3 bought plus an
			// initial 5 passes 8.
			_labelValue.text = string.Format(TextManager.GetInstance().GetText("FIRE_FREQUENCE_VALUE"), Stats.instance.bulletFrequencyUpgradesBought + Core.initialFireFrequency);
			_infoSpacer.UpdatePositions();
			_labelText.x = -this.width * 0.5f + _labelText.width * 0.5f + Defines.GUI_SPACING * 4.0f;
			_labelValue.x = -this.width * 0.5f + _labelValue.width * 0.5f + Defines.GUI_SPACING * 4.0f;
			_buttonUpgrade.UpdateLabels();
			_buttonUpgrade.x = this.width * 0.5f - _buttonUpgrade.width * 0.5f - Defines.GUI_SPACING * 4.0f;
			// The shine shows only when the upgrade is affordable and the tab is enabled.
			_buttonShineAnimation.isVisible = _buttonUpgrade.canAffordUpgrade && _enabled;
		}

		/// <summary>
		/// Adds nothing to the base behaviour, which tints the menu logo with the tab colour.
		/// </summary>
		public override void TabOpened()
		{
			base.TabOpened();
		}

		public override void TabClosed()
		{
			base.TabClosed();
		}
	}
}
