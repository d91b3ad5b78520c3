/*
 * Builds and runs the game's main menu: a tilted logo with a record and level readout, a tutorial,
 * a top button bar, and a row of four upgrade tabs placed on a separate stage. The constructor
 * lays out every node and stores open and closed positions for the logo, the button bar and the
 * tabs. It then subscribes to theme, stats and purchase events. Open and Close tween those parts
 * between their stored positions and set menuState to Opening or Closing. Update runs every frame:
 * it finishes that state after 0.3 seconds, hides the nodes when closing ends, and refreshes
 * labels when events have raised a dirty flag. The menu is reached through a lazily created
 * singleton.
 */
using UnityEngine;
using JsonFx.Json;

namespace JalneRen
{
	public class Menu : FContainer
	{
		// Singleton instance
		private static Menu _instance;
		
		// Child nodes
		private FContainer _logoContainer;
		private FSliceSprite _logoBackground;
		private FSprite _logoShadow;
		private FSprite _logo;
		/// <summary>
		/// The logo container's resting position on screen, and the position above the top edge
		/// that it slides to and from.
		/// </summary>
		private float _logoOpenY;
		private float _logoCloseY;
		
		private FSpacer _statContainer;
		
		private FSpacer _recordSpacer;
		private FSprite _recordBadge;
		private FLabel _recordLabel;
		
		private FSpacer _levelSpacer;
		private NMLabel _levelLabel;
		
		/// <summary>
		/// Accumulates frame time and feeds the ping-pong in Update that alternates between the
		/// record readout and the level readout.
		/// </summary>
		private float _statsProgress;
		
		private TabManager _tabManager;
		private FSpacer _tabSpacer;
		private Tab _tabFireFrequency;
		private Tab _tabFirePower;
		private Tab _tabCoins;
		private Tab _tabOffline;
		/// <summary>
		/// The tab row's open and closed y; the closed y sits below the open y by the extra space
		/// plus one tab height.
		/// </summary>
		private float _tabsOpenY;
		private float _tabsClosedY;
		/// <summary>
		/// Opening and Closing last until _progress passes 0.3 seconds in Update, which then sets
		/// Open or Closed.
		/// </summary>
		public MenuStates menuState;
		private float _progress;
		
		private Tutorial _tutorial;
		
		private ButtonBar _buttonBar;
		private float _buttonBarOpenY;
		private float _buttonBarCloseY;
		
		// Upgrade tutorial
		private UpgradeTutorial _upgradeTutorial;
		
		// Progress indicator
		private ProgressIndicator _progressIndicator;
		/// <summary>
		/// Set by events, UpdateColors and UpdateLanguage; Update calls UpdateLabels once and
		/// clears it, so several changes in one frame cause a single refresh.
		/// </summary>
		private bool _labelsAreDirty;
		
		// Dialogs
		public bool dialogOpen = false;
		
		// Last coin balance the tabs were updated for
		private long _lastCheckedCoinBalance = -1L;
		
