/*
 * Base boss ball: by default no bullet collides with it, and it reports white as its hit color.
 */
using UnityEngine;

namespace JalneRen
{
	public class Boss : Ball
	{
		public BossStates bossState;
		public bool isMainBoss;

		public Boss() : base() {
		
		}

		public virtual bool CollidesWith(Bullet bullet) {
			return false;
		}

		public override void Update() {
			base.Update();
		}

		public virtual Color hitColor {
			get {
				return Color.white;
			}
		}
	}
}
