/*
 * Draws a horizontal progress bar between two markers showing the current and next level numbers.
 * The fill tracks balls popped out of balls needed, or boss hits out of boss power on boss levels.
 * `Reset` lays out the markers and labels for a level; when bosses are enabled, it puts a skull in
 * place of the label for every fifth level. While on stage, `Update` runs each frame: it
 * recomputes the target fill and lets the bar grow smoothly toward it, but drops it at once when
 * the target falls.
 */
using UnityEngine;

namespace JalneRen {
		public class LevelProgress : FSpacer {
				private FSprite _progressBack;
				private FWipeSprite _progress;
				private FSliceSprite _levelStart;
				private FSliceSprite _levelEnd;
				private FLabel _labelStart;
				private FLabel _labelEnd;
				private FSprite _bossBadge;
			
				/// <summary>
				/// Target fill fraction, clamped to the range 0 to 1; the visible wipe chases it in
				/// `Update`.
				/// </summary>
				private float _wipeAmountDest;
			
				public LevelProgress() : base(FSpacerType.Horizontal, false) {
						_progressBack = new FSprite("Blank");
						AddStaticChild(_progressBack);
					
						_progress = new FWipeSprite("Blank");
						AddStaticChild(_progress);
					
						_levelStart = new FSliceSprite("ScoreMarker", 20, 20, 10, 10, 10, 10);
						AddStaticChild(_levelStart);
					
						_levelEnd = new FSliceSprite("ScoreMarker", 20, 20, 10, 10, 10, 10);
						AddStaticChild(_levelEnd);
					
						_labelStart = new FLabel("Font_Score", "0");
						_labelStart.scale = 0.7f;
						_labelStart.y = -2f;
						AddStaticChild(_labelStart);
					
						_labelEnd = new FLabel("Font_Score", "0");
						_labelEnd.scale = 0.7f;
						_labelEnd.y = -2f;
						AddStaticChild(_labelEnd);
					
						_bossBadge = new FSprite("Skull_Small");
						_bossBadge.isVisible = false;
						AddStaticChild(_bossBadge);
					
						// Bar length is 70% of half the GUI width; `Reset` places the markers just
						// outside both ends.
						width = Core.guiHalfWidth * 0.7f;
					
						Reset(1);
				}
			
				public override void HandleAddedToStage() {
						base.HandleAddedToStage();
					
						UpdateColors();
					
						ListenForUpdate(Update);
				}
			
				/// <summary>
				/// Stops the per-frame update before the base removal runs.
				/// </summary>
				public override void HandleRemovedFromStage() {
						RemoveListenForUpdate();
					
						base.HandleRemovedFromStage();
				}
			
				public void UpdateColors() {
						_progressBack.color = ThemeManager.instance.dialogColor;
						_progressBack.alpha = 0.5f;
					
						_progress.color = Color.Lerp(ThemeManager.instance.buttonColor, Color.white, 0.25f);
					
						_levelStart.color = ThemeManager.instance.buttonColor;
						_levelEnd.color = ThemeManager.instance.buttonColor;
					
						_labelStart.color = ThemeManager.instance.buttonTextColor;
						_labelEnd.color = ThemeManager.instance.buttonTextColor;
					
						_bossBadge.color = ThemeManager.instance.buttonTextColor;
				}
			
				public void Reset(int levelStart) {
						_labelStart.isVisible = true;
						_labelEnd.isVisible = true;
						_bossBadge.isVisible = false;
					
						_labelStart.text = levelStart.ToString();
						_labelEnd.text = (levelStart + 1).ToString();
						float labelWidth = Mathf.Max(_labelStart.textRect.width, _labelEnd.textRect.width);
					
						_levelStart.height = _labelStart.textRect.height * _labelStart.scale;
						_levelEnd.height = _levelStart.height;
						// Each marker is as wide as the wider label plus spacing, but never
						// narrower than it is tall; a single digit like "1" therefore gets a
						// square marker.
						_levelStart.width = Mathf.Max(labelWidth + Defines.GUI_SPACING, _levelStart.height);
						_levelEnd.width = _levelStart.width;
					
						// Markers are centred just beyond the bar ends, so their inner edges touch
						// the bar.
						_levelStart.x = -width * 0.5f - _levelStart.width * 0.5f;
						_levelEnd.x = width * 0.5f + _levelEnd.width * 0.5f;
					
						_labelStart.x = _levelStart.x;
						_labelEnd.x = _levelEnd.x;
					
						height = _levelStart.height;
					
						_progressBack.width = width;
						_progressBack.height = _labelStart.textRect.height * _labelStart.scale * 0.5f;
						_progress.width = width;
						_progress.height = _progressBack.height;
					  
	          // Skull marks every fifth level. `Reset(4)` shows 4 and a skull in place of 5;
	          // `Reset(5)` shows a skull in place of 5 and then 6. Only one end can match, so the
	          // single skull sprite suffices.
	          if( Core.bossesEnabled ) {
						  if(levelStart % 5 == 0) {
						  		_labelStart.isVisible = false;
						  		_bossBadge.isVisible = true;
							
						  		_bossBadge.x = _labelStart.x;
						  		_bossBadge.y = _labelStart.y + 2f;
						  }
						
						  if((levelStart + 1) % 5 == 0) {
						  		_labelEnd.isVisible = false;
						  		_bossBadge.isVisible = true;
							
						  		_bossBadge.x = _labelEnd.x;
						  		_bossBadge.y = _labelEnd.y + 2f;
						  }
					  }
					
						// Clears the target before recomputing it from the new level's stats.
						_wipeAmountDest = 0f;
						UpdateProgress();
				}
			
				public void UpdateProgress() {
						if(Stats.instance.IsBossLevel()) {
								// With 3 hits out of 8 power the target is 0.375; values above 1
								// are clamped.
								_wipeAmountDest = Stats.instance.bossPowerHitsInCurrentLevel / (float)Stats.instance.bossPowerInCurrentLevel;
								_wipeAmountDest = Mathf.Clamp01(_wipeAmountDest);
						}
						else {
								_wipeAmountDest = Stats.instance.ballsPoppedInCurrentLevel / (float)Stats.instance.ballsNeededInCurrentLevel;
								_wipeAmountDest = Mathf.Clamp01(_wipeAmountDest);
						}
				}
			
				public void Update() {
						HandleUpdate();
					
						UpdateProgress();
					
						// Growth is eased toward the target, while any decrease, such as after
						// `Reset`, jumps straight to the target.
						if(_wipeAmountDest > _progress.wipeLeftAmount) {
								_progress.wipeLeftAmount = NMMath.Merge(_progress.wipeLeftAmount, _wipeAmountDest, 0.25f * Core.time);
						}
						else if(_wipeAmountDest < _progress.wipeLeftAmount) {
								_progress.wipeLeftAmount = _wipeAmountDest;
						}
				}
			
				public string percentage {
						// Whole-number percent of the target, not of the animated fill; 0.456
						// gives "46".
						get { return (_wipeAmountDest * 100f).ToString("N0"); }
				}
				
				public bool isFull {
	      		// True once the clamped target reaches 1, even while the visible bar is still
	      		// filling.
	      		get { return _wipeAmountDest >= 1f; }
	     }
		}
}