		// Constructor
		public Menu ()
		{
			// Logo
			_logoContainer = new FContainer();
			
			_logoShadow = new FSprite("Logo");
			_logoShadow.color = ThemeManager.instance.shadowColor;
			// Offsetting the shadow 3 right and 3 down makes it show as a drop shadow under the
			// logo, which is added after it and so draws on top.
			_logoShadow.x = 3;
			_logoShadow.y = -3;
			// Rotating the container tilts the logo, shadow, stats and background together by -10
			// degrees.
			_logoContainer.rotation = -10;
			_logoContainer.AddChild(_logoShadow);
			
			_logo = new FSprite("Logo");
			_logoContainer.AddChild(_logo);
			
			// Stats
			_statContainer = new FSpacer(FSpacerType.Horizontal, false);
			
			// Record
			_recordSpacer = new FSpacer(FSpacerType.Horizontal, false);
			_recordSpacer.marginTop = Defines.GUI_SPACING;
			_recordSpacer.spacing = Defines.GUI_SPACING;
			
			_recordBadge = new FSprite("Crown");
			_recordSpacer.AddChild(_recordBadge);
			
			_recordLabel = new FLabel("Font_Big", "0");
			_recordLabel.y = -3;
			_recordSpacer.AddChild(_recordLabel);
			
			_recordSpacer.UpdatePositions();
			_statContainer.AddChild(_recordSpacer);
			
			_statContainer.UpdatePositions();
			_logoContainer.AddChild(_statContainer);
			_statContainer.x = 0;
			// Places the stats row under the logo: half the logo height, half the record row
			// height and one spacing below the container centre.
			_statContainer.y = -_logo.height * 0.5f - _recordSpacer.halfHeight - Defines.GUI_SPACING;
			
			// Level
			_levelSpacer = new FSpacer(FSpacerType.Horizontal, false);
			
			_levelLabel = new NMLabel (Assets.font, "Level 1", Defines.textFontSize, -1, -1);
			_levelSpacer.AddChild(_levelLabel);
			// The level label shares the stats row with the record; Update fades between the two
			// instead of showing both.
			_statContainer.AddChild(_levelSpacer);
			
			// Background
			_logoBackground = new FSliceSprite("Shadow", 0.0f, 0.0f, 10f, 10, 10, 10);
			_logoBackground.width = 240;
			_logoBackground.height = 90;
			_logoBackground.y = 0;
			_logoBackground.alpha = 0;
			_logoContainer.AddChild(_logoBackground);
			// Sends the translucent background behind the logo and stats that were added before
			// it.
			_logoBackground.MoveToBack();
			
			AddChild(_logoContainer);
			// The open y is 55% of the GUI half-height above centre. The closed y is the
			// half-height plus one logo height, which puts the logo fully off the top.
			_logoContainer.y = Core.guiHalfHeight * 0.55f;
			_logoOpenY = _logoContainer.y;
			_logoCloseY = Core.guiHalfHeight + _logo.height;
			
			// Tutorial
			CreateTutorial();
			
			// Button Bar
			CreateButtonBar();
			
			// Tabs
			CreateTabs();
			
			// Update colors
			UpdateColors();
			
			// Register event listeners
			ThemeManager.instance.ThemeSwitched += new ThemeManager.ThemeManagerEventHandler(UpdateColors);
			// UpdateColors, called just above, returns early because the menu is not on stage yet;
			// Open repeats the call later.
			ListenForUpdate(Update);
			
			// Stats changes only mark the labels dirty; the text is rebuilt in the next Update.
			Stats.instance.StatsUpdated +=  delegate() {
				_labelsAreDirty  = true;
			};
			
			VoodooSauceManager.instance.PurchaseEnded +=  delegate(string productId) {
				
				// After any purchase ends, premium status removes the purchase buttons, and the
				// extra-lives product refills 5 hearts with a burst. The progress indicator shown
				// by the No ads button is hidden in every case.
				if (VoodooSauce.IsPremium())
				{
					_buttonBar.RemovePurchaseButtons();
				}
				
				if (productId == VoodooSauceManager.extraLivesProductId) {
					HeartBar.instance.ShowHearts(5, 0);
					BallBlastGame.instance.CreateHeartsBurst();
				}
				
				HideProgressIndicator();
				
			};
			
			// Failure takes the same button and indicator steps but grants nothing.
			VoodooSauceManager.instance.PurchaseFailed +=  delegate(string productId) {
				
				if (VoodooSauce.IsPremium())
				{
					_buttonBar.RemovePurchaseButtons();
				}
				
				HideProgressIndicator();
				
			};
			
			// If the store fails to initialise, the purchase buttons are removed whatever the
			// premium status.
			VoodooSauceManager.instance.InitializeFailure +=  delegate(string productId) {
				_buttonBar.RemovePurchaseButtons();
			};
		}
		
		// Redraw
		override public void Redraw (bool shouldForceDirty, bool shouldUpdateDepth)
		{
			base.Redraw(shouldForceDirty, shouldUpdateDepth);
		}
		
