using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// The shared assets. Messages wait until Load has run (loaded).
	/// </summary>
	public class Assets {
		private static Assets _instance;
		public static Assets instance {
			get {
				if(_instance == null)
					_instance = new Assets();
				return _instance;
			}
		}

		// The font every NMLabel uses. There is no font file: the engine's Font stands in for it.
		public static Font font;

		public bool loaded;

		public void Load () {
			font = new Font("Font");
			loaded = true;
		}
	}
}
