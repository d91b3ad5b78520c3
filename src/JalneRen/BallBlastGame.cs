/*
 * Runs the ball-shooting game. It builds the draw layers and the screen border, scales the play
 * area to the screen, spawns balls, bosses, bullets, coins and power-ups, resolves their
 * collisions, and drives a state machine from idle through playing, game over and payout to either
 * the next level or the menu. One shared instance is created lazily and must be attached with
 * Init; after that, PreUpdate applies screen shake and Update advances effects, objects and the
 * current state each frame. Transitions go through _stateMachine.HandleEvent, and most handlers
 * end in SetState, so _progress restarts as a per-state timer. Game objects come from pools whose
 * objects lists hold the active items; each is removed from its layer before it is returned with
 * PutObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// Implements the single-touch and captured-touch interfaces; the HandleSingleTouch methods
	/// drive firing, starting a run, unpausing and tapping past game over.
	/// </summary>
	public class BallBlastGame : FContainer, FSingleTouchableInterface, FCapturedTouchableInterface
	{
		/// <summary>
		/// Backing field of instance; null until the first access creates the game.
		/// </summary>
		private static BallBlastGame _instance;

		/// <summary>
		/// _backLayer holds the background sprites and is published as
		/// Core.foregroundLayerBackground; both effects layers are published to Core too.
		/// </summary>
		private FContainer _backLayer;
		private FContainer _effectsLayerBack;

		/// <summary>
		/// Normal bullets go into _bulletsLayer, and the extra Split bullets go into
		/// _bulletsSubLayer, whose visibility blinks while Split runs out.
		/// </summary>
		private FContainer _bulletsLayer;
		private FContainer _bulletsSubLayer;

		/// <summary>
		/// One layer per ball size. Size 4 is added first, so bigger balls draw beneath smaller
		/// ones; AddBall picks the layer.
		/// </summary>
		private FContainer _ballsLayer1;
		private FContainer _ballsLayer2;
		private FContainer _ballsLayer3;
		private FContainer _ballsLayer4;

		private FContainer _powerUpLayer;
		private FContainer _playerLayer;
		private FContainer _coinsLayer;
		private FContainer _particleLayer;
		private FContainer _floaterLayer;
		private FContainer _effectsLayerFront;

		/// <summary>
		/// _borderContainer stays on the GUI stage for good, while _borderSubContainer, holding the
		/// eight border pieces, is attached or detached to show or hide the frame.
		/// </summary>
		private FContainer _borderContainer;
		private FContainer _borderSubContainer;
		private FSubSprite _borderTop;
		private FSubSprite _borderBottom;
		private FSubSprite _borderLeft;
		private FSubSprite _borderRight;
		private FSubSprite _borderTopLeft;
		private FSubSprite _borderTopRight;
		private FSubSprite _borderBottomLeft;
		private FSubSprite _borderBottomRight;
		/// <summary>
		/// Phase that drives the border alpha pulse; ShowBorder resets it to 0. _splitProgress is
		/// the phase of the split-bullet blinking.
		/// </summary>
		private float _borderProgress;
		private float _splitProgress;

		private FStage _gameStage;
		private FStage _gameStageFixed;
		private FStage _guiStage;
		private FStage _gameGuiStage;
		private ParticleSystems _particleSystem;
		private ThemeEffect _currentThemeEffect;
		private Color _borderFreezeColor = RXColor.GetColorFromHex(0x294242);
		private Color _borderWarningColor = RXColor.GetColorFromHex(0xE03F3F);
		/// <summary>
		/// Theme effects cached by theme id, so each theme's effect object is created once and
		/// reused on later switches.
		/// </summary>
		private Dictionary<string, ThemeEffect> _themeEffects = new Dictionary<string, ThemeEffect>();

		private StateMachine _stateMachine;
		/// <summary>
		/// Seconds spent in the current state (Payout advances it at double speed); SetState resets
		/// it to 0.
		/// </summary>
		private float _progress;
		/// <summary>
		/// Timer for popping leftover bosses after a win, one boss every 0.35 s.
		/// </summary>
		private float _bossPopTimer;

		private PowerUpContainer _powerUpContainer;
		private float _spawnTimer;
		private float _fireTimer;
		private float _baseY;

		/// <summary>
		/// Created once by InitPlayer and reset with the active cannon data on every new run.
		/// </summary>
		private Cannon _cannon;
		/// <summary>
		/// Target band for CountPotentialNrOfBalls: below the min a spawn is forced, at or above
		/// the max spawns are blocked. Both grow while playing.
		/// </summary>
		private float _minNrOfBalls;
		private float _maxNrOfBalls;
		/// <summary>
		/// Seconds the balls stay frozen after a loss; UpdateBalls counts it down.
		/// </summary>
		private float _ballsPauseTime;
		/// <summary>
		/// _nrOfSpawnedBalls counts spawn calls in this run, _nrOfSpawnedBullets counts all bullets
		/// fired, and _nrOfSpawnedSmallBallsTotal counts the size-1 equivalents spawned in Levels
		/// mode.
		/// </summary>
		private int _nrOfSpawnedBalls;
		private int _nrOfSpawnedBullets;
		private int _nrOfSpawnedSmallBallsTotal;
		/// <summary>
		/// Running fractional totals. The next bullet or coin gets the whole-number difference
		/// between needed and created, so fractions carry over.
		/// </summary>
		private double _totalBulletPowerNeeded;
		private double _totalBulletPowerCreated;
		private double _totalCoinsNeeded;
		private double _totalCoinsCreated;

		/// <summary>
		/// Total seconds the screen has been held in this run; multiplied by bulletsPerSecond it
		/// gives how many bullets should have been fired.
		/// </summary>
		private double _touchedTime;

		/// <summary>
		/// Grows by Stats coinMultiplier every coinMultiplierTime seconds of play and scales coin
		/// drops.
		/// </summary>
		private float _coinMultiplier;
		private float _coinMultiplierTimer;
		/// <summary>
		/// While true, Update does nothing, which holds the game still under the interstitial.
		/// </summary>
		private bool _showingInterstitial;
		/// <summary>
		/// Set when a theme unlock dialog opens, so the next payout keeps that theme instead of
		/// randomizing.
		/// </summary>
		private bool _skipNextThemeRandomize;

		/// <summary>
		/// Unknown while playing. Once it is set to Won or Lost, the Playing state raises Result.
		/// </summary>
		private LevelResult _levelResult;
		/// <summary>
		/// Set at payout after a Levels win, so PayoutToNext continues to the next level instead of
		/// the menu.
		/// </summary>
		private bool _goToNextLevel;
		/// <summary>
		/// Seconds played in this level. Spawning waits for 0.5 s, and balls spawned in Levels mode
		/// during the first second get the level number as their value.
		/// </summary>
		private float _playTimeInLevel;

		/// <summary>
		/// Boss warning: the red border pulses for _warningTimer seconds.
		/// </summary>
		private bool _warning;
		private float _warningTimer;

		/// <summary>
		/// Raised by each Levels spawn; the next Playing update rolls once for a power-up and
		/// clears it.
		/// </summary>
		private bool _checkPowerUpSpawn;

		/// <summary>
		/// Pools: objects holds the active items, GetObject hands one out and PutObject takes it
		/// back.
		/// </summary>
		private ObjectPool<Floater> _floaters = new ObjectPool<Floater>(() => new Floater(), 2);
		private ObjectPool<Ball> _balls = new ObjectPool<Ball>(() => new Ball(), 100);
		/// <summary>
		/// Bosses are created with new and tracked in a plain list, not a pool.
		/// </summary>
		private List<Boss> _bosses = new List<Boss>();
		private ObjectPool<Bullet> _bulletPool = new ObjectPool<Bullet>(() => new Bullet(), 200);
		private ObjectPool<Coin> _coins = new ObjectPool<Coin>(() => new Coin(0.25f), 50);

		/// <summary>
		/// Weighted bags that StartNewGame fills for each mode; Next draws from them.
		/// </summary>
		private ShuffleBag<float> _shuffleBagBallValueMultipliers = new ShuffleBag<float>();
		private ShuffleBag<int> _shuffleBagBallSizes = new ShuffleBag<int>();
		private ShuffleBag<PowerUpTypes> _shuffleBagPowerUpTypes = new ShuffleBag<PowerUpTypes>();

		/// <summary>
		/// Decays toward 0 in every PreUpdate, even after the shake has ended.
		/// </summary>
		private float _shakeAmount = 5;
		/// <summary>
		/// _playingY is the container y during play; _idleY is the raised position that clears the
		/// menu tabs.
		/// </summary>
		private float _playingY;
		private float _idleY;

		/// <summary>
		/// Counts seconds in Idle so the offline payout check runs about once a second.
		/// </summary>
		private float _payoutTimer;
		/// <summary>
		/// Dialog currently open; DoOfflinePayoutCheck does nothing while one is set.
		/// </summary>
		private Dialog _dialog;
		private bool _shaking;
		private float _shakeTime;
		/// <summary>
		/// Full-screen black sprite, created once and reused for the pause dimming and the payout
		/// fade.
		/// </summary>
		private FSprite _cover;

		private FSpacer _backgroundSpacer;
		private FSprite _backgroundTop;
		private FSprite _backgroundBottom;
		private FSprite _bottomBar;
		private Confetti _confetti;
		private Confetti _confettiBack;

		private ShuffleBag<Color> _confettiColors;
		private Tutorial _tutorial;

		private NMButton _buttonPause;
		private FSprite _buttonPauseBadge;
		/// <summary>
		/// The pause button tweens between these two heights; ShowPauseButton compares against the
		/// open one.
		/// </summary>
		private float _buttonPauseOpenY;
		private float _buttonPauseCloseY;
		private FSpacer _pauseSpacer;
		private NMLabel _labelPaused;
		private NMLabel _labelTapToContinue;
		/// <summary>
		/// Target for Core.slowmo. It is reset to 1 each Update and lowered to 0.65 while playing
		/// with no touch.
		/// </summary>
		private float _slowmoDest;
		/// <summary>
		/// Pause request read in the Playing state; a new touch clears it.
		/// </summary>
		private bool _pauseRequested;

		#region singleton
		/// <summary>
		/// Created on first access. The constructor reads BallBlastMain stages and atlas elements,
		/// so those must exist by then.
		/// </summary>
		public static BallBlastGame instance
		{
			get
			{
				if (_instance == null)
					_instance = new BallBlastGame();
				return _instance;
			}
		}
		#endregion

		/// <summary>
		/// Order matters here. Layers and the border come first, and ScaleGame runs before
		/// StartNewGame and the background code because both use the Core sizes it sets. The pause
		/// button must exist before UpdateColors, which colours it.
		/// </summary>
		public BallBlastGame()
		{
			_gameStage = BallBlastMain.stageGame;
			_gameStageFixed = BallBlastMain.stageGameFixed;
			_guiStage = BallBlastMain.stageGameGui;
			_gameGuiStage = BallBlastMain.stageGameGui;

			// Children added later draw on top, so this sequence fixes the draw order from the
			// back effects up to the particles.
			AddChild(_effectsLayerBack = new FContainer());

			AddChild(_backLayer = new FContainer());

			AddChild(_bulletsLayer = new FContainer());
			AddChild(_bulletsSubLayer = new FContainer());

			AddChild(_ballsLayer4 = new FContainer());
			AddChild(_ballsLayer3 = new FContainer());
			AddChild(_ballsLayer2 = new FContainer());
			AddChild(_ballsLayer1 = new FContainer());
			AddChild(_playerLayer = new FContainer());
			AddChild(_coinsLayer = new FContainer());
			AddChild(_powerUpLayer = new FContainer());
			AddChild(_floaterLayer = new FContainer());
			AddChild(_effectsLayerFront = new FContainer());
			AddChild(_particleLayer = new FContainer());

			//first layer on GUI stage to make sure other stage animations on GUI stage are drawn on top
			BallBlastMain.stageGui.AddChild(_borderContainer = new FContainer());
			// Not attached yet; ShowBorder adds it to _borderContainer.
			_borderSubContainer = new FContainer();

			CreateBorder();
			
			// Published so code elsewhere can place sprites behind or in front of the game
			// objects.
			Core.foregroundLayerBackground = _backLayer;
			Core.effectsLayerBack = _effectsLayerBack;
			Core.effectsLayerFront = _effectsLayerFront;

			_particleSystem = new ParticleSystems(256, 32);

			ScaleGame();
			StartNewGame();
			InitStateMachine();

			
			if (VoodooSauce.GetPlayerCohort() == "Pause")
			{
			}
			
			Core.pauseEnabled = true;

			if (VoodooSauce.GetPlayerCohort() == "SlowMo")
			{
			}
			
			Core.pauseEnabled = true;
			Core.slowmoEnabled = true;

			if (VoodooSauce.GetPlayerCohort() == "ExtraLives" || Stats.instance.enableExtraLivesForAll)
			{
			}
			
			Core.extraLivesEnabled = true;

			if (VoodooSauce.GetPlayerCohort() == "PositiveDeath")
			{
			}
			
			Core.positiveDeath = true;

			// Power-ups and bosses are switched on only when the player cohort string matches.
			if (VoodooSauce.GetPlayerCohort() == "PowerUps")
				Core.powerUpsEnabled = true;

			if (VoodooSauce.GetPlayerCohort() == "Bosses")
				Core.bossesEnabled = true;
			
			// The background is two sprites stacked in a vertical spacer, each scaled to 110% of
			// the game width.
			_backgroundSpacer = new FSpacer(FSpacerType.Vertical);
			_backgroundTop = new FSprite("Themes/Mountain/Background_Top");
			_backgroundTop.scale = Core.gameWidth/_backgroundTop.width * 1.1f;
			_backgroundSpacer.AddChild(_backgroundTop);
			_backgroundBottom = new FSprite("Themes/Mountain/Background_Bottom");
			_backgroundBottom.scale = Core.gameWidth/_backgroundBottom.width * 1.1f;
			_backgroundSpacer.AddChild(_backgroundBottom);
			_backgroundSpacer.UpdatePositions();
			_backLayer.AddChild(_backgroundSpacer);

			// Puts the spacer's lower edge at the bottom sprite's height minus 3 below the
			// play-area floor (-playAreaHalfHeight). UpdateColors repeats this with the theme's
			// offset in place of 3.
			_backgroundSpacer.y = -Core.playAreaHalfHeight + _backgroundSpacer.height*0.5f - _backgroundBottom.height + 3;
			
			// A blank bar anchored at its top edge hangs from the spacer's lower edge and fills
			// the space below the background.
			_bottomBar = new FSprite("Blank");
			_bottomBar.width = Core.gameWidth*1.1f;
			_bottomBar.height = Core.gameHalfHeight;
			_bottomBar.anchorY = 1;
			_bottomBar.y = _backgroundSpacer.y-_backgroundSpacer.height*0.5f;
			_backLayer.AddChild(_bottomBar);
			
			
			Border border = new Border(Core.playAreaWidth+2, Core.playAreaHeight*2);
			border.y = Core.playAreaHeight*0.5f - 1;
			// The game starts behind the open menu.
			Menu.instance.Open(false);
			if (Stats.instance.scoreRecord > 0)
			{
				CoinBar.instance.ShowCoin(100000, 0);
				if (Core.extraLivesEnabled)
					HeartBar.instance.ShowHearts(100000, 0);
			}

			// Placed in the top-left corner below the safe area. _buttonPauseCloseY lies above the
			// top of the GUI, so hiding slides the button off screen.
			_buttonPause = NMButton.Create("Button_Round_Small");
			_buttonPauseBadge = _buttonPause.AddBadge("Button_Pause");
			_buttonPause.x = -Core.guiHalfWidth + _buttonPause.sprite.width*0.5f + Defines.GUI_SPACING;
			_buttonPause.y =  Core.guiHalfHeight - _buttonPause.sprite.height*0.5f - Core.safeAreaTop - Defines.GUI_SPACING*2;
			BallBlastMain.stageGui.AddChild(_buttonPause);
			_buttonPauseOpenY = _buttonPause.y;
			_buttonPauseCloseY = Core.guiHalfHeight + _buttonPause.sprite.height;
			HidePauseButton(true);
			// A press only raises PauseButtonPressed, which is registered for the Playing state
			// alone.
			_buttonPause.SignalRelease += button => _stateMachine.HandleEvent((int)GameEvents.PauseButtonPressed);


			UpdateColors();
			ListenToMessages();
			_confettiColors = new ShuffleBag<Color>();
			// Four confetti colours, each blended 75% from the theme's bottom background colour
			// toward a fixed hue, all with weight 2.
			_confettiColors.Add(Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xFF5A00) , 0.75f), 2);
			_confettiColors.Add(Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xCA07E8) , 0.75f), 2);
			_confettiColors.Add(Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0x097AFF) , 0.75f), 2);
			_confettiColors.Add(Color.Lerp(ThemeManager.instance.backgroundBottomColor, RXColor.GetColorFromHex(0xFFDC03) , 0.75f), 2);

			// A banner is requested unless ads were switched off; BannerDisplayed hides it again
			// for premium players.
			if (!Core.adsDisabledFromSecretPopup)
				VoodooSauce.ShowBanner(BannerDisplayed);
		}

		/// <summary>
		/// Applies one colour and alpha to all eight border pieces; returns early if CreateBorder
		/// has not run.
		/// </summary>
		private void SetBorderColor(Color color, float alpha)
		{
			if (_borderTop == null)
				return;
			_borderTop.color = color;
			_borderTop.alpha = alpha;
			_borderBottom.color = color;
			_borderBottom.alpha = alpha;
			_borderLeft.color = color;
			_borderLeft.alpha = alpha;
			_borderRight.color = color;
			_borderRight.alpha = alpha;
			_borderTopLeft.color = color;
			_borderTopLeft.alpha = alpha;
			_borderTopRight.color = color;
			_borderTopRight.alpha = alpha;
			_borderBottomLeft.color = color;
			_borderBottomLeft.alpha = alpha;
			_borderBottomRight.color = color;
			_borderBottomRight.alpha = alpha;
		}
		/// <summary>
		/// Builds a frame without a centre: four edge strips and four corners, each a sub-region of
		/// the Border atlas element, laid along the screen edges. Corners are squares 20% of the
		/// screen width wide, and the edges stretch between them. borderRelativeSizeX and
		/// borderRelativeSizeY both reduce to borderRelativeSize, so each piece samples the outer
		/// tenth of the element on its side. The frame starts at the freeze colour and stays hidden
		/// until ShowBorder.
		/// </summary>
		private void CreateBorder()
		{
			float borderSize = Futile.screen.width*0.20f;
			float borderRelativeSize = 0.1f;
			FAtlasElement element = Futile.atlasManager.GetElementWithName("Border");
			float elementWidth = element.sourceRect.width;
			float elementHeight = element.sourceRect.height;
			float borderRelativeSizeX = elementWidth*borderRelativeSize/elementWidth;
			float borderRelativeSizeY = elementHeight*borderRelativeSize/elementHeight;

			// The top strip samples from 1 - borderRelativeSizeY upward and the bottom strip from
			// 0, each across the middle 1 - 2*borderRelativeSizeX of the width.
			_borderTop = new FSubSprite("Border", new Rect(borderRelativeSizeX, 1-borderRelativeSizeY, 1-borderRelativeSizeX*2, borderRelativeSizeY));
			_borderTop.width = Futile.screen.width - borderSize*2;
			_borderTop.height = borderSize;
			_borderTop.anchorY = 1;
			_borderTop.y = Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderTop);

			_borderBottom = new FSubSprite("Border", new Rect(borderRelativeSizeX, 0, 1-borderRelativeSizeX*2, borderRelativeSizeY));
			_borderBottom.width = Futile.screen.width - borderSize*2;
			_borderBottom.height = borderSize;
			_borderBottom.anchorY = 0;
			_borderBottom.y = -Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderBottom);

			_borderLeft = new FSubSprite("Border", new Rect(0, borderRelativeSizeY, borderRelativeSizeX, 1-borderRelativeSizeY*2));
			_borderLeft.width = borderSize;
			// Side pieces fill the height left between the top and bottom strips.
			_borderLeft.height = Futile.screen.height - _borderTop.height - _borderBottom.height;
			_borderLeft.anchorX = 0;
			_borderLeft.x = -Futile.screen.halfWidth;
			_borderSubContainer.AddChild(_borderLeft);

			_borderRight = new FSubSprite("Border", new Rect(1-borderRelativeSizeX, borderRelativeSizeY, borderRelativeSizeX, 1-borderRelativeSizeY*2));
			_borderRight.width = borderSize;
			_borderRight.height = Futile.screen.height - _borderTop.height - _borderBottom.height;
			_borderRight.anchorX = 1;
			_borderRight.x = Futile.screen.halfWidth;
			_borderSubContainer.AddChild(_borderRight);

			_borderTopLeft = new FSubSprite("Border", new Rect(0, 1-borderRelativeSizeY, borderRelativeSizeX, borderRelativeSizeY));
			_borderTopLeft.width = borderSize;
			_borderTopLeft.height = borderSize;
			_borderTopLeft.anchorX = 0;
			_borderTopLeft.anchorY = 1;
			_borderTopLeft.x = -Futile.screen.halfWidth;
			_borderTopLeft.y = Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderTopLeft);

			_borderTopRight = new FSubSprite("Border", new Rect(1-borderRelativeSizeX, 1-borderRelativeSizeY, borderRelativeSizeX, borderRelativeSizeY));
			_borderTopRight.width = borderSize;
			_borderTopRight.height = borderSize;
			_borderTopRight.anchorX = 1;
			_borderTopRight.anchorY = 1;
			_borderTopRight.x = Futile.screen.halfWidth;
			_borderTopRight.y = Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderTopRight);

			_borderBottomLeft = new FSubSprite("Border", new Rect(0, 0, borderRelativeSizeX, borderRelativeSizeY));
			_borderBottomLeft.width = borderSize;
			_borderBottomLeft.height = borderSize;
			_borderBottomLeft.anchorX = 0;
			_borderBottomLeft.anchorY = 0;
			_borderBottomLeft.x = -Futile.screen.halfWidth;
			_borderBottomLeft.y = -Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderBottomLeft);

			_borderBottomRight = new FSubSprite("Border", new Rect(1-borderRelativeSizeX, 0, borderRelativeSizeX, borderRelativeSizeY));
			_borderBottomRight.width = borderSize;
			_borderBottomRight.height = borderSize;
			_borderBottomRight.anchorX = 1;
			_borderBottomRight.anchorY = 0;
			_borderBottomRight.x = Futile.screen.halfWidth;
			_borderBottomRight.y = -Futile.screen.halfHeight;
			_borderSubContainer.AddChild(_borderBottomRight);

			SetBorderColor(_borderFreezeColor, 0.35f);
		}

		/// <summary>
		/// Restarts the pulse phase, sets base alpha 0.35 and attaches the frame.
		/// </summary>
		public void ShowBorder(Color color)
		{
			_borderProgress = 0;
			SetBorderColor(color, 0.35f);
			_borderContainer.AddChild(_borderSubContainer);
		}

		/// <summary>
		/// Detaches the frame; the sprites are kept for the next ShowBorder.
		/// </summary>
		public void HideBorder()
		{
			_borderSubContainer.RemoveFromContainer();
		}

		/// <summary>
		/// Slides the button in from above after a 1 s delay. Skipped when pause is disabled or the
		/// button already sits at its open height.
		/// </summary>
		private void ShowPauseButton()
		{
			if ( Core.pauseEnabled && _buttonPause.y != _buttonPauseOpenY)
			{
				_buttonPause.y = _buttonPauseCloseY;
				Go.to( _buttonPause, 0.5f, new TweenConfig().setDelay(1) .floatProp("y", _buttonPauseOpenY, false) .setEaseType(EaseType.BackIn) );
			}
		}

		/// <summary>
		/// Places the button instantly when asked or when pause is disabled; otherwise it slides up
		/// over 0.5 s.
		/// </summary>
		private void HidePauseButton(bool instant = false)
		{
			if ( instant || Core.pauseEnabled == false)
			{
				_buttonPause.y = _buttonPauseCloseY;
			}
			else {
				Go.to( _buttonPause, 0.5f, new TweenConfig().floatProp("y", _buttonPauseCloseY, false) .setEaseType(EaseType.BackIn) );
			}
		}

		private void BannerDisplayed(float bannerHeight)
		{
			if ( VoodooSauce.IsPremium() ) // don't know what to do with the banner if player became premium on init
				VoodooSauce.HideBanner();
		}

		/// <summary>
		/// Theme switches recolour the scene. Second chance answers become state machine events,
		/// which are registered only for SecondChanceGiven.
		/// </summary>
		private void ListenToMessages()
		{
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			SecondChance.instance.SecondChanceRequested += () => _stateMachine.HandleEvent((int)GameEvents.SecondChanceRequested);
			SecondChance.instance.SecondChanceDeclined += () => _stateMachine.HandleEvent((int)GameEvents.SecondChanceDeclined);
		}

		/// <summary>
		/// Swaps in an empty top and the Neon bottom element and hides the bottom bar. UpdateColors
		/// keeps these elements only while Core.usePlainBackground is also set.
		/// </summary>
		public void SwitchToPlainBackground()
		{
			_backgroundTop.SetElementByName("Empty");
			_backgroundBottom.SetElementByName("Themes/Neon/Background_Bottom");
			_backgroundSpacer.UpdatePositions();
			_backgroundSpacer.y = -Core.playAreaHalfHeight + _backgroundSpacer.height*0.5f - _backgroundBottom.height + 3;
			_bottomBar.isVisible = false;
		}

		/// <summary>
		/// Reapplies the active theme: background elements, scale, colours and position, then the
		/// theme effect. The previous effect is cleaned up before the new one starts, and effects
		/// are reused by theme id.
		/// </summary>
		private void UpdateColors()
		{
			ThemeInfo themeInfo = ThemeData.instance.GetActiveThemeInfo();

			
			if (!Core.usePlainBackground)
			{
				// Scale goes back to 1 before the element is swapped, so the following width is
				// the new element's unscaled width for the 110% fit.
				_backgroundTop.scale = 1;
				_backgroundTop.SetElementByName(themeInfo.backgroundTopElement);
				_backgroundTop.scale = Core.gameWidth/_backgroundTop.width * 1.1f;

				_backgroundBottom.scale = 1;
				_backgroundBottom.SetElementByName(themeInfo.backgroundBottomElement);
				_backgroundBottom.scale = Core.gameWidth/_backgroundBottom.width * 1.1f;
			}

			_backgroundBottom.color = ThemeManager.instance.backgroundBottomColor;
			if (!Core.usePlainBackground)
			{
				_backgroundSpacer.UpdatePositions();
				_backgroundSpacer.y = -Core.playAreaHalfHeight + _backgroundSpacer.height*0.5f - _backgroundBottom.height + themeInfo.backgroundOffsetY;
			}

			if (!Core.usePlainBackground)
			{
				_bottomBar.color = ThemeManager.instance.bottomBarColor;
				_bottomBar.y = _backgroundSpacer.y-_backgroundSpacer.height*0.5f;
				// Visibility follows the bar's alpha after the theme colour is applied.
				_bottomBar.isVisible = _bottomBar.alpha > 0;
			}

			if (_currentThemeEffect != null)
			{
				_currentThemeEffect.CleanUp();
				_currentThemeEffect = null;
			}

			if (_themeEffects.ContainsKey(themeInfo.themeId))
			{
				_currentThemeEffect = _themeEffects[themeInfo.themeId];
			}
			else
			{
				System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
				// The class is looked up by name: "JalneRen.ThemeEffect" followed by the themeId.
				// When no such class exists, a plain ThemeEffect is created and cached under that
				// id, so the lookup is not repeated.
				ThemeEffect themeEffect = executingAssembly.CreateInstance("JalneRen.ThemeEffect" + themeInfo.themeId) as ThemeEffect;
				if (themeEffect != null)
				{
					themeEffect.Init(_particleSystem);
					_themeEffects[themeInfo.themeId] = themeEffect;
					_currentThemeEffect = themeEffect;
				}
				else
				{
					ThemeEffect defaultThemeEffect = new ThemeEffect();
					defaultThemeEffect.Init(_particleSystem);
					_themeEffects[themeInfo.themeId] = defaultThemeEffect;
					_currentThemeEffect = defaultThemeEffect;
				}
			}
			if (_currentThemeEffect != null)
				_currentThemeEffect.Start();
			_buttonPause.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
			_buttonPauseBadge.color = ThemeManager.instance.menuButtonBadgeColor;
		}

		/// <summary>
		/// Fits the play area to the screen width: gameScale = screen width / (cellWidth *
		/// cellsWide), and every game stage uses it. For example, 40-unit cells, 9 cells wide and a
		/// 1080-pixel screen give scale 3 and gameWidth 360. Core game sizes are screen sizes
		/// divided by that scale, and the play area is cellsHigh cells tall. The container is then
		/// placed so the playfield floor sits 120 screen pixels plus the bottom safe area above the
		/// screen bottom, and finally moved to the idle height.
		/// </summary>
		private void ScaleGame()
		{
			FAtlasElement element = Futile.atlasManager.GetElementWithName("Cell");
			Core.cellWidth = element.sourceRect.width;
			Core.cellHeight = element.sourceRect.height;
			float bottomSpacerCellHeights = 3; //The amount of cells in height of the spacer at the bottom

			float playAreaWidth = Core.cellWidth*Core.cellsWide;
			float playAreaHeight = Core.cellHeight * (Core.cellsHigh + bottomSpacerCellHeights);
			float horizontalScale = Futile.screen.width / playAreaWidth;
			float verticalScale = (Futile.screen.height - Core.safeAreaTop - Core.safeAreaBottom) / playAreaHeight;
			Core.gameScale =  horizontalScale;
			Core.gameScaleInv = 1 / Core.gameScale;
			Core.gameWidth = Futile.screen.width*Core.gameScaleInv;
			Core.gameHeight = Futile.screen.height*Core.gameScaleInv;
			Core.gameHalfWidth = Core.gameWidth * 0.5f;
			Core.gameHalfHeight = Core.gameHeight * 0.5f;
			Core.playAreaWidth = Core.cellWidth*Core.cellsWide;
			Core.playAreaHeight = Core.cellHeight*Core.cellsHigh;
			Core.playAreaHalfWidth = Core.playAreaWidth * 0.5f;
			Core.playAreaHalfHeight = Core.playAreaHeight * 0.5f;
			// baseY is the play-area floor in container coordinates.
			Core.baseY = -Core.playAreaHalfHeight;

			//Scale the background
			_gameStage.scale = Core.gameScale;
			_gameStageFixed.scale = Core.gameScale;
			_guiStage.scale = Core.gameScale;
			_gameGuiStage.scale = Core.gameScale;
			BallBlastMain.stageBackground.scale = Core.gameScale;

			//Align the playfield taking the bottom spacer height into account
			y = -Core.gameHalfHeight + Core.playAreaHalfHeight + (120f + Core.safeAreaBottom) * Core.gameScaleInv;

			float gameHeightDiff = Core.gameHalfHeight - Core.baseY - y;
			// Distance from the floor to the top of the screen divided by the play-area height,
			// capped at 1.
			Core.verticalScale = gameHeightDiff/Core.playAreaHeight;
			Core.verticalScale = Mathf.Min(Core.verticalScale, 1f);

			_playingY = y;
			_idleY = _playingY + Core.cellHeight*1;

			// Idle position: the floor is lifted to clear the menu tab height (in GUI scale) plus
			// 20 screen pixels.
			_idleY = -Core.gameHalfHeight + Core.playAreaHalfHeight + (Menu.instance.tabHeight * Core.guiScale + 20) * Core.gameScaleInv;
			y = _idleY;
		}

		/// <summary>
		/// Each registration pairs an event with the state it is valid in; the handlers change the
		/// state themselves.
		/// </summary>
		private void InitStateMachine()
		{
			_stateMachine = new StateMachine((int)GameStates.End, (int)GameEvents.End);
			_stateMachine.state = (int)GameStates.Init;
			_stateMachine.AddEventHandler((int)GameEvents.Next, (int)GameStates.Init, InitToIdle); //start -> idle
			_stateMachine.AddEventHandler((int)GameEvents.Resume, (int)GameStates.Idle, IdleToPlaying); //idle -> playing
			_stateMachine.AddEventHandler((int)GameEvents.Result, (int)GameStates.Playing, PlayingToOver); //playing -> game over
			// Next and Resume both lead from Over to payout. OverToPayout itself refuses to act until
			// _progress reaches 1.
			_stateMachine.AddEventHandler((int)GameEvents.Next, (int)GameStates.Over, OverToPayout); //game over -> payout
			_stateMachine.AddEventHandler((int)GameEvents.Resume, (int)GameStates.Over, OverToPayout); //game over -> payout
			_stateMachine.AddEventHandler((int)GameEvents.Next, (int)GameStates.Payout, PayoutToNext); //payout -> new game
			_stateMachine.AddEventHandler((int)GameEvents.SecondChanceRequested, (int)GameStates.SecondChanceGiven, TakeSecondChance);
			_stateMachine.AddEventHandler((int)GameEvents.SecondChanceDeclined, (int)GameStates.SecondChanceGiven, DeclinedToOver);
			_stateMachine.AddEventHandler((int)GameEvents.RewardedVideoSkipped, (int)GameStates.SecondChanceGiven, VideoSkippedToOver);
			_stateMachine.AddEventHandler((int)GameEvents.ExtraLife, (int)GameStates.SecondChanceGiven, ExtraLifeToPlaying);
			// Playing_Done is the wait between levels; a touch raises Resume.
			_stateMachine.AddEventHandler((int)GameEvents.Resume, (int)GameStates.Playing_Done, TutorialToPlaying); //tutorial -> playing
			_stateMachine.AddEventHandler((int)GameEvents.PauseButtonPressed, (int)GameStates.Playing, PlayingToPaused); //playing -> paused
			_stateMachine.AddEventHandler((int)GameEvents.Next, (int)GameStates.Paused, PausedToPlaying); //paused -> playing
		}

		/// <summary>
		/// Every state change made through here restarts the per-state timer and the boss pop
		/// timer.
		/// </summary>
		private void SetState(int newState)
		{
			_progress = 0; //start progress timer
			_bossPopTimer = 0;
			_stateMachine.state = newState;
		}

		/// <summary>
		/// Twelve red hearts burst on the tabs stage toward random GUI positions in 0.15–0.35 s,
		/// then punch down to scale 0 and remove themselves 0.4–0.7 s later.
		/// </summary>
		public void CreateHeartsBurst()
		{
			for (int i = 0; i < 12; i++)
			{
				FSprite sprite = new FSprite("Heart");
				sprite.scale = 2;
				sprite.color = Color.red;
				sprite.rotation = NMRandom.Range(-40, 40);
				float time = NMRandom.Range(0.15f, 0.35f);

				Go.to(sprite, time, new TweenConfig().floatProp("x", NMRandom.Range(-Core.guiHalfWidth, Core.guiHalfWidth), false).setEaseType(EaseType.CubicOut) );
				Go.to(sprite, time, new TweenConfig().floatProp("y", NMRandom.Range(-Core.guiHalfHeight, Core.guiHalfHeight), false).setEaseType(EaseType.CubicOut) );
				Go.to(sprite, 0.25f, new TweenConfig().setDelay(time + NMRandom.Range(0.4f, 0.7f)).floatProp("scale", 0, false).setEaseType(EaseType.Punch).removeWhenComplete() );
				BallBlastMain.stageTabs.AddChild(sprite);
			}
		}

		/// <summary>
		/// Splits the earned amount into at most 75 flying coins, each time taking the largest
		/// denomination the remainder allows. For example, 3500 gives 1000 and 1000, then 250s down
		/// to 750, then 100s. Anything left after 75 coins is not shown. These coins are created
		/// new, not taken from the pool.
		/// </summary>
		public void CreateCoinBurst(long coinsEarned)
		{
			for (int i = 0; coinsEarned > 0 && i < 75; i++)
			{
				int coinValue = 1;
				if (coinsEarned >= 3000)
					coinValue = 1000;
				else if (coinsEarned >= 1000)
					coinValue = 250;
				else if (coinsEarned >= 500)
					coinValue = 100;
				else if (coinsEarned >= 250)
					coinValue = 50;
				else if (coinsEarned >= 100)
					coinValue = 10;
				else if (coinsEarned >= 25)
					coinValue = 5;
				else if (coinsEarned >= 10)
					coinValue = 2;
				coinsEarned -= coinValue;

				Coin sprite = new Coin(0.25f);
				sprite.scale = 3;
				sprite.rotation = NMRandom.Range(-40, 40);
				float time = NMRandom.Range(0.15f, 0.35f);
				sprite.Reset(0,0,coinValue);

				Go.to(sprite, time, new TweenConfig().floatProp("x", NMRandom.Range(-Core.guiHalfWidth, Core.guiHalfWidth), false).setEaseType(EaseType.CubicOut) );
				Go.to(sprite, time, new TweenConfig().floatProp("y", NMRandom.Range(-Core.guiHalfHeight, Core.guiHalfHeight), false).setEaseType(EaseType.CubicOut) );
				Go.to(sprite, 0.25f, new TweenConfig().setDelay(time + NMRandom.Range(0.4f, 0.7f)).floatProp("scale", 0, false).setEaseType(EaseType.Punch).removeWhenComplete() );
				BallBlastMain.stageTabs.AddChild(sprite);
			}
		}

		/// <summary>
		/// Acts only when no dialog is open. When a payout is pending and at least 5 minutes have
		/// passed, minutes are capped at Stats.maxOfflinePayoutMinutes and coins = minutes *
		/// offlineSpeed * baseCoinsPerHour / 60; for example, 120 minutes at speed 1 and 600 per
		/// hour give 1200 coins. Under 10 coins, or before the first bullet frequency upgrade, the
		/// coins are added and saved silently; otherwise a dialog shows them. PayoutDone runs in
		/// every branch.
		/// </summary>
		public void DoOfflinePayoutCheck()
		{
			if (_dialog == null)
			{
				double minutes = OfflineManager.instance.GetMinutesSinceLastPayout();
				if (OfflineManager.instance.payoutNeeded && minutes >= 5)
				{
					if (minutes > Stats.instance.maxOfflinePayoutMinutes)
						minutes = Stats.instance.maxOfflinePayoutMinutes;
					long coins = (long) (minutes * Core.offlineSpeed * (Stats.instance.baseCoinsPerHour / 60f));
					if (coins < 10 || Stats.instance.bulletFrequencyUpgradesBought < 1)
					{
						Stats.instance.coinsBalance += coins;
						Stats.instance.Save();
					}
					else
					{
						_dialog = new DialogOfflinePayout(coins);
						BallBlastMain.stageTabs.AddChild(_dialog);
						_dialog.Show(DialogAnimations.SlideDown);
						_dialog.DialogClosed += HandleDialogClosed;
					}

					OfflineManager.instance.PayoutDone();

					Menu.instance.UpdateLabels();
				}
				else
				{
					OfflineManager.instance.PayoutDone();
				}
			}
		}

		/// <summary>
		/// Reached through the Next event that Update raises while in Init.
		/// </summary>
		private void InitToIdle()
		{
			//start -> idle
			DoOfflinePayoutCheck();
			SetState((int)GameStates.Idle);
		}

		/// <summary>
		/// Starts a run: closes the menu, shows the game HUD and pause button, logs the start and
		/// tweens the playfield down to _playingY.
		/// </summary>
		private void IdleToPlaying()
		{
			//idle -> playing
			Menu.instance.Close(false);
			ShowPauseButton();
			ScoreBoard.instance.ShowGame();
			CoinBar.instance.autoUpdateBalance = false;
			if (Stats.instance.scoreRecord > 0)
			{
				CoinBar.instance.ShowCoin(1, 0);
				if (Core.extraLivesEnabled)
					HeartBar.instance.ShowHearts(1, 0);
			}
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "game", "level_" + Stats.instance.currentLevel);
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent($"Skin:Cannon:{CannonData.instance.GetActiveCannonId()}");
			VoodooSauce.OnGameStarted();
			_showingInterstitial = false;

			Go.to(this, 0.5f, new TweenConfig().floatProp("y", _playingY, false).setEaseType(EaseType.BackOut));
			// Special bullets only for the Moon theme together with one of the two space cannons.
			// PayoutToNext repeats the same check when moving on to the next level.
			Core.useSpecialBullets = (Settings.instance.activeTheme == "Moon" && (Settings.instance.activeCannon == "Space" || Settings.instance.activeCannon == "Spaceship"));
			SetState((int)GameStates.Playing);
		}

		/// <summary>
		/// A Levels win ends the game at once. A loss freezes balls for 2 s, shakes and vibrates,
		/// then offers a second chance if one is still allowed; in that case the state is set
		/// directly to SecondChanceGiven and only _progress is reset.
		/// </summary>
		private void PlayingToOver()
		{
			//playing -> game over
			if (Core.gameMode == GameModes.Levels && _levelResult == LevelResult.Won) //Win
			{
				GameOver();
				ThemeInfo themeInfo = ThemeData.instance.FindFirstUnlockedButUnAnimatedTheme();
				if (themeInfo != null)
					OpenThemeUnlockDialog(themeInfo);
			}
			else //Loss
			{
				_ballsPauseTime = 2;
				Shake(0.75f, 6);
				if (Settings.instance.vibrationOn)
					Handheld.Vibrate();

				// A second chance is offered at most once per run. secondChanceUsed is set in
				// ExtraLifeToPlaying and cleared on a new Normal or Easy game or on returning to Init.
				if (Core.secondChanceUsed == false && SecondChance.instance.SecondChanceAvailable())
				{
					SecondChance.instance.Show();
					_stateMachine.state = (int)GameStates.SecondChanceGiven;
					_progress = 0;
				}
				else
				{
					GameOver();
				}
			}
		}

		/// <summary>
		/// Ignored until one second in Over has passed. The cover is added on the GUI stage at
		/// alpha 0, and the Payout state fades it in.
		/// </summary>
		private void OverToPayout()
		{
			//Game over -> Payout
			if (_progress < 1)
				return;
			HidePauseButton();
			if (_cover == null)
			{
				_cover = new FSprite("Blank");
				_cover.width = Futile.screen.width * 1.5f;
				_cover.height = Futile.screen.height * 1.5f;
			}
			_cover.color = Color.black;
			_cover.alpha = 0;
			BallBlastMain.stageGui.AddChild(_cover);
			SetState((int)GameStates.Payout); //Payout
		}

		/// <summary>
		/// Both branches leave the game waiting: the next level waits in Playing_Done for a touch,
		/// and otherwise Init returns to Idle on the next Update. The cover that Payout faded in is
		/// removed here.
		/// </summary>
		private void PayoutToNext()
		{
			//Payout -> next level or start
			_cover.RemoveFromContainer();
			if (Core.gameMode == GameModes.Levels && _goToNextLevel)
			{
				Debug.Log("state: GameStates.Playing");
				_goToNextLevel = false;
				Menu.instance.CloseTabs(false);
				Core.useSpecialBullets = (Settings.instance.activeTheme == "Moon" && (Settings.instance.activeCannon == "Space" || Settings.instance.activeCannon == "Spaceship"));
				SetState((int)GameStates.Playing_Done);
			}
			else
			{
				// A new run may use a second chance again.
				Core.secondChanceUsed = false;
				ThemeInfo themeInfo = ThemeData.instance.FindFirstUnlockedButUnAnimatedTheme();
				if (themeInfo != null)
					OpenThemeUnlockDialog(themeInfo);
				else
					VoodooSauce.TryToShowAppRater();
				Debug.Log("state: GameStates.Payout");
				SetState((int)GameStates.Init);
			}
		}

		/// <summary>
		/// The state stays SecondChanceGiven while a rewarded video plays; its callback then raises
		/// ExtraLife or RewardedVideoSkipped.
		/// </summary>
		private void TakeSecondChance()
		{
			//Second chance -> SecondChanceGiven
			switch (SecondChance.instance.secondChanceResult)
			{
				case SecondChanceResult.Watch_Ad:
					if (VoodooSauce.IsRewardedVideoAvailable())
					{
						// Set while the ad is open and cleared in RewardedVideoComplete.
						Stats.instance.skipNextSessionReset = true;
						VoodooSauce.ShowRewardedVideo(RewardedVideoComplete);
					}
					else
					{
						GameOver();
					}
					break;
				case SecondChanceResult.Extra_Life:
					// Extra_Life skips the ad and goes straight to the ExtraLife handler, ExtraLifeToPlaying.
					_stateMachine.HandleEvent((int)GameEvents.ExtraLife);
					break;
				default:
					GameOver();
					break;
			}
		}

		private void DeclinedToOver()
		{
			//Second chance declined -> Game Over

			GameOver();
		}

		/// <summary>
		/// Clears the flags set when the payout interstitial was shown, which lets Update run
		/// again.
		/// </summary>
		private void InterstitialComplete()
		{
			_showingInterstitial = false;
			Stats.instance.skipNextSessionReset = false;
		}

		private void RewardedVideoComplete(bool videoWatched)
		{
			Stats.instance.skipNextSessionReset = false;
			if (videoWatched)
				_stateMachine.HandleEvent((int)GameEvents.ExtraLife);
			else
				_stateMachine.HandleEvent((int)GameEvents.RewardedVideoSkipped);
		}

		private void VideoSkippedToOver()
		{
			//Rewarded video skipped -> Game Over
			GameOver();
		}

		/// <summary>
		/// The result must be reset here: the Playing state raises Result for any result other than
		/// Unknown, which would end the game again at once.
		/// </summary>
		private void ExtraLifeToPlaying()
		{
			_levelResult = LevelResult.Unknown;
			Core.secondChanceUsed = true;
			GiveSecondChance();
		}

		/// <summary>
		/// Slides the tutorial panel out to the right and removes it when the tween completes.
		/// </summary>
		private void TutorialToPlaying()
		{
			//Tutorial -> Playing
			if (_tutorial != null)
			{
				_tutorial.Destroy();
				Go.to(_tutorial, 0.5f, new TweenConfig().floatProp("x", Core.guiHalfWidth + _tutorial.width , false).setEaseType(EaseType.BackIn).removeWhenComplete());
				_tutorial = null;
			}

			ShowPauseButton();
			SetState((int)GameStates.Playing);
		}

		/// <summary>
		/// Dims the screen to half black over 0.5 s and shows the pause labels. The labels are
		/// built once and kept from being destroyed on removal so they can be reused; their text
		/// and colour are refreshed each time.
		/// </summary>
		private void PlayingToPaused()
		{
			//Playing -> Paused
			if (_cover == null)
			{
				_cover = new FSprite("Blank");
				_cover.width = Futile.screen.width * 1.5f;
				_cover.height = Futile.screen.height * 1.5f;
			}
			_cover.color = Color.black;
			_cover.alpha = 0;
			Go.to(_cover, 0.5f, new TweenConfig().floatProp("alpha", 0.5f, false));
			BallBlastMain.stageGui.AddChild(_cover);
			if (_pauseSpacer == null)
			{
				_pauseSpacer = new FSpacer(FSpacerType.Vertical);
				_pauseSpacer.spacing = Defines.GUI_SPACING*2;
				_labelPaused = new NMLabel(Assets.font, TextManager.GetInstance().GetText("PAUSED"), Defines.textFontSize);
				_labelPaused.shouldDestroyOnRemoveFromStage = false;
				_pauseSpacer.AddChild(_labelPaused);

				_labelTapToContinue = new NMLabel(Assets.font, TextManager.GetInstance().GetText("TAP_TO_CONTINUE"), Defines.textFontSizeTiny);
				_labelTapToContinue.shouldDestroyOnRemoveFromStage = false;
				_pauseSpacer.AddChild(_labelTapToContinue);
			}
			_labelPaused.text = TextManager.GetInstance().GetText("PAUSED");
			_labelPaused.color = ThemeManager.instance.textColor;
			_labelTapToContinue.text = TextManager.GetInstance().GetText("TAP_TO_CONTINUE");
			_labelTapToContinue.color = ThemeManager.instance.textColor;
			_pauseSpacer.UpdatePositions();
			BallBlastMain.stageGui.AddChild(_pauseSpacer);
			_pauseSpacer.alpha = 1;
			
			_labelPaused.alpha = 0;
			Go.to(_labelPaused, 0.3f, new TweenConfig().setDelay(0.25f).floatProp("alpha", 1, false) );
			_labelTapToContinue.alpha = 0;
			Go.to(_labelTapToContinue, 0.3f, new TweenConfig().setDelay(0.25f).floatProp("alpha", 1, false) );

			Debug.Log("state: GameStates.Paused");
			SetState((int)GameStates.Paused);
		}

		/// <summary>
		/// Fades out the cover and labels, removing the cover and spacer. Slow motion restarts from
		/// 0, and Update eases it back toward its target.
		/// </summary>
		private void PausedToPlaying()
		{
			//Unpaused -> Playing
			Debug.Log("state: GameStates.Playing");
			Go.to(_cover, 0.5f, new TweenConfig().floatProp("alpha", 0, false).removeWhenComplete());
			Go.to(_pauseSpacer, 0.5f, new TweenConfig().floatProp("alpha", 0, false).removeWhenComplete());
			Go.to(_labelPaused, 0.5f, new TweenConfig().floatProp("alpha", 0, false));
			Go.to(_labelTapToContinue, 0.5f, new TweenConfig().floatProp("alpha", 0, false));
			Core.slowmo = 0;
			SetState((int)GameStates.Playing);
		}

		/// <summary>
		/// The theme is marked animated and saved before the dialog opens, so
		/// FindFirstUnlockedButUnAnimatedTheme returns the next theme when HandleDialogClosed
		/// chains dialogs.
		/// </summary>
		private void OpenThemeUnlockDialog(ThemeInfo themeInfo)
		{
			themeInfo.unlockAnimationDone = true;
			ThemeData.instance.Save();
			_dialog = new DialogTheme(themeInfo, DialogThemeModes.Unlock);
			_dialog.Show(DialogAnimations.GrowShrink);
			BallBlastMain.stageTabs.AddChild(_dialog);
			_dialog.DialogClosed += HandleDialogClosed;
			_skipNextThemeRandomize = true;
		}

		/// <summary>
		/// Cleans up through _dialog and reads the id from the passed dialog. Closing a theme
		/// dialog opens the next pending unlock, if there is one.
		/// </summary>
		private void HandleDialogClosed(Dialog dialog)
		{
			_dialog.DialogClosed -= HandleDialogClosed;
			_dialog.RemoveFromContainer();
			_dialog = null;
			Menu.instance.UpdateLabels();
			Menu.instance.UpdateProgress();

			if (dialog.dialogId.Equals("DialogTheme"))
			{
				ThemeInfo themeInfo = ThemeData.instance.FindFirstUnlockedButUnAnimatedTheme();
				if (themeInfo != null)
					OpenThemeUnlockDialog(themeInfo);
			}
		}

		/// <summary>
		/// Revives the cannon as invincible and sets Playing directly, so _progress is not reset.
		/// </summary>
		private void GiveSecondChance()
		{
			_cannon.gameOver = false;
			_cannon.MakeInvincible();
			_stateMachine.state = (int)GameStates.Playing;
			ShowPauseButton();
		}

		/// <summary>
		/// Records the finished game in Stats and theme usage, shows the game over HUD, reports
		/// analytics and enters Over. After a Levels win the playfield also rises to _idleY and the
		/// menu tabs open.
		/// </summary>
		private void GameOver()
		{
			Stats.instance.gamesPlayed ++;
			Stats.instance.scorePrevious = Stats.instance.scoreLast;
			Stats.instance.scoreLast = Stats.instance.scoreGame;
			Stats.instance.UpdateRecords();
			Stats.instance.Save();

			ThemeData.instance.IncCurrentThemeUse();
			ThemeData.instance.UpdateUsedThemes();
			ThemeData.instance.CheckForThemesToUnlock();

			CoinBar.instance.ShowCoin(10000, 1);
			
			ScoreBoard.instance.ShowGameOver(0.5f);

			HidePauseButton();

			if (Core.gameMode == GameModes.Levels && _levelResult == LevelResult.Won)
			{
				Go.to(this, 0.5f, new TweenConfig().setDelay(0.25f).floatProp("y", _idleY, false).setEaseType(EaseType.BackOut));
				Menu.instance.OpenTabs();
				if (!Core.positiveDeath)
					Futile.instance.StartDelayedCallback(AddConfettiOld, 0.5f);
			}

			// With positive death, full-screen confetti follows every game over; without it, only
			// a Levels win gets the score board confetti.
			if(Core.positiveDeath)
				Futile.instance.StartDelayedCallback(AddConfetti, 0.5f);

			string eventName = "gameOver";
			var eventProperties = new Dictionary<string, object>();
			eventProperties.Add("score", Stats.instance.scoreGame);
			eventProperties.Add("coinBalance", Stats.instance.coinsBalance);
			eventProperties.Add("bulletFrequencyUpgradesBought", Stats.instance.bulletFrequencyUpgradesBought);
			eventProperties.Add("bulletPowerUpgradesBought", Stats.instance.bulletPowerUpgradesBought);
			eventProperties.Add("coinUpgradesBought", Stats.instance.coinUpgradesBought);
			eventProperties.Add("offlineUpgradesBought", Stats.instance.offlineUpgradesBought);

			UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventProperties);

			if (_levelResult == LevelResult.Won)
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "game", "level_" + Stats.instance.currentLevel, (int)Stats.instance.scoreGame);
			else
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "game", "level_" + Stats.instance.currentLevel, (int)Stats.instance.scoreGame);

			if (Core.gameMode == GameModes.Levels)
				VoodooSauce.OnGameFinished(_levelResult == LevelResult.Won, (float)Stats.instance.scoreGame);
			else
				VoodooSauce.OnGameFinished((float)Stats.instance.scoreGame);
			
			SetState((int)GameStates.Over);
		}

		/// <summary>
		/// Call once after the instance exists: it attaches the game to the stage and hooks
		/// PreUpdate, Update and touch input.
		/// </summary>
		public void Init(FStage stage)
		{
			stage.AddChild(_instance);
			ListenForUpdate(Update);
			ListenForPreUpdate(PreUpdate);
			Futile.touchManager.AddSingleTouchTarget(this);
		}

		/// <summary>
		/// Clears the camera offset and any running shake.
		/// </summary>
		private void ResetPosition()
		{
			Core.offset = Vector2.zero;
			Core.offsetDest = Vector2.zero;
			Core.offsetVelocity = Vector2.zero;
			_gameStage.x = 0;
			_gameStage.y = 0;
			_shaking = false;
			_shakeTime = 0;
			_shakeAmount = 4;
		}

		/// <summary>
		/// Drains each pool by removing its first active object until none is left, which relies on
		/// PutObject taking the object out of objects. Bosses are not pooled and are simply dropped
		/// from the list.
		/// </summary>
		public void CleanUp()
		{
			while (_floaters.objects.Count != 0)
			{
				Floater floater = _floaters.objects[0];
				floater.RemoveFromContainer();
				_floaters.PutObject(floater);
			}
			while (_balls.objects.Count != 0)
			{
				Ball ball = _balls.objects[0];
				ball.RemoveFromContainer();
				_balls.PutObject(ball);
			}
			while (_bosses.Count != 0)
			{
				Boss boss = _bosses[0];
				boss.RemoveFromContainer();
				_bosses.Remove(boss);
			}
			while (_bulletPool.objects.Count != 0)
			{
				Bullet bullet = _bulletPool.objects[0];
				bullet.RemoveFromContainer();
				_bulletPool.PutObject(bullet);
			}
			while (_coins.objects.Count != 0)
			{
				Coin coin = _coins.objects[0];
				coin.RemoveFromContainer();
				_coins.PutObject(coin);
			}
			if (_powerUpContainer != null && _powerUpContainer.stage != null)
				_powerUpContainer.RemoveFromContainer();
		}

		private void InitPlayer()
		{
			_cannon = new Cannon();
			_playerLayer.AddChild(_cannon);
		}

		/// <summary>
		/// Resets the cannon with the selected cannon's data; also called after a random cannon is
		/// picked.
		/// </summary>
		public void UpdateCannon()
		{
			string cannonId = CannonData.instance.GetActiveCannonId();
			CannonInfo cannonInfo = CannonData.instance.GetCannonInfo(cannonId);
			_cannon.Reset(cannonInfo);
		}

		/// <summary>
		/// Resets all per-run state. CleanUp empties the pools, ResetPosition clears shake, and the
		/// cannon is created once and then reset. The mode switch sets fire stats, resets Stats and
		/// refills the weighted bags. Normal and Easy also allow a second chance again, while
		/// Levels keeps secondChanceUsed across levels.
		/// </summary>
		public void StartNewGame()
		{
			CleanUp();
			ResetPosition();
			if (_cannon == null)
				InitPlayer();
			UpdateCannon();
			_spawnTimer = 0;
			_minNrOfBalls = 1 + 0;
			_maxNrOfBalls = 2 + 0;
			_ballsPauseTime = 0;
			_nrOfSpawnedBalls = 0;
			_nrOfSpawnedSmallBallsTotal = 0;
			_nrOfSpawnedBullets = 0;

			_touchedTime = 0;
			_totalBulletPowerCreated = 0;
			_totalBulletPowerNeeded = 0;
			_totalCoinsNeeded = 0;
			_totalCoinsCreated = 0;

			_coinMultiplier = 1;
			_coinMultiplierTimer =  Stats.instance.coinMultiplierTime;

			_levelResult = LevelResult.Unknown;
			_playTimeInLevel = 0;

			Core.slowmo = 1;
			_slowmoDest = 1;
			Core.frozen = false;
			Core.frozenTimer = 0;
			Core.split = false;
			Core.splitTimer = 0;

			_pauseRequested = false;
			_cannon.StopShield();
			HideBorder();
			_warning = false;
			_warningTimer = 0;

			_checkPowerUpSpawn = false;

			_bulletsSubLayer.isVisible = true;
			
			_shuffleBagBallValueMultipliers.Clear();
			_shuffleBagBallSizes.Clear();
			
			switch (Core.gameMode)
			{
				case GameModes.Normal:
					Core.UpdateFireStatsNormal();
					Core.secondChanceUsed = false;
					Stats.instance.ResetForNewGame();
					// Weights 10:4:2:1, so 10 of every 17 draws use the lowest multiplier.
					_shuffleBagBallValueMultipliers.Add(0.03f, 10);
					_shuffleBagBallValueMultipliers.Add(0.06f, 4);
					_shuffleBagBallValueMultipliers.Add(0.09f, 2);
					_shuffleBagBallValueMultipliers.Add(0.12f, 1);

					// Sizes 2 and 3 are twice as common as sizes 1 and 4.
					_shuffleBagBallSizes.Add(1, 2);
					_shuffleBagBallSizes.Add(2, 4);
					_shuffleBagBallSizes.Add(3, 4);
					_shuffleBagBallSizes.Add(4, 2);
					break;
				case GameModes.Easy:
					Core.UpdateFireStatsEasy();
					Core.secondChanceUsed = false;
					Stats.instance.ResetForNewGame();
					_shuffleBagBallValueMultipliers.Add(0.02f, 10);
					_shuffleBagBallValueMultipliers.Add(0.05f, 4);
					_shuffleBagBallValueMultipliers.Add(0.08f, 2);
					_shuffleBagBallValueMultipliers.Add(0.11f, 1);
					_shuffleBagBallSizes.Add(1, 2);
					_shuffleBagBallSizes.Add(2, 4);
					_shuffleBagBallSizes.Add(3, 4);
					_shuffleBagBallSizes.Add(4, 2);
					break;
				case GameModes.Levels:
					Core.UpdateFireStatsLevels();
					Stats.instance.ResetForNewLevel();
					// The max ball count grows by 0.01 per level, capped at 5; level 150 gives
					// 3.5.
					_maxNrOfBalls = 2 + (Stats.instance.currentLevel*0.01f);
					_maxNrOfBalls = Mathf.Min(_maxNrOfBalls, 5);
					_shuffleBagBallValueMultipliers.Add(0.02f, 10);
					_shuffleBagBallValueMultipliers.Add(0.05f, 4);
					_shuffleBagBallValueMultipliers.Add(0.08f, 2);
					_shuffleBagBallValueMultipliers.Add(0.11f, 1);

					_shuffleBagBallSizes.Add(1, 2);
					_shuffleBagBallSizes.Add(2, 4);
					_shuffleBagBallSizes.Add(3, 4);
					_shuffleBagBallSizes.Add(4, 2);
					Stats.instance.ballsNeededInCurrentLevel = CalcBallsNeededForLevel(Stats.instance.currentLevel);
					Debug.Log("ballsNeededInCurrentLevel: " + Stats.instance.ballsNeededInCurrentLevel);
					break;
			}
		}

		/// <summary>
		/// Starts at 20 balls for level 1 and, for each later level, adds a step that shrinks as
		/// the total grows, with a floor per band. Level 2 gives 22 (step becomes 1.9), level 3
		/// gives 23.9 (step 1.8), and level 4 gives 25.7, now in the under-50 band. The total is
		/// truncated to int.
		/// </summary>
		private int CalcBallsNeededForLevel(int levelNr)
		{
			float balls = 20;
			float incBallsPerLevel = 2;
			for (int i = 0; i < levelNr - 1; i++)
			{
				balls += incBallsPerLevel;
				if (balls < 25)
				{
					incBallsPerLevel -= 0.1f;
					incBallsPerLevel = Mathf.Max(incBallsPerLevel, 1);
				}
				else if (balls < 50)
				{
					incBallsPerLevel -= 0.1f;
					incBallsPerLevel = Mathf.Max(incBallsPerLevel, 0.25f);
				}
				else if (balls < 75)
				{
					incBallsPerLevel -= 0.025f;
					incBallsPerLevel = Mathf.Max(incBallsPerLevel, 0.1f);
				}
				else if (balls < 100)
				{
					incBallsPerLevel -= 0.0125f;
					incBallsPerLevel = Mathf.Max(incBallsPerLevel, 0.05f);
				}
				else
				{
					incBallsPerLevel -= 0.00625f;
					incBallsPerLevel = Mathf.Max(incBallsPerLevel, 0.025f);
				}
			}
			
			
			return (int) balls;
		}

		/// <summary>
		/// Takes a pooled floater; Update(0) applies its start state before it is added to the
		/// layer.
		/// </summary>
		public void AddFloater(float x, float y, string text, float baseScale)
		{
			Floater floater = _floaters.GetObject();
			floater.Reset(0.5f, baseScale);
			floater.x = x;
			floater.y = y;
			floater.text = text;
			floater.Update(0);
			_floaterLayer.AddChild(floater);
		}

		/// <summary>
		/// Shows a number prefixed with a dollar sign.
		/// </summary>
		public void AddFloater(float x, float y, int value, float baseScale)
		{
			AddFloater(x, y, "$" + value, baseScale);
		}

		/// <summary>
		/// A new shake replaces any shake still running.
		/// </summary>
		public void Shake(float shakeTime, float shakeAmount)
		{
			_shaking = true;
			_shakeTime = shakeTime;
			_shakeAmount = shakeAmount;
		}

		/// <summary>
		/// Runs before Update. While shaking, each stage gets a fresh random offset within
		/// ±_shakeAmount, and _gameStage also adds the camera offset. topY and bottomY give the
		/// visible vertical range in game units.
		/// </summary>
		public void PreUpdate()
		{
			float shakeX = 0;
			float shakeY = 0;

			if (_shaking)
			{
				if (_shakeTime > 0)
				{
					_shakeTime -= Core.time;
					shakeX = NMRandom.Range(-_shakeAmount, _shakeAmount);
					shakeY = NMRandom.Range(-_shakeAmount, _shakeAmount);
				}
				else
				{
					_shaking = false;
				}
			}
			// The amount decays toward 0 every frame, so a long shake fades as it goes.
			_shakeAmount = NMMath.Merge(_shakeAmount, 0, 7 * Core.time);
			_gameStage.x = Core.offset.x + shakeX;
			_gameStage.y = Core.offset.y + shakeY;
			_gameStageFixed.x = shakeX;
			_gameStageFixed.y = shakeY;
			_guiStage.x = shakeX;
			_guiStage.y = shakeY;
			BallBlastMain.stageBackground.x = shakeX;
			BallBlastMain.stageBackground.y = shakeY;

			Core.topY = -Core.offset.y * Core.gameScaleInv + Core.gameHalfHeight;
			Core.bottomY = -Core.offset.y * Core.gameScaleInv - Core.gameHalfHeight;
		}

		/// <summary>
		/// Reuses a single container. Its hit points are half the bullets per second, at least 5:
		/// 24 per second gives 12, and 6 per second gives 5.
		/// </summary>
		public void AddPowerUp()
		{
			if (_powerUpContainer == null)
				_powerUpContainer = new PowerUpContainer();
			
			int powerUpHitPoints = Stats.instance.bulletsPerSecond / 2;
			powerUpHitPoints = Math.Max(5, powerUpHitPoints);
			_powerUpLayer.AddChild(_powerUpContainer);
			_powerUpContainer.Reset(powerUpHitPoints);
		}

		public void CheckForNewThemeUnlock()
		{
			ThemeData.instance.CheckForThemesToUnlock();
			ThemeInfo themeInfo = ThemeData.instance.FindFirstUnlockedButUnAnimatedTheme();
			if (themeInfo != null)
				OpenThemeUnlockDialog(themeInfo);
		}

		/// <summary>
		/// Advances the effects and recycles finished floaters and obsolete bullets. The loops run
		/// backwards because PutObject removes items from objects.
		/// </summary>
		private void UpdateEffects(float time)
		{
			_particleSystem.Update(Core.time, 0, 0);
			for (int i = _floaters.objects.Count - 1; i >= 0; i--)
			{
				Floater floater = _floaters.objects[i];
				floater.Update(time);
				if (floater.state == FloaterStates.Done)
				{
					floater.RemoveFromContainer();
					_floaters.PutObject(floater);
				}
			}
			
			for (int j = _bulletPool.objects.Count - 1; j >= 0; j--)
			{
				Bullet bullet = _bulletPool.objects[j];
				bullet.Update();
				if (bullet.obsolete)
				{
					bullet.RemoveFromContainer();
					_bulletPool.PutObject(bullet);
				}
			}
			if (_currentThemeEffect != null)
				_currentThemeEffect.Update();
			
			if (_powerUpContainer != null && _powerUpContainer.stage != null)
			{
				_powerUpContainer.Update();
				if (_powerUpContainer.powerUpState == PowerUpStates.Done)
					_powerUpContainer.RemoveFromContainer();
			}
		}

		/// <summary>
		/// Adds Core.coinSpeed * _coinMultiplier to the coins owed, then pays the whole part of the
		/// debt in up to three coins of the largest fitting denominations. Anything unpaid, from a
		/// failed drop roll or the three-coin limit, stays owed for the next pop. With coinSpeed
		/// 2.5, the first pop owes 2 and drops a 2; the second owes 5.0 - 2 = 3 and drops a 2 and a
		/// 1.
		/// </summary>
		public void SpawnCoin(float xPos, float yPos)
		{
			_totalCoinsNeeded += Core.coinSpeed*_coinMultiplier;
			int coinsNeeded = (int) (_totalCoinsNeeded - _totalCoinsCreated);
			// After three coin upgrades, only 80% of pops drop coins.
			int coinDropChance = Stats.instance.coinUpgradesBought > 2 ? 80 : 100;
			if (NMRandom.Int(100) < coinDropChance)
			{
				for( int i = 0; coinsNeeded > 0 && i < 3; i++ )
				{
					int coinValue = 1;
					if (coinsNeeded >= 1000)
						coinValue = 1000;
					else if (coinsNeeded >= 250)
						coinValue = 250;
					else if (coinsNeeded >= 100)
						coinValue = 100;
					else if (coinsNeeded >= 50)
						coinValue = 50;
					else if (coinsNeeded >= 10)
						coinValue = 10;
					else if (coinsNeeded >= 5)
						coinValue = 5;
					else if (coinsNeeded >= 2)
						coinValue = 2;
			
					Coin coin = _coins.GetObject();
					_totalCoinsCreated += coinValue;
					coin.Reset(xPos, yPos, coinValue);
					_coinsLayer.AddChild(coin);
					coinsNeeded -= coinValue;
				}
			}
		}

		/// <summary>
		/// Power-up coins sized by upgrade prices. In average mode the amount is 15–25% of the mean
		/// of the four upgrade prices, at least 50; prices 400, 800, 600 and 200 give 75–125.
		/// Otherwise it is the cheapest upgrade price, at least 100. It is paid in up to 15 coins,
		/// and any remainder is dropped. These coins leave the running coin totals unchanged.
		/// </summary>
		public void SpawnPowerUpCoins(float xPos, float yPos, bool doAveragePrice)
		{
			long coinsNeeded = Stats.instance.CalcCurrentBulletFrequencePrice();
			if (doAveragePrice)
			{
				long totalPrice = Stats.instance.CalcCurrentBulletFrequencePrice() + Stats.instance.CalcCurrentBulletPowerPrice() +
				                  Stats.instance.CalcCurrentCoinUpgradePrice() + Stats.instance.CalcCurrentOfflineUpgradePrice();
				long averagePrice = totalPrice / 4;
				coinsNeeded = (long)(averagePrice * NMRandom.Range(0.15f, 0.25f));
				coinsNeeded = Math.Max(50, coinsNeeded);
			}
			else
			{
				coinsNeeded = Math.Min(coinsNeeded, Stats.instance.CalcCurrentBulletPowerPrice());
				coinsNeeded = Math.Min(coinsNeeded, Stats.instance.CalcCurrentCoinUpgradePrice());
				coinsNeeded = Math.Min(coinsNeeded, Stats.instance.CalcCurrentOfflineUpgradePrice());
				coinsNeeded = Math.Max(100, coinsNeeded);
			}
			for( int i = 0; coinsNeeded > 0 && i < 15; i++ )
			{
				int coinValue = 1;
				if (coinsNeeded >= 1000)
					coinValue = 1000;
				else if (coinsNeeded >= 250)
					coinValue = 250;
				else if (coinsNeeded >= 100)
					coinValue = 100;
				else if (coinsNeeded >= 50)
					coinValue = 50;
				else if (coinsNeeded >= 10)
					coinValue = 10;
				else if (coinsNeeded >= 5)
					coinValue = 5;
				else if (coinsNeeded >= 2)
					coinValue = 2;
		
				Coin coin = _coins.GetObject();
				coin.ResetForPowerUp(xPos, yPos, coinValue);
				_coinsLayer.AddChild(coin);
				coinsNeeded -= coinValue;
			}
		}

		/// <summary>
		/// Size 1 and any size not listed go to _ballsLayer1.
		/// </summary>
		private void AddBall(Ball ball)
		{
			switch (ball.size)
			{
				case 2:
					_ballsLayer2.AddChild(ball);
					break;
				case 3:
					_ballsLayer3.AddChild(ball);
					break;
				case 4:
					_ballsLayer4.AddChild(ball);
					break;
				default:
					_ballsLayer1.AddChild(ball);
					break;
			}
		}

		/// <summary>
		/// Easy spawn. The first ball is size 2, and later sizes come from the bag. Power is the
		/// number of upgrades bought, scaled by a factor that is 0.1 for the first ball, and at
		/// least 2. Every third ball (the 0th, 3rd, 6th…) uses a quarter of the score. The value is
		/// drawn between 1 and max, redrawn up to 10 times while above Core.maxBallValue, and the
		/// third ball gets power added.
		/// </summary>
		public void SpawnBallEasy()
		{
			int power = Stats.instance.bulletFrequencyUpgradesBought + Stats.instance.bulletPowerUpgradesBought;
			power = (int)(power * NMMath.Lerp(0.1f, 1, (_nrOfSpawnedBalls / 5f)));
			power = Math.Max(2, power);
			
			int size = 2;
			if (_nrOfSpawnedBalls != 0)
			{
				size = _shuffleBagBallSizes.Next();
			}

			int min = 1;

			float valueMultiplier = _shuffleBagBallValueMultipliers.Next();
			long score = Stats.instance.scoreGame;
			if (_nrOfSpawnedBalls % 3 == 0)
			{
				score = score / 4;
				score = Math.Max(score, power + 1);
				valueMultiplier = Mathf.Min(valueMultiplier, 0.9f);
			}
			// Value ceiling: score times the multiplier, at least power, then scaled by
			// Core.firePower. Score 1000, multiplier 0.06 and firePower 1.5 give 90.
			int max = (int)(score * valueMultiplier);
			max = Math.Max(power, max);
			max = (int) (max * Core.firePower);
			int value = NMRandom.Range(min, max);
			for( int i = 0; i < 10; i++ )
			{
				if (value <= Core.maxBallValue)
				{
					break;
				}
				value = NMRandom.Range(min, max); //Making sure it's random but not too high to start with
			}
			if (_nrOfSpawnedBalls == 2)
				value = value + power;
			Ball ball = _balls.GetObject();
			ball.Reset(size, value);
			AddBall(ball);
			_nrOfSpawnedBalls ++;
		}

		/// <summary>
		/// Same as SpawnBallEasy, except the score is quartered only while Core.recordMode is set,
		/// not for every third ball.
		/// </summary>
		public void SpawnBallNormal()
		{
			int power = Stats.instance.bulletFrequencyUpgradesBought + Stats.instance.bulletPowerUpgradesBought;
			power = (int)(power * NMMath.Lerp(0.1f, 1, (_nrOfSpawnedBalls / 5f)));
			power = Math.Max(2, power);
			
			int size = 2;
			if (_nrOfSpawnedBalls != 0)
			{
				size = _shuffleBagBallSizes.Next();
			}

			int min = 1;

			float valueMultiplier = _shuffleBagBallValueMultipliers.Next();
			long score = Stats.instance.scoreGame;
			if (Core.recordMode)
			{
				score = score / 4;
				score = Math.Max(score, power + 1);
				valueMultiplier = Mathf.Min(valueMultiplier, 0.9f);
			}

			int max = (int)(score * valueMultiplier);
			max = Math.Max(power, max);
			max = (int) (max * Core.firePower);
			int value = NMRandom.Range(min, max);
			for( int i = 0; i < 10; i++ )
			{
				if (value <= Core.maxBallValue)
				{
					break;
				}
				value = NMRandom.Range(min, max); //Making sure it's random but not too high to start with
			}
			if (_nrOfSpawnedBalls == 2)
				value = value + power;
			Ball ball = _balls.GetObject();
			ball.Reset(size, value);
			AddBall(ball);
			_nrOfSpawnedBalls ++;
		}

		/// <summary>
		/// Levels spawn; stops once the size-1 equivalents spawned reach the level's quota. The
		/// size shrinks until it holds no more balls than are left. Values start at the level
		/// number and scale with the level score plus ten per level and with the fire power at
		/// level start. They are capped at twice Core.maxBallValue, forced to the level number
		/// during the first second, and quartered (at least 1) for the ball that completes the
		/// quota.
		/// </summary>
		public void SpawnBallLevels()
		{
			if (_nrOfSpawnedSmallBallsTotal >= Stats.instance.ballsNeededInCurrentLevel)
				return;
			int power = Stats.instance.bulletFrequencyUpgradesBought + Stats.instance.bulletPowerUpgradesBought;
			power = (int)(power * NMMath.Lerp(0.1f, 1, (_nrOfSpawnedBalls / 5f)));
			power = Math.Max(2, power);
			
			int size = 2;
			if (_nrOfSpawnedBalls != 0)
			{
				size = _shuffleBagBallSizes.Next();
			}

			int nrOfSmallBalls = Stats.instance.ballsNeededInCurrentLevel - _nrOfSpawnedSmallBallsTotal;
			
			while (Core.CalcNrOfContainedBallsForSize(size) > nrOfSmallBalls)
				size--;
			size = Mathf.Max(size, 1);

			int min = Stats.instance.currentLevel;
			float valueMultiplier = _shuffleBagBallValueMultipliers.Next();
			long score = Stats.instance.scoreLevel + Stats.instance.currentLevel*10;
			if (_nrOfSpawnedBalls % 3 == 0)
			{
				score = score / 4;
				score = Math.Max(score, power + 1);
				valueMultiplier = Mathf.Min(valueMultiplier, 0.9f);
			}
			int max = (int)(score * valueMultiplier);
			max = Math.Max(power, max);
			max = (int) (max * Core.firePowerAtStartOfLevel);
			// Keeps the range non-empty once the level minimum reaches max.
			if (min >= max)
				max = min + 1;
			int value = NMRandom.Range(min, max);
			for( int i = 0; i < 10; i++ )
			{
				if (value <= Core.maxBallValue)
				{
					break;
				}
				value = NMRandom.Range(min, max); //Making sure it's random but not too high to start with
			}
			
			value = Mathf.Min(value, Core.maxBallValue*2);

			if (_playTimeInLevel <= 1)
				value = Stats.instance.currentLevel;
			
			float nrOfBalls = Core.CalcNrOfContainedBallsForSize(size);
			if (_nrOfSpawnedSmallBallsTotal + nrOfBalls >= Stats.instance.ballsNeededInCurrentLevel)
			{
				value /= 4;
				value = Mathf.Max(value, 1);
			}
			Ball ball = _balls.GetObject();
			ball.Reset(size, value);
			AddBall(ball);
			_nrOfSpawnedSmallBallsTotal += (int)nrOfBalls;
			_nrOfSpawnedBalls ++;

			// Lets the next Playing update roll for a power-up.
			_checkPowerUpSpawn = true;
		}

		/// <summary>
		/// Mini boss with a fifth of the level's boss power, moved toward the given spot;
		/// NMRandom.Neg sets the direction flag.
		/// </summary>
		public void SpawnBossBall(float xPos, float yPos, int size)
		{
			Boss ball = new BossMini();
			ball.Reset(size, Stats.instance.bossPowerInCurrentLevel/5);
			ball.MoveToLocation(xPos, yPos, (NMRandom.Neg() < 0));
			AddBall(ball);
			_bosses.Add(ball);
		}

		/// <summary>
		/// Nothing spawns in the first half second. On a boss level the main boss appears whenever
		/// no boss exists, sized 15 at level 0 up to 45 at level 150. Its power is
		/// firePowerAtStartOfLevel * bulletsPerSecond * size; at level 75 with 3 and 10 that is 3 *
		/// 10 * 30 = 900. It shows the boss message and a 3 s red warning border. While any boss
		/// exists, no regular ball spawns.
		/// </summary>
		private void SpawnBall()
		{
			if (_playTimeInLevel < 0.5f)
				return;
			if (Stats.instance.IsBossLevel())
			{
				if (_bosses.Count <= 0)
				{
					float bossSize = NMMath.Lerp_clamp_ease(15, 45, Stats.instance.currentLevel/150f, EaseMethods.easeMethodLinear);
					Stats.instance.bossPowerHitsInCurrentLevel = 0;
					Stats.instance.bossPowerInCurrentLevel = (int)(Core.firePowerAtStartOfLevel*Core.bulletsPerSecond*bossSize);
					Boss ball = new BossEight(Stats.instance.bossPowerInCurrentLevel);
					AddBall(ball);
					_bosses.Add(ball);
					BossMessage.instance.Show();
					ShowBorder(_borderWarningColor);
					_warning = true;
					_warningTimer = 3;
				}
			}
			
			if (_bosses.Count > 0)
			{
					return;
			}

			switch (Core.gameMode)
			{
				case GameModes.Easy:
					SpawnBallEasy();
					break;
				case GameModes.Normal:
					SpawnBallNormal();
					break;
				case GameModes.Levels:
					SpawnBallLevels();
					break;
			}
		}
		
		/// <summary>
		/// True while a boss on a boss level is still in its Spawn state.
		/// </summary>
		private bool IsBossAppearing()
		{
			if (Stats.instance.IsBossLevel() && _bosses.Count > 0)
			{
				foreach (Boss boss in _bosses)
				{
					if (boss.ballState == BallStates.Spawn)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fires the bullets owed since the last shot: touch time times bulletsPerSecond, minus
		/// bullets already fired, and at least one. With 10 per second, 0.35 s held and 1 already
		/// fired, that is 2 bullets, 3 units apart around the cannon (offsets -1.5 and +1.5). While
		/// a boss is appearing nothing fires and the touch time restarts.
		/// </summary>
		private void SpawnBullets()
		{
			if (IsBossAppearing())
			{
				_touchedTime = 0;
				return;
			}
			int bulletsCurrentlyNeeded = (int)(_touchedTime * Core.bulletsPerSecond);
			int bulletsToSpawn = bulletsCurrentlyNeeded - _nrOfSpawnedBullets;
			bulletsToSpawn = Math.Max(bulletsToSpawn, 1);
			
			float x = _cannon.x;
			float y = _cannon.y + _cannon.height*1.5f;
			
			float offset = (bulletsToSpawn - 1) * 3 * 0.5f;
			for (int j = 0; j < bulletsToSpawn; j++)
			{
				// Fractional fire power carries over: with firePower 2.5, successive bullets get
				// 2, 3, 2, 3.
				_totalBulletPowerNeeded += Core.firePower;
				int requiredPower = (int) (_totalBulletPowerNeeded - _totalBulletPowerCreated);
				_totalBulletPowerCreated += requiredPower;


				float offsetX = _cannon.x - offset + j*3;
				Bullet bullet = _bulletPool.GetObject();
				bullet.Reset(x, offsetX, y, requiredPower, 0);
				_bulletsLayer.AddChild(bullet);
				_nrOfSpawnedBullets++;
			}

			// Split adds two extra bullets on the sub-layer at full fire power, with mirrored last
			// arguments.
			if (Core.split)
			{
				Bullet bullet = _bulletPool.GetObject();
				bullet.Reset(_cannon.x, _cannon.x, y, (int)Core.firePower, 20);
				_bulletsSubLayer.AddChild(bullet);
				Bullet bullet2 = _bulletPool.GetObject();
				bullet2.Reset(_cannon.x, _cannon.x, y, (int)Core.firePower, -20);
				_bulletsSubLayer.AddChild(bullet2);
			}

			if (bulletsToSpawn > 0)
			{
				SoundPlayer.instance.PlaySound("Fire");
				_cannon.Fire();
			}
		}

		/// <summary>
		/// Dust at the ball's lower edge and a shake, both scaled by ball size.
		/// </summary>
		public void BallHitFloor(Ball b)
		{
			ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Particles/Dust", _particleLayer);
			Effects.InitEmitter_Land_Dust(emitter, new Vector2(b.x, b.y - b.height*0.5f), (7 * b.size));
			Shake(0.25f, 1 * b.size);
		}

		/// <summary>
		/// Acts only while the power-up container is on stage and in Spawn. Each bullet inside its
		/// height band and radius is consumed and deals 1 hit.
		/// </summary>
		private void CheckPowerUpAndBulletCollisions()
		{
			if (_powerUpContainer == null || _powerUpContainer.stage == null || _powerUpContainer.powerUpState != PowerUpStates.Spawn)
				return;
			for (int i = 0; i < _bulletPool.objects.Count; i++)
			{
				Bullet bullet = _bulletPool.objects[i];
				if ( !bullet.obsolete && bullet.y >= _powerUpContainer.y - _powerUpContainer.containerHeight*0.5f &&
				     bullet.y <= _powerUpContainer.y + _powerUpContainer.containerHeight*0.5f &&
				     NMMath.PointIsInsideCircle(bullet.GetPosition(), _powerUpContainer.x, _powerUpContainer.y, _powerUpContainer.containerRadius))
				{
						bullet.obsolete = true;
						SoundPlayer.instance.PlaySound("Ball_Hit");
						Vector2 diff = new Vector2(bullet.x - _powerUpContainer.x, bullet.y - _powerUpContainer.y);
						ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Blank2", _particleLayer);
						Effects.initEmitter_Bullet_Hit(emitter, bullet.GetPosition(), (15), 0.5f, RXColor.GetColorFromHex(0x5D5DFF) ,-RXUtils.GetAngle(diff) );
						_powerUpContainer.Hit(1);

						Shake(0.25f, 2);
					}
			}
		}

		/// <summary>
		/// For each bullet, bosses are tested first and then balls, and the bullet is spent on its
		/// first hit. Hit returns the amount smashed, which goes to the score. A ball at value 0 or
		/// less becomes obsolete: larger ones split into two balls one size smaller with half the
		/// original value each, and size-1 ones count as popped and drop coins. After a split the
		/// bullet loop stops because the pool has changed; obsolete balls and bosses are recycled
		/// at the end.
		/// </summary>
		private void CheckBallAndBulletCollisions()
		{
			bool smashSomething = false;
			bool ballSplit = false;
			for (int i = 0; i < _bulletPool.objects.Count; i++)
			{
				Bullet bullet = _bulletPool.objects[i];
				//Bosses
				for( int j = 0; j < _bosses.Count; j++ )
				{
					Boss boss = _bosses[j];
					if (!bullet.obsolete && boss.ballState != BallStates.Obsolete && boss.CollidesWith(bullet)) //Bullet hit ball
					{
						bullet.obsolete = true;
						SoundPlayer.instance.PlaySound("Ball_Hit");
						Vector2 diff = new Vector2(bullet.x - boss.x, bullet.y - boss.y);
						ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Blank2", _particleLayer);
						Effects.initEmitter_Bullet_Hit(emitter, bullet.GetPosition(), (15), 0.5f, boss.hitColor ,-RXUtils.GetAngle(diff) );

						int nrSmashed = boss.Hit(bullet.power);
						if (boss.isMainBoss)
						{
							// Only the main boss adds to score, and its hit total is capped at its
							// power.
							Stats.instance.scoreGame += nrSmashed;
							Stats.instance.scoreLevel += nrSmashed;
							ScoreBoard.instance.IncScore(nrSmashed);
							Stats.instance.bossPowerHitsInCurrentLevel += nrSmashed;
							if (Stats.instance.bossPowerHitsInCurrentLevel > Stats.instance.bossPowerInCurrentLevel)
								Stats.instance.bossPowerHitsInCurrentLevel = Stats.instance.bossPowerInCurrentLevel;
						}

						if (boss.value <= 0)
						{
							if (_currentThemeEffect != null)
								_currentThemeEffect.BallBlastAt(boss.x, boss.y, boss.size);
							
							boss.ballState = BallStates.Obsolete;

							Shake(0.25f, 2);
							if (boss.isMainBoss)
							{
								if (!Core.disableCoins)
									SpawnPowerUpCoins(boss.x, boss.y, false);
								// The level is won once the main boss has taken hits equal to its
								// power.
								if (Core.gameMode == GameModes.Levels && Stats.instance.bossPowerHitsInCurrentLevel >= Stats.instance.bossPowerInCurrentLevel)
								{
									_levelResult = LevelResult.Won;
									Stats.instance.currentLevelAttempts = 0;
								}
							}
						}
						smashSomething = true;
						break; //Only a hit at a time. (Can't loop through child when removing children..)
					}
				}
				//Balls
				for (int j = _balls.objects.Count - 1; j >= 0; j--)
				{
					Ball ball = _balls.objects[j];
					if (!bullet.obsolete && ball.ballState != BallStates.Obsolete && bullet.y >= ball.y - (ball.height*0.5f) && bullet.y <= ball.y + (ball.height*0.5f) && NMMath.PointIsInsideCircle(bullet.GetPosition(), ball.x, ball.y, ball.radius)) //Bullet hit ball
					{
						bullet.obsolete = true;
						SoundPlayer.instance.PlaySound("Ball_Hit");
						Vector2 diff = new Vector2(bullet.x - ball.x, bullet.y - ball.y);
						ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Blank2", _particleLayer);
						Effects.initEmitter_Bullet_Hit(emitter, bullet.GetPosition(), (15), 0.5f, ball.color ,-RXUtils.GetAngle(diff) );

						int nrSmashed = ball.Hit(bullet.power);
						Stats.instance.scoreGame += nrSmashed;
						Stats.instance.scoreLevel += nrSmashed;
						ScoreBoard.instance.IncScore(nrSmashed);
						if( ball.value <= 0 )
						{
							Stats.instance.ballsBlastedTotal ++;
							SoundPlayer.instance.PlaySound ("Break", NMRandom.Range(1.0f, 1.2f), 1.0f);
							if( ball.size > 1 )
							{
								Ball ball1 = _balls.GetObject();
								// Each half sits left or right of the parent by half the width
								// difference, at the parent's unscaled height.
								ball1.Reset(ball.size - 1, (int) (ball.originalValue/2));
								ball1.Split(ball.x - (ball.width - ball1.width) * 0.5f, ball.unscaledPosY, true);
								AddChild(ball1);
								Ball ball2 = _balls.GetObject();
								ball2.Reset(ball.size - 1, (int) (ball.originalValue/2));
								ball2.Split(ball.x + (ball.width - ball1.width) * 0.5f, ball.unscaledPosY, false);
								AddChild(ball2);
								ballSplit = true;
							}
							else
							{
								Stats.instance.ballsPoppedInCurrentLevel++;
								if (!Core.disableCoins)
									SpawnCoin(ball.x, ball.y);
							}
							if (_currentThemeEffect != null)
								_currentThemeEffect.BallBlastAt(ball.x, ball.y, ball.size);

							Shake(0.25f, 2 * 1);

							smashSomething = true;
							ball.ballState = BallStates.Obsolete;
							break; //Only a hit at a time. (Can't loop through child when removing children..)
						}
					}
				}
				if (ballSplit) //Stop after a split, the ball pool has changed
					break;
			}
			if (smashSomething)
			{
				for (int i = _balls.objects.Count - 1; i >= 0; i--)
				{
					Ball ball = _balls.objects[i];
					if (ball.ballState == BallStates.Obsolete)
					{
						ball.RemoveFromContainer();
						_balls.PutObject(ball);
					}
				}
				for (int i = _bosses.Count - 1; i >= 0; i--)
				{
					Boss boss = _bosses[i];
					if (boss.ballState == BallStates.Obsolete)
					{
						boss.RemoveFromContainer();
						_bosses.Remove(boss);
					}
				}
			}
		}

		/// <summary>
		/// Spikes, a flash and dust at the boss message position, converted into the front effects
		/// layer.
		/// </summary>
		public void AddSmashAt()
		{
			if (_currentThemeEffect != null)
			{
				Vector2 pos = BossMessage.instance.container.LocalToOther(BossMessage.instance.GetPosition(), _effectsLayerFront);
				float scale = 2;
				_currentThemeEffect.AddSpikes(pos.x, pos.y, 10, ThemeManager.instance.effectsColor, 1.0f);
				_currentThemeEffect.AddFlash(pos.x, pos.y, Color.white, scale*0.1f, 3);
				ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Particles/Dust", Core.effectsLayerFront);
				Effects.initEmitter_Blast_Dust(emitter, pos, 12 * scale, new Color(0.8f, 0.8f, 0.8f));
			}
		}

		/// <summary>
		/// Tests the cannon's two top corners against each ball and boss circle. The first contact
		/// loses the level, counts an attempt and returns true. An invincible or shielded cannon
		/// never collides.
		/// </summary>
		private bool CheckBallAndCannonCollisions()
		{
			if (_cannon.isInvincible || _cannon.IsShieldActive())
				return false;
			Vector2 leftEdge = new Vector2(_cannon.x - (_cannon.width*0.5f), _cannon.y + (_cannon.height*0.5f));
			Vector2 rightEdge = new Vector2(_cannon.x + (_cannon.width*0.5f), _cannon.y + (_cannon.height*0.5f));
			foreach(Ball ball in _balls.objects)
			{
				if (NMMath.PointIsInsideCircle(leftEdge, ball.x, ball.y, ball.radius) || NMMath.PointIsInsideCircle(rightEdge, ball.x, ball.y, ball.radius))
				{
					ball.Blink();
					_cannon.Blink();
					_cannon.gameOver = true;
					_levelResult = LevelResult.Lost;
					Stats.instance.currentLevelAttempts++;
					return true;
				}
			}
			foreach( var boss in _bosses)
			{
				if (NMMath.PointIsInsideCircle(leftEdge, boss.x, boss.y, boss.radius) || NMMath.PointIsInsideCircle(rightEdge, boss.x, boss.y, boss.radius))
				{
					boss.Blink();
					_cannon.Blink();
					_cannon.gameOver = true;
					_levelResult = LevelResult.Lost;
					Stats.instance.currentLevelAttempts++;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Counts balls in size-1 equivalents, 2^(size-1) each: two size-3 balls count 8. Sizes
		/// outside 1–5 count 0.
		/// </summary>
		private int CountPotentialNrOfBalls()
		{
			int nrOfBalls = 0;
			foreach (Ball ball in _balls.objects)
			{
				switch (ball.size)
				{
					case 1:
						nrOfBalls += 1;
						break;
					case 2:
						nrOfBalls += 2;
						break;
					case 3:
						nrOfBalls += 4;
						break;
					case 4:
						nrOfBalls += 8;
						break;
					case 5:
						nrOfBalls += 16;
						break;
				}
			}

			return nrOfBalls;
		}

		/// <summary>
		/// Counts balls in the Normal state; Update eases Core.ballAppearSpeed toward 1 when there
		/// are none and toward 0.5 otherwise.
		/// </summary>
		private int CountNormalBalls()
		{
			int nrOfBalls = 0;
			foreach (Ball ball in _balls.objects)
			{
				if (ball.ballState == BallStates.Normal)
					nrOfBalls += 1;
			}

			return nrOfBalls;
		}

		/// <summary>
		/// Blinking always updates. Movement stops while _ballsPauseTime counts down after a loss,
		/// and during SecondChanceGiven or Paused.
		/// </summary>
		private void UpdateBalls()
		{
			foreach( Ball ball in _balls.objects )
				ball.UpdateBlink();
			if (_ballsPauseTime > 0)
			{
				_ballsPauseTime -= Core.time;
				return;
			}
			if (_stateMachine.state == (int)GameStates.SecondChanceGiven || _stateMachine.state == (int)GameStates.Paused)
				return;

			for( int i = _balls.objects.Count - 1; i >= 0; i-- )
			{
				_balls.objects[i].Update();
			}

			for (int i = _bosses.Count - 1; i >= 0; i--)
			{
				_bosses[i].Update();
			}
		}

		/// <summary>
		/// Moves the coins and collects those near the cannon, comparing squared distance with four
		/// times the summed widths. A negative coinValue marks a power-up pickup, which starts a
		/// Shield, a 12 s Freeze with border and particles, or a 15 s Split. Obsolete coins are
		/// recycled with no payout.
		/// </summary>
		private void UpdateCoins()
		{
			if (_stateMachine.state == (int)GameStates.Paused)
				return;

			for( int i = _coins.objects.Count - 1; i >= 0; i-- )
			{
				Coin coin = _coins.objects[i];
				coin.Update();
				if (NMMath.calcSquaredDistance(coin.x, coin.y, _cannon.x, _cannon.y) < (coin.width + _cannon.width)*4)
				{
					if (coin.coinValue < 0)
					{
						switch (coin.powerUpType)
						{
							case PowerUpTypes.Shield:
								AddFloater(coin.x, coin.y, TextManager.GetInstance().GetText("SHIELD"), 0.35f);
								_cannon.ActivateShield();
								break;
							case PowerUpTypes.Freeze:
								AddFloater(coin.x, coin.y, TextManager.GetInstance().GetText("FREEZE"), 0.35f);
								Core.frozenTimer = 12;
								Core.frozen = true;
								ParticleEmitter emitterL = _particleSystem.AddParticleEmitter("Particles/Freeze", _particleLayer);
								Effects.InitEmitter_Freeze(emitterL, -Core.gameHalfWidth);
								ParticleEmitter emitterR = _particleSystem.AddParticleEmitter("Particles/Freeze", _particleLayer);
								Effects.InitEmitter_Freeze(emitterR, Core.gameHalfWidth);
								ShowBorder(_borderFreezeColor);
								break;
							case PowerUpTypes.Split:
								AddFloater(coin.x, coin.y, TextManager.GetInstance().GetText("SPLIT"), 0.35f);
								Core.split = true;
								Core.splitTimer = 15;
								break;
						}
					}
					else
					{
						if (!Core.hideFloaters)
							AddFloater(coin.x, coin.y, coin.coinValue, 0.35f);
						SoundPlayer.instance.PlaySound("Coin");
						CoinBar.instance.CoinCollected(coin, (_stateMachine.state == (int)GameStates.Playing ? 3 : 100000));
					}
					coin.RemoveFromContainer();
					_coins.PutObject(coin);
				}
				else if (coin.obsolete)
				{
					coin.RemoveFromContainer();
					_coins.PutObject(coin);
				}
			}
		}

		/// <summary>
		/// If enabled, picks a random unlocked theme, except right after an unlock dialog; the skip
		/// flag is cleared either way.
		/// </summary>
		private void RandomizeTheme()
		{
			if (Settings.instance.randomizeTheme)
			{
				if (!_skipNextThemeRandomize)
				{
					ThemeInfo themeInfo = ThemeData.instance.GetRandomUnlockedThemeInfo();
					if (themeInfo != null)
					{
						themeInfo.selected = true;
						ThemeData.instance.Save();
						ThemeManager.instance.SwitchToTheme(themeInfo.themeId, false);
					}
				}
			}

			_skipNextThemeRandomize = false;
		}

		/// <summary>
		/// If enabled, picks a random unlocked cannon, saves it as active and resets the cannon
		/// with it.
		/// </summary>
		private void RandomizeCannon()
		{
			if (Settings.instance.randomizeCannon)
			{
				CannonInfo cannonInfo = CannonData.instance.GetRandomUnlockedCannonInfo();
				if (cannonInfo != null)
				{
					Settings.instance.activeCannon = cannonInfo.cannonId;
					Settings.instance.Save();
					UpdateCannon();
				}
			}
		}

		/// <summary>
		/// Swaps in a fresh ball pool; only balls from the new pool are counted and updated
		/// afterwards.
		/// </summary>
		public void ResetBalls()
		{
			_balls = new ObjectPool<Ball>(() => new Ball(), 100);
		}

		/// <summary>
		/// Chooses with equal odds among coins and each power-up not already active. Coins drop at
		/// once; the other types drop as a pickup coin carrying the type.
		/// </summary>
		public void AddPowerUpOnSpot(float x, float y)
		{
			_shuffleBagPowerUpTypes.Clear();
			_shuffleBagPowerUpTypes.Add(PowerUpTypes.Coins, 1);
			if (!_cannon.IsShieldActive())
				_shuffleBagPowerUpTypes.Add(PowerUpTypes.Shield, 1);
			if(!Core.frozen)
				_shuffleBagPowerUpTypes.Add(PowerUpTypes.Freeze, 1);
			if(!Core.split)
				_shuffleBagPowerUpTypes.Add(PowerUpTypes.Split, 1);

			if (_shuffleBagPowerUpTypes.Size() <= 0)
				return;

			PowerUpTypes powerUpType = _shuffleBagPowerUpTypes.Next();
			switch (powerUpType)
			{
				case PowerUpTypes.Coins:
					SpawnPowerUpCoins( x, y, true);
					break;
				case PowerUpTypes.Shield:
				case PowerUpTypes.Freeze:
				case PowerUpTypes.Split:
					Coin coin = _coins.GetObject();
					coin.Reset(x, y, powerUpType);
					_coinsLayer.AddChild(coin);
					break;
			}
		}
		
		/// <summary>
		/// Creates the back confetti once, moved to the back of the power-up layer, then throws 20
		/// pieces whose horizontal speed is centred on speedX.
		/// </summary>
		public void AddConfettiOnSpot(float x, float y, float speedX)
		{
			if (_confettiBack == null)
			{
				_confettiBack = new Confetti(100);
				_powerUpLayer.AddChild(_confettiBack);
				_confettiBack.MoveToBack();
			}

			FAtlasElement element = Futile.atlasManager.GetElementWithName("Blank");
			for( int i = 0; i < 20; i++ )
			{
				float nrX = NMRandom.Range(-50, 50) + speedX;
				float nrY = NMRandom.Range(-25, 0);
				_confettiBack.AddConfetti( x, y, nrX, nrY, element, _confettiColors.Next(), 0.5f);
			}
		}
		
		/// <summary>
		/// Full-screen confetti: 60 pieces anywhere in the game area, then 25 sparkle pairs
		/// entering from both sides toward the middle. Reset runs before each batch.
		/// </summary>
		public void AddConfetti()
		{
			if (_confetti == null)
			{
				_confetti = new Confetti(100);
				AddChild(_confetti);
			}
			
			_confetti.Reset();

			FAtlasElement element = Futile.atlasManager.GetElementWithName("Blank");
			for( int i = 0; i < 60; i++ )
			{
				float nrX = NMRandom.Range(-Core.gameHalfWidth, Core.gameHalfWidth);
				float nrY = NMRandom.Range(-Core.gameHalfHeight, Core.gameHalfHeight);
				_confetti.AddConfetti( nrX, nrY, element, _confettiColors.Next(), 1f);
			}
			element = Futile.atlasManager.GetElementWithName("Particles/Sparkle");
			for( int i = 0; i < 25; i++ )
			{
				float xPos = -Core.gameHalfWidth + NMRandom.Range(-20, 0);
				float yPos = NMRandom.Range(-Core.gameHalfHeight, Core.gameHalfHeight);
				float speedX = NMRandom.Range(50, 150);
				float speedY = NMRandom.Range(-25, 150);
				_confetti.AddConfetti( xPos, yPos, speedX, speedY, element, _confettiColors.Next(), 0.5f);
				_confetti.AddConfetti( xPos + Core.gameWidth + 20, yPos, -speedX, speedY, element, _confettiColors.Next(), 0.5f);
			}
		}
		
		/// <summary>
		/// Older variant: 40 pieces around the score board's game over position.
		/// </summary>
		public void AddConfettiOld()
		{
			if (_confetti == null)
			{
				_confetti = new Confetti(40);
				AddChild(_confetti);
			}
			
			_confetti.Reset();

			FAtlasElement element = Futile.atlasManager.GetElementWithName("Blank");
			for (int i = 0; i < 40; i++)
			{
				float nrX = NMRandom.Range(-ScoreBoard.instance.halfWidth, ScoreBoard.instance.halfWidth);
				float nrY = NMRandom.Range(-ScoreBoard.instance.height, ScoreBoard.instance.height);
				_confetti.AddConfetti(nrX, ScoreBoard.instance.gameOverY + nrY, element, _confettiColors.Next(), 1f);
			}
		}

		/// <summary>
		/// Per-frame loop, halted while an interstitial or a menu dialog is up. Shared timers run
		/// first (slow motion, effects, balls, coins, warning, freeze and split), then the current
		/// state's logic.
		/// </summary>
		public void Update()
		{
			if (_showingInterstitial || Menu.instance.dialogOpen)
				return;

			// _slowmoDest returns to 1 each frame; only the Playing state lowers it again.
			Core.slowmo = NMMath.Merge(Core.slowmo, _slowmoDest, 1.0f*Time.smoothDeltaTime);
			_slowmoDest = 1;
			UpdateEffects(Core.time);
			UpdateBalls();
			UpdateCoins();
			_cannon.UpdateEffects();
			
			if (_warning)
			{
				_warningTimer -= Core.time;
				_borderProgress += Core.time * 4;
				// Alpha pulses between 0.2 and 0.5. The phase grows by 4 per second, giving four
				// pulses a second.
				SetBorderColor(_borderWarningColor, Mathf.Cos(_borderProgress * Mathf.PI*2)*0.15f + 0.35f);
				if (_warningTimer <= 0)
				{
					_warning = false;
					HideBorder();
				}
			}
			
			if (Core.frozen)
			{
				Core.frozenTimer -= Core.time;
				// The freeze border pulses only during the last second of the freeze.
				if (Core.frozenTimer < 1f)
				{
					_borderProgress += Core.time * 4;
					SetBorderColor(_borderFreezeColor, Mathf.Cos(_borderProgress * Mathf.PI*2)*0.15f + 0.35f);
				}
				if (Core.frozenTimer <= 0)
				{
					Core.frozen = false;
					HideBorder();
				}
			}
			if (Core.split)
			{
				Core.splitTimer -= Core.time;
				// During the last 2 s the split bullets blink: the phase grows by 5 per second and
				// the layer shows on even whole numbers, toggling every 0.2 s.
				if (Core.splitTimer < 2f)
				{
					_splitProgress += Core.time * 5;
					_bulletsSubLayer.isVisible = ((int)_splitProgress % 2 == 0);
				}
				if (Core.splitTimer <= 0)
				{
					_bulletsSubLayer.isVisible = true;
					Core.split = false;
				}
			}
			if (_confetti != null)
				_confetti.Update(Core.time*0.7f, 0);
			if (_confettiBack != null)
				_confettiBack.Update(Core.time*0.7f, 0);
			switch( _stateMachine.state )
			{
				case (int)GameStates.Init:
					_stateMachine.HandleEvent((int)GameEvents.Next);
					break;
				case (int)GameStates.Idle:
					// A touch on the lower half of the game stage starts play.
					if( Core.touched & Core.touchPos.y < 0 )
						_stateMachine.HandleEvent((int)GameEvents.Resume);
					_cannon.UpdateTutorial();
					_payoutTimer += Core.time;
					if (_payoutTimer >= 1.0f)
					{
						DoOfflinePayoutCheck();
						_payoutTimer = 0;
					}
					break;
				case (int)GameStates.Playing_Done:
					_progress += Core.time;
					// After 3 s of waiting for the next level, the tutorial panel slides in from
					// the left.
					if (_progress > 3 && _tutorial == null)
					{
						_tutorial = new Tutorial();
						_tutorial.x = -Core.gameWidth;
						_tutorial.x = -Core.guiHalfWidth - _tutorial.width;
						BallBlastMain.stageGui.AddChild(_tutorial);
						Go.to(_tutorial, 0.5f, new TweenConfig().setDelay(0.25f).floatProp("x", 0, false).setEaseType(EaseType.BackIn));
					}
					break;
				case (int)GameStates.Playing:
					if (Core.touched == false && Core.slowmoEnabled)
					{
						_slowmoDest = 0.65f;
					}

					if (Core.pauseEnabled && _pauseRequested)
					{
						_pauseRequested = false;
						_stateMachine.HandleEvent((int)GameEvents.PauseButtonPressed);
					}
					Stats.instance.playTimeWithNoFreeUpgrade += Core.time;
					_playTimeInLevel += Core.time;
					
					// The timer is topped up rather than reset, so any overshoot carries into the
					// next interval.
					_coinMultiplierTimer -= Core.time;
					if (_coinMultiplierTimer <= 0)
					{
						_coinMultiplier += Stats.instance.coinMultiplier;
						_coinMultiplierTimer += Stats.instance.coinMultiplierTime;
					}
					
					_cannon.Update();
					// Spawning compares the size-1 equivalent count with a min and max that grow
					// while playing. Easy and Levels add 0.04 and 0.08 per second, up to 4 and 8;
					// Normal adds 0.07 and 0.12 with no cap.
					int nrOfBalls = CountPotentialNrOfBalls();
					if (Core.gameMode == GameModes.Easy)
					{
						_minNrOfBalls += 0.04f * Core.time;
						_maxNrOfBalls += 0.08f * Core.time;
						_minNrOfBalls = Mathf.Min(_minNrOfBalls, 4);
						_maxNrOfBalls = Mathf.Min(_maxNrOfBalls, 8);
					}
					else if (Core.gameMode == GameModes.Levels)
					{
						if (Core.gameMode != GameModes.Normal)
						{
							_minNrOfBalls += 0.04f * Core.time;
							_maxNrOfBalls += 0.08f * Core.time;
							_minNrOfBalls = Mathf.Min(_minNrOfBalls, 4);
							_maxNrOfBalls = Mathf.Min(_maxNrOfBalls, 8);
						}
					}
					else
					{
						_minNrOfBalls += 0.07f * Core.time;
						_maxNrOfBalls += 0.12f * Core.time;
					}

					int normalNrOfBalls = CountNormalBalls();
					if (normalNrOfBalls == 0)
					{
						Core.ballAppearSpeed = NMMath.Merge(Core.ballAppearSpeed, 1, 10*Core.time);
					}
					else
					{
						Core.ballAppearSpeed = NMMath.Merge(Core.ballAppearSpeed, 0.5f, 10*Core.time);
					}
					
					_spawnTimer -= Core.time;
					// A ball spawns when the timer runs out or too few balls are on screen, but
					// never at or above the max; the next timer is 2.5–5 s.
					if (_spawnTimer <= 0 || nrOfBalls < _minNrOfBalls)
					{
						if (nrOfBalls < _maxNrOfBalls)
						{
							SpawnBall();
							_spawnTimer = NMRandom.Range(2.5f, 5);
						}
					}

					if (_checkPowerUpSpawn)
					{
						_checkPowerUpSpawn = false;
						if (Core.powerUpsEnabled && !Stats.instance.IsBossLevel() && Stats.instance.currentLevel > 2)
						{
							if (_powerUpContainer == null || _powerUpContainer.stage == null)
							{
								// The chance is 12% plus one point per failed attempt at this
								// level, capped at 20%. It applies only from level 3 on, off boss
								// levels, with no container on stage and balls still to spawn.
								int chance = 12 + Stats.instance.currentLevelAttempts;
								chance = Math.Min(chance, 20);
								bool spawnPowerUp = NMRandom.Int(100) < chance;
							
								if (_nrOfSpawnedSmallBallsTotal < Stats.instance.ballsNeededInCurrentLevel && spawnPowerUp)
								{
									AddPowerUp();
								}
							}
						}
					}

					if (Core.touched)
					{
						_touchedTime += Core.time;
						
						_fireTimer -= Core.time;
						if (_fireTimer <= 0)
						{
							SpawnBullets();
							_fireTimer = Core.fireInterval;
						}
					}

					CheckBallAndBulletCollisions();
					CheckPowerUpAndBulletCollisions();
					
					// Levels win: the quota is popped and no ball is left. The cannon check runs
					// next, so a hit in the same frame turns the result into a loss.
					if (Core.gameMode == GameModes.Levels && Stats.instance.ballsPoppedInCurrentLevel >= Stats.instance.ballsNeededInCurrentLevel && _balls.objects.Count <= 0)
					{
						_levelResult = LevelResult.Won;
						Stats.instance.currentLevelAttempts = 0;
					}
					if( CheckBallAndCannonCollisions() == true )
					{
						SoundPlayer.instance.PlaySound ("Hit");
					}
					
					
					// Any result, win or loss, moves the game to Over through PlayingToOver.
					if (_levelResult != LevelResult.Unknown)
					{
						_stateMachine.HandleEvent((int)GameEvents.Result);
					}
					break;
				case (int)GameStates.SecondChanceGiven:
					_cannon.Update();
					_cannon.UpdateBlink();
					break;
				case (int)GameStates.Over:
					_cannon.UpdateBlink();
					// In Levels, _progress stops at 10, so the 30-second automatic Next fires only
					// in the other modes; there a tap ends Over.
					float prevProgress = _progress;
					_progress += Core.time;

					if (Core.gameMode == GameModes.Levels)
					{
						if (_levelResult == LevelResult.Won)
						{
							_cannon.Update();
						}
						_progress = Mathf.Min(10, _progress);
					}
					
					// After a win, leftover bosses pop one at a time every 0.35 s.
					if (_bosses.Count > 0 && _levelResult == LevelResult.Won)
					{	
						_bossPopTimer += Core.time;
						if (_bossPopTimer > 0.35f)
						{
							Boss boss = _bosses[0];
							if (_currentThemeEffect != null)
								_currentThemeEffect.BallBlastAt(boss.x, boss.y, boss.size);
							boss.RemoveFromContainer();
							_bosses.Remove(boss);
							_bossPopTimer = 0;
						}
					}
					

					// The level counter advances once, when _progress crosses 0.5 after a win, and
					// the upgrade counts at level start are saved with it.
					if (prevProgress < 0.5f && _progress >= 0.5f && _levelResult == LevelResult.Won)
					{
						Stats.instance.currentLevel++;
						Stats.instance.bulletFrequencyUpgradesBoughtAtLevelStart = Stats.instance.bulletFrequencyUpgradesBought;
						Stats.instance.bulletPowerUpgradesBoughtAtLevelStart = Stats.instance.bulletPowerUpgradesBought;
						Stats.instance.Save();
					}

					if (_progress > 30)
					{
						_stateMachine.HandleEvent((int)GameEvents.Next);
					}
					break;
				case (int)GameStates.Payout:
					float prevVal = _progress;
					// Payout runs at double speed, so the cover reaches full black at _progress 1,
					// after half a second.
					_progress += Core.time*2;
					_cover.alpha = NMMath.Lerp(0, 1, NMMath.C_curve(_progress));

					// At the midpoint, behind the cover, the scene is rebuilt. Particles are
					// flushed and the theme and cannon may be randomized; then either the next
					// level is prepared or the menu returns. An interstitial may show, and
					// StartNewGame resets the run.
					if (prevVal < 0.5f && _progress >= 0.5f)
					{
						_particleSystem.Flush();
						if (Core.gameMode != GameModes.Levels || (Core.gameMode == GameModes.Levels && _levelResult == LevelResult.Won))
						{
							RandomizeTheme();
							RandomizeCannon();
						}

						if (Core.gameMode == GameModes.Levels && _levelResult == LevelResult.Won)
						{
							_goToNextLevel = true;
							Go.to(this, 0.5f, new TweenConfig().floatProp("y", _playingY, false).setEaseType(EaseType.BackOut));
							ScoreBoard.instance.ShowGame();
						}
						else
						{
							Menu.instance.Open(false);
							Background.instance.UpdateColors();
							ScoreBoard.instance.Hide();
							CoinBar.instance.autoUpdateBalance = true;
							if (Core.extraLivesEnabled)
								HeartBar.instance.ShowHearts(10000, 0);
							y = _idleY;
							Stats.instance.ResetForNewGame();
						}

						// These flags stop Update and mark the session until InterstitialComplete
						// clears them.
						if (!Core.adsDisabledFromSecretPopup && VoodooSauce.IsInterstitialAvailable())
						{
							_showingInterstitial = true;
							Stats.instance.skipNextSessionReset = true;
							VoodooSauce.ShowInterstitial(InterstitialComplete);
						}

						StartNewGame();
					}

					// The transition waits for _progress 1 and for either the menu being open or a
					// pending next level.
					if (Menu.instance.menuState == MenuStates.Open || _goToNextLevel)
					{
						if (_progress >= 1)
							_stateMachine.HandleEvent((int)GameEvents.Next);
					}
					break;
			}
		}

		/// <summary>
		/// Converts the touch into game stage coordinates for aiming. A touch also resumes from
		/// Playing_Done or Paused, and in Over after 2 s it sets the cannon's game over flag. It
		/// always claims the touch.
		/// </summary>
		public bool HandleSingleTouchBegan(FTouch touch)
		{
			Core.touched = true;
			Core.touchPos = _gameStage.OtherToLocal(BallBlastMain.stageTransition, touch.position);
			Core.touchTime = Time.timeSinceLevelLoad;
			_pauseRequested = false;

			if (_stateMachine.state == (int)GameStates.Playing_Done)
			{
				_stateMachine.HandleEvent((int)GameEvents.Resume);
			}

			if (_stateMachine.state == (int)GameStates.Over)
			{
				if (_progress > 2)
					_cannon.gameOver = true;
			}

			if (_stateMachine.state == (int)GameStates.Paused)
			{
				_stateMachine.HandleEvent((int)GameEvents.Next);
			}

			return true;
		}

		public void HandleSingleTouchMoved(FTouch touch)
		{
			Core.touchPos = _gameStage.OtherToLocal(BallBlastMain.stageTransition, touch.position);
		}

		/// <summary>
		/// A tap shorter than 0.2 s in Over, after 1.5 s, raises Next and moves on to payout.
		/// </summary>
		public void HandleSingleTouchEnded(FTouch touch)
		{
			if (_stateMachine.state == (int)GameStates.Over && _progress > 1.5f && Time.timeSinceLevelLoad - Core.touchTime < 0.2f)
				_stateMachine.HandleEvent((int)GameEvents.Next);
			Core.touched = false;
		}

		public void HandleSingleTouchCanceled(FTouch touch)
		{
			Core.touched = false;
		}

		/// <summary>
		/// Top edge of the background top sprite in parent coordinates, including this container's
		/// y; backgroundGroundY is its lower edge.
		/// </summary>
		public float backgroundTopY
		{
			get { return y + _backgroundSpacer.y + _backgroundTop.y + (_backgroundTop.height*0.5f); }
		}

		public float backgroundGroundY
		{
			get { return y + _backgroundSpacer.y + _backgroundTop.y - (_backgroundTop.height*0.5f); }
		}

		/// <summary>
		/// The same lower edge in this container's own coordinates, without its y.
		/// </summary>
		public float backgroundSceneElementsBaseY
		{
			get
			{
				return _backgroundSpacer.y + _backgroundTop.y - (_backgroundTop.height*0.5f);
			}
		}

		public float backgroundTopScale
		{
			get { return _backgroundTop.scale; }
		}

		/// <summary>
		/// Set from outside to ask for a pause; the Playing state turns it into PauseButtonPressed
		/// when pause is enabled.
		/// </summary>
		public bool pauseRequested
		{
			get
			{
				return _pauseRequested;
			}
			set
			{
				_pauseRequested = value;
			}
		}

		public int state
		{
			get { return  _stateMachine.state; }
		}

		public int nrOfActiveBalls
		{
			get { return _balls.objects.Count; }
		}

		public int nrOfActiveBosses
		{
			get { return _bosses.Count; }
		}

    }
}