		// Create tabs
		private void CreateTabs()
		{
			// Calculate y pos
			float extraSpace = 100 + Core.safeAreaBottom;
			
			// Tab spacer
			_tabSpacer = new FSpacer(FSpacerType.Horizontal, false);
			
			// Create tabs
			_tabFireFrequency = new TabFireFrequency("Button_Speed", -Core.guiHalfWidth + Defines.GUI_SPACING, Core.guiWidth, extraSpace, RXColor.GetColorFromHex(0xFF5A00));
			_tabFireFrequency.CreateContent();
			_tabSpacer.AddChild(_tabFireFrequency);
			
			// Each tab starts at the previous tab's tabX plus half its tabWidth, so the four tab
			// buttons chain rightward from one spacing inside the left edge.
			_tabFirePower = new TabFirePower("Button_Power", _tabFireFrequency.tabX + (_tabFireFrequency.tabWidth * 0.5f), Core.guiWidth, extraSpace, RXColor.GetColorFromHex(0xCA07E8));
			_tabFirePower.CreateContent();
			// Only the first tab starts enabled; CheckTabUnlocks enables the others as upgrades
			// are bought.
			_tabFirePower.SetEnabled(false);
			_tabSpacer.AddChild(_tabFirePower);
			
			_tabCoins = new TabCoins("Button_Coins", _tabFirePower.tabX + (_tabFirePower.tabWidth * 0.5f), Core.guiWidth, extraSpace, RXColor.GetColorFromHex(0x097AFF));
			_tabCoins.CreateContent();
			_tabCoins.SetEnabled(false);
			_tabSpacer.AddChild(_tabCoins);
			
			_tabOffline = new TabOffline("Button_Offline", _tabCoins.tabX + (_tabCoins.tabWidth * 0.5f), Core.guiWidth, extraSpace, RXColor.GetColorFromHex(0xFFDC03));
			_tabOffline.CreateContent();
			_tabOffline.SetEnabled(false);
			_tabSpacer.AddChild(_tabOffline);
			
			// Add to tab manager
			_tabManager = new TabManager();
			_tabManager.AddTab(_tabFireFrequency);
			_tabManager.AddTab(_tabFirePower);
			_tabManager.AddTab(_tabCoins);
			_tabManager.AddTab(_tabOffline);
			// The logo takes the first tab's color, since that tab is the one active at start.
			SetLogoColor(RXColor.GetColorFromHex(0xFF5A00));
			
			_tabFireFrequency.MoveToFront();
			
			// Calculate y
			_tabSpacer.y = -Core.guiHalfHeight + (_tabFireFrequency.height * 0.5f);
			// At the open y, the first tab's full height sits from the bottom edge upward.
			_tabsOpenY = _tabSpacer.y;
			// The closed y drops the row by the extra space (100 plus the bottom safe area) and
			// one tab height.
			_tabsClosedY = _tabSpacer.y - extraSpace - _tabFireFrequency.tabHeight;
		}
		
