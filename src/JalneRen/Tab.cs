/*
 * Base for a menu page with a clickable tab above it. The constructor builds the page and tab
 * sprites and routes the tab button's release to TabButtonPressed, which refreshes the page,
 * brings it to the front and raises TabPressed. A subclass's CreateContent must create
 * _infoSpacer, _labelText, _labelValue and _buttonUpgrade and then call base.CreateContent, which
 * positions them and attaches the purchase handler. A purchase takes its price from
 * GetPriceForUpgrade, and a zero price goes through a rewarded video when one is available.
 * UpgradeDone then calls UpgradeBought, charges _price and refreshes the menu and game.
 */
using UnityEngine;

namespace JalneRen
{						
	public class Tab : FSpacer
	{
		public delegate void TabEventHandler(Tab tab);
		public event TabEventHandler TabPressed;

		private FSprite _tabBackground;
		private FSprite _tab;
		private FSprite _badge;
		private FSprite _background;
		protected ButtonShineAnimation _buttonShineAnimation;
		private FButton _pageButton;
		protected FButton _tabButton;
		protected FSpacer _infoSpacer;
		protected NMLabel _labelText;
		protected NMLabel _labelValue;
		protected ButtonUpgrade _buttonUpgrade;
		protected Color _tabColor;
		/// <summary>
		/// Stored when the upgrade button is released and read later by UpgradeDone, which may run
		/// from the video callback.
		/// </summary>
		protected long _price;
		protected bool _enabled = true;

		ParticleSystems _particleSystem; 
		private double _lastUpgradeTime;
		private int _upgradeCombo;

		public Tab(string tabElementName, float tabX, float pageWidth, float pageHeight, Color tabColor) : base(FSpacerType.Horizontal, false)
		{
			_tabColor = tabColor;

			_background = new FSprite("Blank");
			_background.width = pageWidth;
			_background.height = pageHeight;
			_background.color = tabColor;
			this.AddChild(_background);
			// Only the page background goes in through AddChild before this layout pass; every
			// later sprite is added with AddStaticChild and given its position explicitly.
			UpdatePositions();

			var pageBackground = new FSprite("Blank");
			pageBackground.y = -5f;
			pageBackground.width = pageWidth;
			pageBackground.height = pageHeight;
			pageBackground.color = Color.Lerp(tabColor, Color.white, 0.75f);
			this.AddStaticChild(pageBackground);

			_pageButton = new FButton("Empty");
			_pageButton.sprite.width = _background.width;
			_pageButton.sprite.height = _background.height;
			_pageButton.x = _background.x;
			_pageButton.y = _background.y;
			this.AddStaticChild(_pageButton);

			_tab = new FSprite("Tab");
			_tab.color = tabColor;
			// With a tab 100 wide and tabX 0, the tab sits at x 55 and the darker copy below at x
			// 50, so the copy shows 5 units to the left behind it.
			_tab.x = tabX + _tab.width * 0.5f + 5;
			// Half the page height plus half the tab height puts the tab's lower edge on the
			// page's upper edge, for centred sprites.
			_tab.y = pageHeight * 0.5f + _tab.height * 0.5f;
			this.AddStaticChild(_tab);

			_tabBackground = new FSprite("Tab");
			_tabBackground.color = Color.Lerp(tabColor, Color.black, 0.25f);
			_tabBackground.x = tabX + _tab.width * 0.5f;
			_tabBackground.y = pageHeight * 0.5f + _tab.height * 0.5f;
			this.AddStaticChild(_tabBackground);
			_tabBackground.MoveToBack();

			_badge = new FSprite(tabElementName);
			_badge.x = _tab.x;
			_badge.y = _tab.y;
			_badge.color = ThemeManager.instance.textColor;
			this.AddStaticChild(_badge);

			_buttonShineAnimation = new ButtonShineAnimation("Tab_Shine_", 8);
			this.AddStaticChild(_buttonShineAnimation);
			_buttonShineAnimation.x = _tab.x;
			_buttonShineAnimation.y = _tab.y;

			_tabButton = new FButton("Empty");
			_tabButton.sprite.width = _tab.width;
			_tabButton.sprite.height = _tab.height;
			_tabButton.x = _tab.x;
			_tabButton.y = _tab.y;
			this.AddStaticChild(_tabButton);

			_particleSystem = new ParticleSystems(16, 16);

			_tabButton.SignalRelease += TabButtonPressed;

			UpdateColors();
			ThemeManager.instance.ThemeSwitched += UpdateColors;
		}

		public void UpdateColors()
		{
			// Labels exist only after a subclass's CreateContent, so calls from the constructor
			// and from theme switches before then do nothing; _labelValue is assumed to be created
			// together with _labelText.
			if (_labelText != null)
			{
				_labelText.color = ThemeManager.instance.buttonTextColor;
				_labelValue.color = ThemeManager.instance.buttonTextColor;
			}
		}

		public void AddParticleBlast(float xPos, float yPos)
		{
			var blastEmitter = _particleSystem.AddParticleEmitter("Particles/Sparkle", this);
			Effects.InitEmitter_Medal_Star_Blast(blastEmitter, new Vector2(xPos, yPos), 25);
		}

		public override void HandleAddedToStage()
		{
			base.HandleAddedToStage();
			ListenForUpdate(Update);
		}

		public override void HandleRemovedFromStage()
		{
			RemoveListenForUpdate();
			base.HandleRemovedFromStage();
		}

