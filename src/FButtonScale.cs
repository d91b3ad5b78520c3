using UnityEngine;

/// <summary>
/// A button that shrinks a little while pressed and grows back when let go. It can carry a label,
/// or a badge with a label beside it.
/// </summary>
public class FButtonScale : FButton {
	// How fast the scale follows its target, per second.
	private float _scaleSpeed;
	private float _pressScale = 1;

	public FButtonScale (string elementName, float scaleSpeed) : base(elementName) {
		_scaleSpeed = scaleSpeed;
	}

	/// <summary>
	/// Badge on the left, label on the right, the pair centred on the button.
	/// </summary>
	public FLabel AddLabelAndBadge (string fontName, string text, string badgeElementName, Color color) {
		FSprite badge = new FSprite(badgeElementName);
		badge.color = color;
		AddChild(badge);
		AddLabel(fontName, text, color);
		float gap = JalneRen.Defines.GUI_SPACING;
		float total = badge.width + gap + label.textRect.width;
		badge.x = -total * 0.5f + badge.width * 0.5f;
		label.x = badge.x + badge.width * 0.5f + gap + label.textRect.width * 0.5f;
		return label;
	}

	public override void HandleAddedToStage () {
		base.HandleAddedToStage();
		ListenForUpdate(HandleUpdateScale);
	}

	public override void HandleRemovedFromStage () {
		RemoveListenForUpdate();
		base.HandleRemovedFromStage();
	}

	private void HandleUpdateScale () {
		float target = _isTouchDown ? 0.9f : 1f;
		float next = _pressScale + (target - _pressScale) * Mathf.Min(1f, _scaleSpeed * Time.deltaTime);
		// Only the change is applied, so a scale set from outside is kept.
		scale = scale / _pressScale * next;
		_pressScale = next;
	}
}