		private void CreateButtonBar ()
		{
			_buttonBar = new ButtonBar();
			AddChild(_buttonBar);
			// The x value puts the bar half a button height plus one spacing in from the left
			// edge.
			_buttonBar.x = -Core.guiHalfWidth + (_buttonBar.buttonHeight * 0.5f) + Defines.GUI_SPACING;
			// The y value places the bar below the top safe area with two spacings of margin; the
			// closed y is one button height above the top edge.
			_buttonBar.y = Core.guiHalfHeight - (_buttonBar.buttonHeight * 0.5f) - Core.safeAreaTop - (Defines.GUI_SPACING * 2.0f);
			_buttonBarOpenY = _buttonBar.y;
			_buttonBarCloseY = Core.guiHalfHeight + _buttonBar.buttonHeight;
			
			// Themes
			if (_buttonBar.themesButton != null) {
				_buttonBar.themesButton.SignalPress += delegate(FButton button) {

					// Open themes dialogs
					Dialog dialog = new DialogThemes();
					dialog.Show(DialogAnimations.SlideDown);
					// Dialogs go on the tabs stage. The coin bar and heart bar are then brought to
					// the front so they stay visible over the dialog.
					BallBlastMain.stageTabs.AddChild(dialog);
					dialogOpen = true;
				
					// Move UI up
					CoinBar.instance.MoveToFront();
					HeartBar.instance.MoveToFront();				
				
					// On close, the handler clears dialogOpen, detaches the dialog and refreshes
					// the new-themes badge.
					dialog.DialogClosed +=  delegate(Dialog d) {
												dialogOpen = false;
												d.RemoveFromContainer();
												_buttonBar.UpdateNewThemesBadge();
											};		

				};
			}
			
			
			// Cannons
			if (_buttonBar.cannonsButton != null) {
				_buttonBar.cannonsButton.SignalPress += delegate(FButton button) {

					// Open cannons dialog
					Dialog dialog = new DialogCannons();
					dialog.Show(DialogAnimations.SlideDown);
					BallBlastMain.stageTabs.AddChild(dialog);
					dialogOpen = true;
				
					// Move UI up
					CoinBar.instance.MoveToFront();
					HeartBar.instance.MoveToFront();				
				
					dialog.DialogClosed +=  delegate(Dialog d) {
						dialogOpen = false;
						d.RemoveFromContainer();
						_buttonBar.UpdateNewCannonsBadge();
					};		

				};
			}
			
			// Sound
			if (_buttonBar.buttonSound != null) {
				
				// Syncs the icon with the saved setting before any press.
				_buttonBar.UpdateSoundButton();
				
				_buttonBar.buttonSound.SignalRelease += delegate(FButton button) {
				
					Settings.instance.soundFxOn = !Settings.instance.soundFxOn;
					Settings.instance.Save();
					
					// Sets the "Sound FXs" group volume to 1 or 0 to match the toggled setting.
					SoundPlayer.instance.SetVolume("Sound FXs", Settings.instance.soundFxOn ? 1.0f : 0);
					
					_buttonBar.UpdateSoundButton();
				};
			}
			
			// Vibration
			if (_buttonBar.buttonVibration != null) {
				
				_buttonBar.UpdateVibrationButton();
				
				_buttonBar.buttonVibration.SignalRelease += delegate(FButton button) {
					
					Settings.instance.vibrationOn = !Settings.instance.vibrationOn;
					Settings.instance.Save();
					
					_buttonBar.UpdateVibrationButton();
					UpdateColors();
					
					// Vibrates once as feedback only when vibration has just been turned on.
					if (Settings.instance.vibrationOn) {
						Handheld.Vibrate();
					}
				
				};
			}
			
			
			// Privacy
			_buttonBar.buttonPrivacy.SignalRelease += delegate(FButton button) {
				
				// Close button bar
				_buttonBar.Close();
				// dialogOpen stays true until the privacy settings screen calls OnSettingsClosed.
				dialogOpen = true;
				
				VoodooSauce.ShowGDPRSettings(OnSettingsClosed);
			};
			
			// Privacy info
			if (_buttonBar.buttonPrivacyInfo != null) {
				_buttonBar.buttonPrivacyInfo.SignalRelease += delegate(FButton button) {
					Application.OpenURL("https://www.publisher.example/app-privacy-policy");
				};
			}
			
			// Language
			_buttonBar.buttonLanguage.SignalRelease += delegate(FButton button) {
				
				// Close button bar
				_buttonBar.Close();
				
				Dialog dialog = new DialogLanguage();
				dialog.Show(DialogAnimations.SlideDown);
				BallBlastMain.stageTabs.AddChild(dialog);
				dialogOpen = true;
				
				
				dialog.DialogClosed +=  delegate(Dialog d) {
											dialogOpen = false;
											d.RemoveFromContainer();
											// Rebuilds the language-dependent text once the
											// language dialog has closed.
											UpdateLanguage();
										};			
			};
			
			// No ads
			if (_buttonBar.buttonNoAds != null) {
				_buttonBar.buttonNoAds.SignalRelease += delegate(FButton button) {
					// The indicator stays up until the PurchaseEnded or PurchaseFailed handler
					// hides it.
					ShowProgressIndicator();
					VoodooSauceManager.instance.StartPurchase(VoodooSauceManager.noAdsProductId);
				};
			}
			
			// Restore
			if (_buttonBar.buttonRestore != null) {
				_buttonBar.buttonRestore.SignalRelease += delegate(FButton button) {
					VoodooSauceManager.instance.StartRestore();
				};
			}
		}
		
