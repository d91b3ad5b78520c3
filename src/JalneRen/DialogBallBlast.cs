using UnityEngine;

namespace JalneRen {
	public enum DialogModes {
		// A background just around the content.
		FixedSize,
		// A background over the whole screen.
		Fullscreen
	}

	/// <summary>
	/// The game's dialog look. Subclasses build between StartContent and EndContent: children go
	/// into _content, a vertical column centred on the dialog. Behind everything lies a darkened
	/// cover much larger than the screen that takes every touch the dialog's own buttons miss.
	/// </summary>
	public class DialogBallBlast : Dialog {
		protected Color _darkenColor = Color.black;
		protected float _darkenAlpha = 0.5f;
		
		protected FSpacer _content;
		protected FSpacer _headerSpacer;
		protected FLabel _header;
		protected FSprite _dialogBackground;
		protected FButton _buttonClose;
		protected object _lastPressedButtonData;
		
		private FButton _darken;
		
		public DialogBallBlast(string dialogId) : base(dialogId) {
		}
		
		/// <summary>
		/// Uses _darkenColor and _darkenAlpha as they are set at this point.
		/// </summary>
		protected void StartContent() {
			_darken = new FButton("Blank");
			_darken.sprite.width = Core.guiWidth * 4f;
			_darken.sprite.height = Core.guiHeight * 4f;
			_darken.SetColors(_darkenColor, _darkenColor);
			_darken.alpha = _darkenAlpha;
			AddChild(_darken);
			
			_content = new FSpacer(FSpacerType.Vertical, false);
			_content.spacing = Defines.GUI_SPACING * 2f;
			AddChild(_content);
		}
		
		/// <summary>
		/// Lays the content out and puts the background behind it.
		/// </summary>
		protected void EndContent(DialogModes mode) {
			_content.UpdatePositions();
			
			_dialogBackground = new FSprite("Blank");
			if(mode == DialogModes.Fullscreen) {
				_dialogBackground.width = Core.guiWidth;
				_dialogBackground.height = Core.guiHeight;
			} else {
				_dialogBackground.width = Mathf.Max(_content.width + Defines.GUI_SPACING * 6f, Core.baseDialogWidth);
				_dialogBackground.height = _content.height + Defines.GUI_SPACING * 6f;
			}
			AddChild(_dialogBackground);
			_dialogBackground.MoveToBack();
			_darken.MoveToBack();
			
			UpdateDialogColor();
		}
		
		protected void AddHeader(string text) {
			_headerSpacer = new FSpacer(FSpacerType.Vertical, false);
			_headerSpacer.spacing = Defines.GUI_SPACING;
			
			_header = Effects.CreateHeader(text);
			_headerSpacer.AddChild(_header);
			_headerSpacer.UpdatePositions();
			
			_content.AddChild(_headerSpacer);
		}
		
		/// <summary>
		/// An invisible gap of the given height, in _content unless another spacer is named.
		/// </summary>
		protected void AddDummy(float height, FSpacer spacer = null) {
			FSprite dummy = new FSprite("Blank");
			dummy.width = 1f;
			dummy.height = height;
			dummy.alpha = 0f;
			
			if(spacer == null)
				spacer = _content;
			spacer.AddChild(dummy);
		}
		
		/// <summary>
		/// Call after EndContent: the button sits in the background's top right corner.
		/// </summary>
		protected void AddCornerCloseButton() {
			_buttonClose = NMButton.Create("Button_Close");
			_buttonClose.x = _dialogBackground.width * 0.5f - _buttonClose.sprite.width;
			_buttonClose.y = _dialogBackground.height * 0.5f - _buttonClose.sprite.height;
			AddChild(_buttonClose);
			
			UpdateDialogColor();
		}
		
		protected NMLabel CreateLabel(string text) {
			NMLabel label = new NMLabel(Assets.font, text, Defines.textFontSize, -1, -1);
			label.color = ThemeManager.instance.dialogTextColor;
			return label;
		}
		
		protected NMLabel CreateSmallLabel(string text) {
			NMLabel label = new NMLabel(Assets.font, text, Defines.textFontSizeSmall, -1, -1);
			label.color = ThemeManager.instance.dialogTextColor;
			return label;
		}
		
		protected NMButton CreateButton(string text) {
			NMButton button = NMButton.CreateWithLabel("Button", Assets.font, Defines.buttonFontSize,
				ThemeManager.instance.buttonTextColor, text, Defines.buttonTextOffset);
			button.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
			return button;
		}
		
		/// <summary>
		/// Takes the current theme's dialog colours. The darkened cover keeps its colour.
		/// </summary>
		protected void UpdateDialogColor() {
			if(_dialogBackground != null)
				_dialogBackground.color = ThemeManager.instance.dialogColor;
			
			if(_header != null)
				_header.color = ThemeManager.instance.headerColor;
			
			if(_buttonClose != null)
				_buttonClose.SetColors(ThemeManager.instance.buttonColor, ThemeManager.instance.buttonColor);
		}
	}
}
