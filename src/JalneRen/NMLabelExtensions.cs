namespace JalneRen {
	public static class NMLabelExtensions {
		/// <summary>
		/// Breaks the label's text into lines no wider than maxWidth (see Effects.WrapToFitWidth).
		/// </summary>
		public static void WrapToFitWidth(this NMLabel label, float maxWidth) {
			Effects.WrapToFitWidth(label, maxWidth);
		}
	}
}