		/// <summary>
		/// Passed as the close callback to the privacy settings screen.
		/// </summary>
		public void OnSettingsClosed () {
			dialogOpen = false;
		}
		
		// Reset
		public void Reset ()
		{
			_tabManager.UpdateContents();
		}
		
		// Switch to first tab
		public void SwitchToFirstTab ()
		{
			_tabManager.SwitchToTab(_tabFireFrequency);
		}
		
		// Create tutorial
		private void CreateTutorial ()
		{
			// Create
			_tutorial = new Tutorial();
			// The tutorial sits 10 units below centre; UpdateLanguage replaces it with a fresh
			// instance.
			_tutorial.y = -10;
			AddChild(_tutorial);
		}
		
		// Update progress
		public void UpdateProgress()
		{
			_buttonBar.UpdateProgress();
			_buttonBar.UpdateNewThemesBadge ();
			_buttonBar.UpdateNewCannonsBadge ();
		}
		
		// Update colors
		private void UpdateColors()
		{
			
			// Returns without touching any color until the menu is on stage; Open calls this again
			// after attaching it.
			if (!_isOnStage)
			{
				return;
			}
			
			// Button bar
			_buttonBar.UpdateColors();
			
			// Logo
			_logoShadow.color = ThemeManager.instance.shadowColor;
			_logoBackground.color = ThemeManager.instance.menuColor;
			_labelsAreDirty = true;
		}
		
		// Update language
		private void UpdateLanguage()
		{			
			// Tutorial
			if (_tutorial != null)
			{
				// The old tutorial is destroyed and a new one is created, so its text picks up the
				// current language.
				_tutorial.Destroy();
				_tutorial.RemoveFromContainer();
				_tutorial = null;
			}
			CreateTutorial();
			
			// Boss message
			BossMessage.instance.UpdateLanguage();
			
			// Tabs
			_tabManager.UpdateContents();
			_labelsAreDirty = true;
		}
		
		public void SetLogoColor (Color col) {
			_logo.color = col;
			_recordBadge.color = col;
			_recordLabel.color = col;
			if (_levelLabel != null) {
				_levelLabel.color = col;
			}
		}
		
		// Update locks
		public void CheckTabUnlocks ()
		{
			// Tab unlocks
			if (Stats.instance.bulletFrequencyUpgradesBought >= 1)
			{
				_tabFirePower.SetEnabled(true);
			}	
			
			if (Stats.instance.bulletPowerUpgradesBought >= 1)
			{
				_tabCoins.SetEnabled(true);
			}	
			
			 if (Stats.instance.coinUpgradesBought >= 1)
			{
				_tabOffline.SetEnabled(true);
			}		
		}
		
		// Update record
		private void UpdateRecord ()
		{
			// Record
			_recordSpacer.isVisible = Stats.instance.scoreRecord > 0;
			// The "#,##0" format groups thousands, so 12345 becomes "12,345".
			_recordLabel.text = "" + Stats.instance.scoreRecord.ToString("#,##0");
			_recordSpacer.UpdatePositions();
			_recordSpacer.alpha = 1;
			
			// Level
			_levelLabel.text = string.Format(TextManager.GetInstance().GetText("LEVEL"), Stats.instance.currentLevel);
			_levelLabel.alpha = 0;
		}
		
