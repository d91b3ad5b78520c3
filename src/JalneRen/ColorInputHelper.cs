using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// Watches the tester panel's colour text fields each frame and writes every edit that reads
	/// as a hex colour into the ThemeManager field of the same name, then has the screen recoloured.
	/// Lives on the GUI stage only for its update; the panel removes it when it closes.
	/// </summary>
	public class ColorInputHelper : FNode
	{
		private SecretPopUp _popUp;
		private string[] _applied;

		public ColorInputHelper(SecretPopUp popUp)
		{
			_popUp = popUp;
			BallBlastMain.stageGui.AddChild(this);
			ListenForUpdate(Update);
		}

		private void Update()
		{
			// The panel fills its colour list after making this helper, so the first frame takes its
			// values as the ones already applied.
			if (_applied == null)
			{
				_applied = (string[])_popUp.colors.Clone();
				return;
			}

			bool changed = false;
			for (int i = 0; i < _applied.Length; i++)
			{
				string text = _popUp.colors[i];
				if (text == _applied[i])
				{
					continue;
				}
				_applied[i] = text;

				Color color;
				if (ThemeManager.HexToColor(text, out color))
				{
					typeof(ThemeManager).GetField(_popUp.colorNames[i]).SetValue(ThemeManager.instance, color);
					changed = true;
				}
			}

			if (changed)
			{
				ThemeManager.instance.ColorsChanged();
			}
		}
	}
}