		/// <summary>
		/// Requires _infoSpacer and _buttonUpgrade to be set first; each call attaches another
		/// release handler, so it runs once per tab.
		/// </summary>
		public virtual void CreateContent()
		{
			_infoSpacer.y = _background.height * 0.5f - _infoSpacer.height * 0.5f - Defines.GUI_SPACING * 3.0f;
			_buttonUpgrade.y = _background.height * 0.5f - _infoSpacer.height * 0.5f - Defines.GUI_SPACING * 3.0f;
			UpdateColors();

			_buttonUpgrade.SignalRelease += (button) =>
			{
				_price = GetPriceForUpgrade();
				// The price is recomputed at release and must be both affordable according to the
				// button and covered by the coin balance.
				if (_buttonUpgrade.canAffordUpgrade && Stats.instance.coinsBalance >= _price)
				{
					SoundPlayer.instance.PlaySound("Button");

					// Example: after a pause, five quick releases give combos 0 to 4; a sixth
					// gives combo 5 and pitch 1.15, and from combo 10 on the pitch stays 1.3.
					if ((Time.timeSinceLevelLoad - _lastUpgradeTime) < 0.25f)
					{
						_upgradeCombo++;
					}
					else
					{
						_upgradeCombo = 0;
					}
					_lastUpgradeTime = Time.timeSinceLevelLoad;

					// pitch rises from 1.0 to 1.3 over the first 10 combo hits
					float combo_pitch = NMMath.Lerp(1.0f, 1.3f, Mathf.Clamp01(_upgradeCombo / 10f));

					SoundPlayer.instance.PlaySound("Upgrade", combo_pitch, 1.0f);

					if (_price == 0L)
					{
						// The free upgrade is cleared before the video is shown, so a video that
						// is not watched still uses it up.
						Stats.instance.currentFreeUpgradeAvailable = 0;

						if (VoodooSauce.IsRewardedVideoAvailable())
						{
							VoodooSauce.ShowRewardedVideo(RewardedVideoComplete);
						}
						else
						{
							UpgradeDone();
						}
					}
					else
					{
						UpgradeDone();
					}
				}
			};
		}

		private void RewardedVideoComplete(bool videoWatched)
		{
			if (videoWatched)
			{
				UpgradeDone();
			}
			else
			{
				// Not watched: nothing is bought or charged, and only the labels and tab unlocks
				// are refreshed.
				Debug.Log("!!!");
				_buttonUpgrade.UpdateLabels();
				Menu.instance.CheckTabUnlocks();
				Menu.instance.UpdateLabels();
			}
		}

		private void UpgradeDone()
		{
			// UpgradeBought runs first, so the counter the subclass increments is already raised
			// when fire stats, labels and unlocks are refreshed below.
			UpgradeBought();

			Stats.instance.coinsBalance -= _price;
			if (_price == 0L)
			{
				Stats.instance.playTimeWithNoFreeUpgrade = 0.0f;
			}
			Stats.instance.Save();

			// The labels sit inside _infoSpacer, so the spacer's offset is added to place the
			// blast on the value label in this tab's space.
			this.AddParticleBlast(_infoSpacer.x + _labelValue.x, _infoSpacer.y + _labelValue.y);
			Core.UpdateFireStatsNormal();
			_buttonUpgrade.UpdateLabels();
			Menu.instance.CheckTabUnlocks();
			Menu.instance.UpdateLabels();
			Menu.instance.UpdateProgress();
			BallBlastGame.instance.CheckForNewThemeUnlock();
		}

		public virtual void UpdateContents()
		{
		}

		public virtual long GetPriceForUpgrade()
		{
			return 0L;
		}

		public virtual void UpgradeBought()
		{
		}

		public virtual void TabOpened()
		{
			Menu.instance.SetLogoColor(_tab.color);
		}

		public virtual void TabClosed()
		{
		}

		public bool enabled
		{
			get
			{
				return _enabled;
			}
		}

		/// <summary>
		/// Disabled tabs turn grey with a nearly invisible badge, and TabButtonPressed ignores
		/// them.
		/// </summary>
		public void SetEnabled(bool enabled)
		{
			_enabled = enabled;
			if (_enabled)
			{
				_tab.color = _tabColor;
				_tabBackground.color = Color.Lerp(_tabColor, Color.black, 0.25f);
				_badge.alpha = 1.0f;
			}
			else
			{
				_tab.color = Color.grey;
				_tabBackground.color = Color.Lerp(Color.grey, Color.black, 0.25f);
				_badge.alpha = 0.05f;
			}
		}
		
		public void Update()
		{
			_particleSystem.Update(Core.time);
		}

		/// <summary>
		/// The button argument is not read, which lets TabManager.SwitchToTab pass null; the sound
		/// plays only when something listens to TabPressed.
		/// </summary>
		public void TabButtonPressed(FButton button)
		{
			if (_enabled)
			{
				UpdateContents();
				this.MoveToFront();
				TabOpened();

				if (TabPressed != null)
				{
					SoundPlayer.instance.PlaySound("Button");
					TabPressed.Invoke(this);
				}
			}
		}

		public float tabX
		{
			get
			{
				return _tab.x;
			}
		}

		public float tabWidth
		{
			get
			{
				return _tab.width;
			}
		}

		public float tabHeight
		{
			get
			{
				return _tab.height;
			}
		}

		public Vector2 upgradeButtonPos
		{
			get
			{
				return new Vector2(_buttonUpgrade.x + this.x, _buttonUpgrade.y + this.y);
			}
		}
	}
}
