using UnityEngine;

namespace JalneRen
{
	/// <summary>
	/// Full-screen backdrop on the background stage, behind the game's own ground pictures: the
	/// theme's stretched element tinted with backgroundColor, its tile element repeated over it and
	/// drifting clouds. Follows theme switches. The plain background keeps only the colour.
	/// </summary>
	public class Background : FContainer
	{
		private const int _nrOfClouds = 4;
		private const int _maxTiles = 400;

		private static Background _instance;

		private FSprite _stretched;
		private FContainer _tiles;
		private FContainer _clouds;
		private string _tileElement = string.Empty;
		private string _cloudElement = string.Empty;
		private float _width;
		private float _height;

		public Background()
		{
			AddChild(_stretched = new FSprite("Blank"));
			AddChild(_tiles = new FContainer());
			AddChild(_clouds = new FContainer());

			BallBlastMain.stageBackground.AddChild(this);
			ThemeManager.instance.ThemeSwitched += UpdateColors;
			ListenForUpdate(Update);
			UpdateColors();
		}

		public static Background instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Background();
				}
				return _instance;
			}
		}

		/// <summary>
		/// For good: there is no way back to the pictures.
		/// </summary>
		public void SwitchToPlainBackground()
		{
			Core.usePlainBackground = true;
			UpdateColors();
			BallBlastGame.instance.SwitchToPlainBackground();
		}

		public void UpdateColors()
		{
			ThemeInfo themeInfo = ThemeData.instance.GetActiveThemeInfo();
			Color color = ThemeManager.instance.backgroundColor;

			string stretchedElement = Core.usePlainBackground ? string.Empty : themeInfo.backgroundStretchedElement;
			_stretched.SetElementByName(string.IsNullOrEmpty(stretchedElement) ? "Blank" : stretchedElement);
			_stretched.color = color;

			string tileElement = Core.usePlainBackground ? string.Empty : themeInfo.backgroundTileElement ?? string.Empty;
			string cloudElement = Core.usePlainBackground ? string.Empty : themeInfo.cloudElement ?? string.Empty;
			// Tiles and clouds are rebuilt only when the theme's elements change, since a blend
			// calls this every frame.
			if (tileElement != _tileElement || cloudElement != _cloudElement)
			{
				_tileElement = tileElement;
				_cloudElement = cloudElement;
				Layout();
			}

			for (int i = 0; i < _tiles.GetChildCount(); i++)
			{
				(_tiles.GetChildAt(i) as FSprite).color = color;
			}
		}

		/// <summary>
		/// Sizes everything to the game area, which ScaleGame may change after this was made.
		/// </summary>
		private void Layout()
		{
			_width = Core.gameWidth;
			_height = Core.gameHeight;

			// 10% over the screen so the shake never shows an edge.
			_stretched.width = _width * 1.1f;
			_stretched.height = _height * 1.1f;

			_tiles.RemoveAllChildren();
			if (_tileElement != string.Empty)
			{
				FSprite tile = new FSprite(_tileElement);
				int columns = Mathf.CeilToInt(_stretched.width / tile.width);
				int rows = Mathf.CeilToInt(_stretched.height / tile.height);
				for (int i = 0; i < columns * rows && i < _maxTiles; i++)
				{
					if (i > 0)
					{
						tile = new FSprite(_tileElement);
					}
					tile.x = -_stretched.width * 0.5f + (i % columns + 0.5f) * tile.width;
					tile.y = _stretched.height * 0.5f - (i / columns + 0.5f) * tile.height;
					tile.color = _stretched.color;
					_tiles.AddChild(tile);
				}
			}

			_clouds.RemoveAllChildren();
			if (_cloudElement != string.Empty)
			{
				for (int i = 0; i < _nrOfClouds; i++)
				{
					Cloud cloud = new Cloud(_cloudElement);
					cloud.x = NMRandom.Range(-_width * 0.5f, _width * 0.5f);
					cloud.y = NMRandom.Range(0, _height * 0.5f);
					_clouds.AddChild(cloud);
				}
			}
		}

		private void Update()
		{
			if (_width != Core.gameWidth || _height != Core.gameHeight)
			{
				Layout();
			}
		}
	}
}