		// Update labels
		public void UpdateLabels ()
		{
			// Update record and level
			UpdateRecord ();
			
			// Tabs
			_tabManager.UpdateContents();
		}
		
		// Open tabs
		public void OpenTabs ()
		{
			_tabSpacer.y = _tabsClosedY;
			_tabSpacer.isVisible = true;
			
			// The tabs slide in after a 0.5 second delay only if the player has played with coins
			// in hand, or has already bought a frequency upgrade. Otherwise the row stays visible
			// at the closed y.
			if ((Stats.instance.gamesPlayed > 0 && Stats.instance.coinsBalance > 0) ||
				(Stats.instance.bulletFrequencyUpgradesBought > 0))
			{
				// Check tab unlocks
				CheckTabUnlocks();
				
				// Animate
				Go.to(_tabSpacer, 0.25f, new TweenConfig().setDelay(0.5f).floatProp("y", _tabsOpenY).setEaseType(EaseType.SineOut));
			}


			// State
			_progress = 0;
			menuState = MenuStates.Opening;
			
			// Check for free upgrade
			Stats.instance.CheckForFreeUpgrade();
			
			// Update labels
			_labelsAreDirty  = true;
			// Labels are refreshed immediately here, and the dirty flag also makes Update refresh
			// them again on the next frame.
			UpdateLabels();
			
			// Update colors
			UpdateColors();
			
			// Update progress
			UpdateProgress();
			
		}
		
		// Close tabs
		public void CloseTabs (bool instant = false)
		{
			// The instant path sets the final closed state at once. The animated path ends in
			// Closing, and Update hides the row 0.3 seconds later.
			if (instant)
			{
				_tabSpacer.y = _tabsClosedY;
				_tabSpacer.isVisible = false;
				menuState = MenuStates.Closed;
			}
			else
			{
				
				if ((Stats.instance.gamesPlayed > 0 && Stats.instance.coinsBalance > 0) ||
					(Stats.instance.bulletFrequencyUpgradesBought > 0))
				{
					// Starts from the open y, so the slide down is always a full one.
					_tabSpacer.y = _tabsOpenY;					
					Go.to(_tabSpacer, 0.25f, new TweenConfig().floatProp("y", _tabsClosedY).setEaseType(EaseType.SineOut));
				}
							
				// State
				_progress = 0;
				menuState = MenuStates.Closing;
				
			}
		}
		
