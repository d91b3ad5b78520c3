// Replacement for Futile's FButton (a sprite that reacts to touches), written from the game's
// callers. While on stage it is a single-touch target: a touch that begins inside its hit area
// presses it (SignalPress); ending inside releases it (SignalRelease), ending outside or being
// cancelled releases it without a signal.
using System;
using UnityEngine;

public class FButton : FContainer, FSingleTouchableInterface
{
	protected FSprite _sprite;
	protected FAtlasElement _normalElement, _pressedElement;
	protected Color _upColor = Futile.white, _downColor = Futile.white;
	protected bool _tintsSet;
	protected bool _isTouchDown;
	protected FLabel _label;
	protected Rect _touchArea;
	protected bool _touchAreaSet;

	public event Action<FButton> SignalPress;
	public event Action<FButton> SignalRelease;

	public FButton(string normalElementName, string pressedElementName = null)
	{
		_normalElement = Futile.atlasManager.GetElementWithName(normalElementName);
		_pressedElement = pressedElementName != null ? Futile.atlasManager.GetElementWithName(pressedElementName) : _normalElement;
		_sprite = new FSprite(_normalElement);
		AddChild(_sprite);
	}

	public virtual void SetColors(Color upColor, Color downColor)
	{
		_upColor = upColor;
		_downColor = downColor;
		_tintsSet = true;
		ShowPressedState();
	}

	public FLabel AddLabel(string fontName, string text, Color color)
	{
		if (_label != null) _label.RemoveFromContainer();
		_label = new FLabel(fontName, text);
		_label.color = color;
		AddChild(_label);
		return _label;
	}

	void ShowPressedState()
	{
		_sprite.element = _isTouchDown ? _pressedElement : _normalElement;
		if (_tintsSet) _sprite.color = _isTouchDown ? _downColor : _upColor;
	}

	bool HitsButton(FTouch touch) { return hitRect.Contains(GlobalToLocal(touch.position)); }

	public bool HandleSingleTouchBegan(FTouch touch)
	{
		if (!HitsButton(touch)) return false;
		_isTouchDown = true;
		ShowPressedState();
		if (SignalPress != null) SignalPress(this);
		return true;
	}

	public void HandleSingleTouchMoved(FTouch touch)
	{
		bool inside = HitsButton(touch);
		if (inside != _isTouchDown) { _isTouchDown = inside; ShowPressedState(); }
	}

	public void HandleSingleTouchEnded(FTouch touch)
	{
		_isTouchDown = false;
		ShowPressedState();
		if (HitsButton(touch) && SignalRelease != null) SignalRelease(this);
	}

	public void HandleSingleTouchCanceled(FTouch touch)
	{
		_isTouchDown = false;
		ShowPressedState();
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		Futile.touchManager.AddSingleTouchTarget(this);
	}

	public override void HandleRemovedFromStage()
	{
		Futile.touchManager.RemoveSingleTouchTarget(this);
		if (_isTouchDown) { _isTouchDown = false; ShowPressedState(); }
		base.HandleRemovedFromStage();
	}

	public FSprite sprite { get { return _sprite; } }
	public FLabel label { get { return _label; } }

	// The touchable area in the button's local space. Unless set, it is the sprite's box as the
	// sprite is now placed and scaled.
	public Rect hitRect
	{
		get
		{
			if (_touchAreaSet) return _touchArea;
			Rect r = _sprite.textureRect;
			float sx = _sprite.scaleX, sy = _sprite.scaleY;
			float x0 = _sprite.x + r.x * sx, x1 = _sprite.x + r.xMax * sx, y0 = _sprite.y + r.y * sy, y1 = _sprite.y + r.yMax * sy;
			return new Rect(Mathf.Min(x0, x1), Mathf.Min(y0, y1), Mathf.Abs(x1 - x0), Mathf.Abs(y1 - y0));
		}
		set { _touchArea = value; _touchAreaSet = true; }
	}
}
