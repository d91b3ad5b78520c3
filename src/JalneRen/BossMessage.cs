/*
 * A single reused boss warning: Show restarts its timer and puts it on the game GUI stage, and a
 * per-frame update paced by Core.time runs the drop, landing, hold and fade. At the end it takes
 * itself off the stage.
 */
using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// Warning stamped over the play field when a boss appears: it drops in large, lands with the
	/// game's smash effect at its position, stays a moment and fades out.
	/// </summary>
	public class BossMessage : FContainer
	{
		private const float _dropTime = 0.25f;
		private const float _holdTime = 1.5f;
		private const float _fadeTime = 0.3f;

		private static BossMessage _instance;

		private FSprite _skull;
		private NMLabel _label;
		private float _time;
		private bool _landed;

		public BossMessage()
		{
			_skull = new FSprite("Skull_Small");
			_skull.scale = 2f;
			AddChild(_skull);

			_label = new NMLabel(Assets.font, string.Empty, Defines.textFontSize);
			// Kept alive when removed, so the same instance can be shown again.
			_label.shouldDestroyOnRemoveFromStage = false;
			AddChild(_label);
			UpdateLanguage();

			y = Core.gameHalfHeight * 0.3f;
		}

		public static BossMessage instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new BossMessage();
				}
				return _instance;
			}
		}

		public void UpdateLanguage()
		{
			_label.text = TextManager.GetInstance().GetText("BOSS_FIGHT");
			// Skull height already includes its scale of 2.
			_skull.y = _label.height * 0.5f + _skull.height;
		}

		public void Show()
		{
			_time = 0;
			_landed = false;
			scale = 3f;
			alpha = 0;
			_skull.color = ThemeManager.instance.textColor;
			_label.color = ThemeManager.instance.textColor;

			// A repeat Show while visible only restarts the timing, without adding a second update
			// listener.
			if (!isOnStage)
			{
				BallBlastMain.stageGameGui.AddChild(this);
				ListenForUpdate(Update);
			}
		}

		private void Update()
		{
			_time += Core.time;

			if (_time < _dropTime)
			{
				// At 0.125 s, t is 0.5.
				float t = _time / _dropTime;
				scale = NMMath.Lerp(3f, 1f, NMMath.EaseInQuad(t));
				alpha = t;
				return;
			}

			// The smash fires once per Show.
			if (!_landed)
			{
				_landed = true;
				scale = 1f;
				alpha = 1f;
				BallBlastGame.instance.AddSmashAt();
			}

			if (_time > _dropTime + _holdTime)
			{
				// Fading runs from 1.75 s to 2.05 s; at 1.9 s alpha is 0.5.
				alpha = 1f - (_time - _dropTime - _holdTime) / _fadeTime;
				if (alpha <= 0)
				{
					RemoveListenForUpdate();
					RemoveFromContainer();
				}
			}
		}
	}
}