		// Open Menu
		public void Open (bool instant = false)
		{
			// Open stage
			isVisible = true;
			_tabSpacer.isVisible = true;
			// On first open, the menu is attached to the GUI stage and the tab row to the tabs
			// stage; later opens reuse them.
			if (!isOnStage) {
				BallBlastMain.stageGui.AddChild(_instance);
				BallBlastMain.stageTabs.AddChild(_tabSpacer);
			}
			
			// Close button bar
			_buttonBar.Close(true);
			
			// Logo
			if (instant)
			{
				// The instant path snaps every part to its open position and skips the tweens.
				_logoContainer.y = _logoOpenY;
				
				// Button bar
				_buttonBar.y = _buttonBarOpenY;
				
				
				// Tutorial
				_tutorial.x = 0;
				
				// Tabs
				_tabSpacer.y = _tabsOpenY;
				
				// State
				menuState = MenuStates.Open;
			}
			else
			{
				
				// Logo
				_logoContainer.y = _logoCloseY;
				// The logo drops in from above with an overshoot over 0.5 seconds. The button bar
				// follows after 0.5 seconds, and the tutorial enters from the left after 0.25
				// seconds.
				Go.to(_logoContainer, 0.5f, new TweenConfig().floatProp("y", _logoOpenY).setEaseType(EaseType.BackOut));
				
				// Button bar
				_buttonBar.y = _buttonBarCloseY;
				Go.to(_buttonBar, 0.5f, new TweenConfig().setDelay(0.5f).floatProp("y", _buttonBarOpenY).setEaseType(EaseType.BackOut));
				
				// Tutorial
				_tutorial.x = -Core.guiHalfWidth -_tutorial.width;
				Go.to(_tutorial, 0.5f, new TweenConfig().setDelay(0.25f).floatProp("x", 0).setEaseType(EaseType.BackOut));
				
				// Tabs
				OpenTabs();
					
				// State
				_progress = 0;
				// OpenTabs has already set Opening; this restarts the same state.
				menuState = MenuStates.Opening;
				
			}
			
			// Check for free upgrade
			Stats.instance.CheckForFreeUpgrade();
			
			// Tutorial
			ShowTutorial();
			
			// Update labels
			_labelsAreDirty  = true;
			
			// Update colors
			UpdateColors();
			
			// Update progress
			UpdateProgress();
			
			// Upgrade tutorial?
			if (Stats.instance.gamesPlayed > 2 && Stats.instance.coinsBalance > 0 && Stats.instance.bulletFrequencyUpgradesBought <= 0)
			{
				// After more than 2 games, with coins but no frequency upgrade, a fresh pointer is
				// created at the first tab's upgrade button and any earlier one is replaced. The
				// regular tutorial is hidden until Update removes the pointer.
				if (_upgradeTutorial != null)
				{
					_upgradeTutorial.RemoveFromContainer();
				}
				_upgradeTutorial = new UpgradeTutorial(_tabFireFrequency.upgradeButtonPos);
				AddChild(_upgradeTutorial);
				// The pointer goes behind the menu's other nodes, the coin bar and heart bar are
				// brought forward, and the logo is pushed behind everything.
				_upgradeTutorial.MoveToBack();
				CoinBar.instance.MoveToFront();
				HeartBar.instance.MoveToFront();
				_logoContainer.MoveToBack();
				HideTutorial();
			}
			
			// Requests the privacy banner on every open.
			VoodooSauce.ShowGDPRBanner ();
		}
		
		// Close Menu
		public void Close (bool instant = false)
		{
			// Close button bar
			_buttonBar.Close();
			
			// Logo
			if (instant)
			{
				_logoContainer.y = _logoCloseY;
				
				// Button bar
				_buttonBar.y = _buttonBarCloseY;
				
				
				// Tutorial
				_tutorial.x = 0;
				
				// Tabs
				_tabSpacer.y = _tabsClosedY;
				
				// State
				menuState = MenuStates.Closed;
				// The instant close hides the menu and tabs at once instead of waiting for Update.
				isVisible = false;
				_tabSpacer.isVisible = false;
			}
			else
			{
				
				// Logo
				_logoContainer.y = _logoOpenY;
				// The logo rises off the top, the button bar leaves upward, and the tutorial
				// slides out to the right.
				Go.to(_logoContainer, 0.5f, new TweenConfig().floatProp("y", _logoCloseY).setEaseType(EaseType.BackOut));
				
				// Button bar
				_buttonBar.y = _buttonBarOpenY;
				Go.to(_buttonBar, 0.5f, new TweenConfig().floatProp("y", _buttonBarCloseY).setEaseType(EaseType.BackOut));
				
				// Tutorial
				_tutorial.x = 0;
				Go.to(_tutorial, 0.5f, new TweenConfig().floatProp("x", Core.guiHalfWidth + _tutorial.width).setEaseType(EaseType.BackOut));
				
				// Tabs
				CloseTabs();
				
				// State
				_progress = 0;
				menuState = MenuStates.Closing;
			}
			
		}
		
		// Hide tutorial
		public void HideTutorial()
		{
			_tutorial.isVisible = false;
		}
		
		// Show tutorial
		public void ShowTutorial()
		{
			_tutorial.isVisible = true;
		}
		
