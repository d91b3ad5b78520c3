using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// The start: the engine calls it. Sets up Futile and the stages, loads assets, saved data and
	/// texts, fills the Core sizes and starts the game. Each frame it sets Core.time.
	/// </summary>
	public class BallBlastMain : MonoBehaviour
	{
		// The stages, in draw order (later ones are in front).
		public static FStage stageBackground;
		public static FStage stageGame;
		public static FStage stageGameFixed;
		public static FStage stageGameGui;
		public static FStage stageGui;
		public static FStage stageTabs;
		public static FStage stageMessageBar;
		public static FStage stageTransition;

		// The GUI is laid out for a screen this many points wide and scaled to the real width.
		private const float _guiBaseWidth = 640f;

		void Start()
		{
			Futile.instance = gameObject.AddComponent<Futile>();
			FutileParams fparams = new FutileParams(false, false, true, false);
			Futile.instance.Init(fparams);

			Futile.AddStage(stageBackground = new FStage("Background"));
			Futile.AddStage(stageGame = new FStage("Game"));
			Futile.AddStage(stageGameFixed = new FStage("GameFixed"));
			Futile.AddStage(stageGameGui = new FStage("GameGui"));
			Futile.AddStage(stageGui = new FStage("Gui"));
			Futile.AddStage(stageTabs = new FStage("Tabs"));
			Futile.AddStage(stageMessageBar = new FStage("MessageBar"));
			// Touch positions are read in this stage's space, so it keeps scale 1 at the origin.
			Futile.AddStage(stageTransition = new FStage("Transition"));

			// Core's static fields read Futile.screen, so Core is first touched after Futile.Init.
			Core.guiScale = Futile.screen.width / _guiBaseWidth;
			Core.guiScaleInv = 1 / Core.guiScale;
			Core.guiWidth = Futile.screen.width * Core.guiScaleInv;
			Core.guiHeight = Futile.screen.height * Core.guiScaleInv;
			Core.guiHalfWidth = Core.guiWidth * 0.5f;
			Core.guiHalfHeight = Core.guiHeight * 0.5f;
			stageGui.scale = Core.guiScale;
			stageTabs.scale = Core.guiScale;
			// The safe area is in pixels with its origin at the bottom left.
			Rect safeArea = JalneRenExternal.GetSafeArea();
			Core.safeAreaTop = (Screen.height - safeArea.yMax) / Futile.displayScale;
			Core.safeAreaBottom = safeArea.y / Futile.displayScale;

			Assets.instance.Load();

			// Settings first: the theme and cannon data read the active ids from it.
			Settings.instance.Load();
			Stats.instance.Load();
			ThemeData.instance.Load();
			CannonData.instance.Load();
			OfflineManager.instance.Load();
			Core.gameMode = Stats.instance.levelModeEnabed ? GameModes.Levels : GameModes.Normal;

			// The saved language, else the system's; LoadLanguage takes the first for one without texts.
			string language = Settings.instance.language;
			if (string.IsNullOrEmpty(language))
				language = JalneRenExternal.GetSystemLanguage();
			TextManager.GetInstance().LoadLanguage(language);

			BallBlastGame.instance.Init(stageGame);
			Background.instance.UpdateColors();
		}

		void Update()
		{
			// Core.time is this frame's step; slowmo eases it down (0 stops the game).
			Core.time = Time.deltaTime * Core.slowmo;
			MessageBar.instance.Update(Time.deltaTime);
		}

		// The engine calls this when the app goes to the background (true) and when it comes back:
		// a round in play pauses, and the time away is paid as at a start.
		void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
				BallBlastGame.instance.pauseRequested = true;
			else
				OfflineManager.instance.Load();
		}
	}
}
