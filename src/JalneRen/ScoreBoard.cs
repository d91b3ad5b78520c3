using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// Score of the running game at the top of the game GUI stage, counting up toward the points
	/// scored, with the level progress under it in Levels mode. At game over it moves to the
	/// middle, grows and shows the record line.
	/// </summary>
	public class ScoreBoard : FContainer
	{
		private static ScoreBoard _instance;

		private FLabel _scoreLabel;
		private NMLabel _recordLabel;
		private LevelProgress _levelProgress;

		private long _score;
		private long _shownScore = -1;
		private float _delay;
		private float _destY;
		private float _destScale = 1;
		private float _gameY;
		private float _closedY;
		private float _gameOverY;

		public ScoreBoard()
		{
			_scoreLabel = new FLabel("Font_Score", "0");
			AddChild(_scoreLabel);

			_recordLabel = new NMLabel(Assets.font, string.Empty, Defines.textFontSizeSmall);
			_recordLabel.shouldDestroyOnRemoveFromStage = false;
			_recordLabel.y = -_scoreLabel.textRect.height * 0.5f - Defines.GUI_SPACING * 2f;
			_recordLabel.isVisible = false;
			AddChild(_recordLabel);

			_levelProgress = new LevelProgress();
			_levelProgress.y = -_scoreLabel.textRect.height * 0.5f - _levelProgress.height * 0.5f - Defines.GUI_SPACING;
			_levelProgress.isVisible = false;
			AddChild(_levelProgress);

			_gameY = Core.gameHalfHeight - (Core.safeAreaTop + Defines.GUI_SPACING * 4f) * Core.gameScaleInv - _scoreLabel.textRect.height * 0.5f;
			_closedY = Core.gameHalfHeight + _scoreLabel.textRect.height * 2f;
			_gameOverY = Core.gameHalfHeight * 0.35f;
			y = _destY = _closedY;
			isVisible = false;

			BallBlastMain.stageGameGui.AddChild(this);
			ListenForUpdate(Update);
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			UpdateColors();
		}

		public static ScoreBoard instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ScoreBoard();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Slides in at the top with the score of the game so far; a new level restarts the level
		/// progress.
		/// </summary>
		public void ShowGame()
		{
			_score = Stats.instance.scoreGame;
			_shownScore = -1;
			_delay = 0;
			_destY = _gameY;
			_destScale = 1;
			isVisible = true;
			_recordLabel.isVisible = false;

			_levelProgress.isVisible = Core.gameMode == GameModes.Levels;
			if (_levelProgress.isVisible)
			{
				_levelProgress.Reset(Stats.instance.currentLevel);
			}
		}

		public void IncScore(int points)
		{
			_score += points;
		}

		/// <summary>
		/// After delay seconds: moves to the middle, grows and shows a new record or the record to
		/// beat. Stats already hold this game's result.
		/// </summary>
		public void ShowGameOver(float delay)
		{
			_score = Stats.instance.scoreGame;
			_delay = delay;
			_destY = _gameOverY;
			_destScale = 1.5f;

			bool newRecord = Stats.instance.scoreLast > 0 && Stats.instance.scoreLast >= Stats.instance.scoreRecord && Stats.instance.scoreRecord > Stats.instance.scoreRecordPrevious;
			if (newRecord)
			{
				_recordLabel.text = TextManager.GetInstance().GetText("NEW_RECORD");
			}
			else
			{
				_recordLabel.text = string.Format(TextManager.GetInstance().GetText("BEST"), Stats.instance.scoreRecord.ToString("#,##0"));
			}
		}

		public void Hide()
		{
			_delay = 0;
			_destY = _closedY;
			_destScale = 1;
		}

		private void UpdateColors()
		{
			_scoreLabel.color = ThemeManager.instance.textColor;
			_recordLabel.color = ThemeManager.instance.gameOverHightLightColor;
			_levelProgress.UpdateColors();
		}

		private void Update()
		{
			if (!isVisible)
			{
				return;
			}

			if (_delay > 0)
			{
				_delay -= Core.time;
			}
			else
			{
				y = NMMath.Merge(y, _destY, 10 * Core.time);
				scale = NMMath.Merge(scale, _destScale, 10 * Core.time);
				_recordLabel.isVisible = _destY == _gameOverY;
				if (_destY == _closedY && Mathf.Abs(y - _closedY) < 1)
				{
					isVisible = false;
				}
			}

			// Counts up a fifth of the remaining points each frame; the last few come at once.
			if (_shownScore != _score)
			{
				long step = (long)((_score - _shownScore) * 0.2f);
				_shownScore = step > 0 && _shownScore >= 0 ? _shownScore + step : _score;
				_scoreLabel.text = _shownScore.ToString("#,##0");
			}
		}

		public float halfWidth
		{
			get { return _scoreLabel.textRect.width * 0.5f * scale; }
		}

		public float height
		{
			get { return _scoreLabel.textRect.height * scale; }
		}

		public float gameOverY
		{
			get { return _gameOverY; }
		}
	}
}