		// Update
		private void Update ()
		{
			// Only update if visible
			if (_stage ==  null || (!isVisible && !_tabSpacer.isVisible))
			{
				// Skips everything while the menu is not on stage, or while both the menu and the
				// tab row are hidden.
				return;
			}
			
			// Stats
			if (_levelLabel.text != string.Empty && Core.gameMode == GameModes.Levels)
			{
				// Update progress
				_statsProgress += Core.time;
				
				// Ping pong
				float showRecordProgress = Mathf.PingPong(_statsProgress, 2.0f);
				// PingPong(t, 2) climbs from 0 to 2 and falls back. The record shows for t below
				// 1, the level from t = 1 to 3, the record again from 3 to 5, and so on.
				if (showRecordProgress < 1.0f)
				{
					// Blends each alpha toward its 0 or 1 target at a rate scaled by frame time,
					// so the swap fades instead of cutting.
					_levelLabel.alpha = NMMath.Merge(_levelLabel.alpha, 0, 10 * Core.time);
					_recordSpacer.alpha = NMMath.Merge(_recordSpacer.alpha, 1, 10 * Core.time);
				}
				else
				{
					_levelLabel.alpha = NMMath.Merge(_levelLabel.alpha, 1, 10 * Core.time);
					_recordSpacer.alpha = NMMath.Merge(_recordSpacer.alpha, 0, 10 * Core.time);
				}
			}
			
			// Tab contents are refreshed whenever the coin balance changes; the initial -1 forces
			// a refresh on the first update.
			if (Stats.instance.coinsBalance != _lastCheckedCoinBalance) {
				_lastCheckedCoinBalance = Stats.instance.coinsBalance;
				_tabManager.UpdateContents();
			}
			
			// Update labels
			if (_labelsAreDirty)
			{
				UpdateLabels();
				_labelsAreDirty = false;
			}
			
			switch (menuState)
			{
				case MenuStates.Opening:
				{
					// Progress
					_progress += Core.time;
					// After 0.3 seconds, Opening becomes Open; Closing becomes Closed and hides
					// both the menu and the tab row.
					if (_progress > 0.3f)
					{
						menuState = MenuStates.Open;
					}
					break;
				}
				
				case MenuStates.Closing:
				{
					// Progress
					_progress += Core.time;
					if (_progress > 0.3f)
					{
						menuState = MenuStates.Closed;
						isVisible = false;
						_tabSpacer.isVisible = false;
					}
					break;
				}
			}
			
			// Remove upgrade tutorial after first upgrade
			if (_upgradeTutorial != null && Stats.instance.bulletFrequencyUpgradesBought > 0)
			{
				// The upgrade pointer is removed after the first frequency upgrade, and the
				// regular tutorial comes back.
				_upgradeTutorial.RemoveFromContainer();
				_upgradeTutorial = null;
				ShowTutorial();
			}
		}

		// Singleton
		public static Menu instance
		{

		    get
			{
				// Created on first access; the constructor runs the full layout.
				if (_instance ==  null)
				{
					_instance = new Menu();
				}
				return _instance;
		    }

		}
		
		// Progress indicator
		private void CreateProgressIndicator ()
		{
			_progressIndicator = new ProgressIndicator();
			// The indicator is placed on the transition stage.
			BallBlastMain.stageTransition.AddChild(_progressIndicator);
		}
		
		public void ShowProgressIndicator ()
		{
			// Each call creates a new indicator and fades it in over 0.3 seconds.
			CreateProgressIndicator();
			Go.to(_progressIndicator, 0.3f, new TweenConfig().floatProp("alpha", 1));
		}

		
		private void HideProgressIndicator()
		{
			if (_progressIndicator != null)
			{
				// Fades the indicator out and removes it when done. The field is cleared at once,
				// so a second call does nothing.
				Go.to(_progressIndicator, 0.3f, new TweenConfig().floatProp("alpha", 0).removeWhenComplete());
				_progressIndicator = null;
			}
		}
		
		public float tabHeight {
			get {
				// The height of the first tab's body plus the height of its tab button.
				return _tabFireFrequency.height + _tabFireFrequency.tabHeight;
			}
		}
		
	}
}
