using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// Layout and text sizes shared by the screens, for a 640 x 1136 screen.
	/// </summary>
	public static class Defines {
		public const float GUI_SPACING = 10f;

		// TextMesh font sizes for NMLabel.
		public const int buttonFontSize = 170;
		public const int textFontSize = 170;
		public const int textFontSizeSmall = 120;
		public const int textFontSizeTiny = 100;

		// Lifts a button's label a little, so the text sits in the middle of the button face.
		public static readonly Vector2 buttonTextOffset = new Vector2(0, 3);
	}
}
