using UnityEngine;
using System.Collections.Generic;

public enum FSpacerType {
	Horizontal,
	Vertical
}

/// <summary>
/// A container that lays its children out in a row (left to right) or a column (top to bottom),
/// spacing apart and centred on its own origin, with margins around them. Layout only sets the
/// position along the row or column; the other coordinate stays as the caller set it. Static
/// children are held but not laid out and do not count in the size. Invisible children are
/// skipped. width/height are the laid out size including margins; they may also be set by hand.
/// </summary>
public class FSpacer : FContainer {
	public FSpacerType type;
	// When true, every AddChild lays the children out at once, and so does HandleUpdate.
	public bool autoUpdate;
	public float spacing;
	public float marginTop;
	public float marginBottom;
	public float marginLeft;
	public float marginRight;
	public float width;
	public float height;

	private List<FNode> _staticChildren = new List<FNode>();

	public FSpacer (FSpacerType type, bool autoUpdate = true) {
		this.type = type;
		this.autoUpdate = autoUpdate;
	}

	public float halfWidth {
		get { return width * 0.5f; }
	}

	public float halfHeight {
		get { return height * 0.5f; }
	}

	public new void AddChild (FNode node) {
		base.AddChild(node);
		if(autoUpdate)
			UpdatePositions();
	}

	/// <summary>
	/// Adds a child that keeps its own position and is left out of layout and size.
	/// </summary>
	public void AddStaticChild (FNode node) {
		base.AddChild(node);
		if(!_staticChildren.Contains(node))
			_staticChildren.Add(node);
	}

	public void HandleUpdate () {
		if(autoUpdate)
			UpdatePositions();
	}

	public void UpdatePositions () {
		List<FNode> nodes = new List<FNode>();
		List<Rect> bounds = new List<Rect>();
		List<FNode> statics = new List<FNode>();
		for(int i = 0; i < GetChildCount(); i++) {
			FNode node = GetChildAt(i);
			if(_staticChildren.Contains(node)) {
				statics.Add(node);
			} else if(node.isVisible) {
				nodes.Add(node);
				bounds.Add(GetBounds(node));
			}
		}
		// Forget static children that were taken out of this container.
		_staticChildren = statics;

		bool horizontal = type == FSpacerType.Horizontal;
		float length = 0;
		float thickness = 0;
		for(int i = 0; i < nodes.Count; i++) {
			length += horizontal ? bounds[i].width : bounds[i].height;
			thickness = Mathf.Max(thickness, horizontal ? bounds[i].height : bounds[i].width);
		}
		if(nodes.Count > 1)
			length += spacing * (nodes.Count - 1);

		if(horizontal) {
			width = length + marginLeft + marginRight;
			height = thickness + marginTop + marginBottom;
			float pos = -width * 0.5f + marginLeft;
			for(int i = 0; i < nodes.Count; i++) {
				nodes[i].x = pos - bounds[i].xMin;
				pos += bounds[i].width + spacing;
			}
		} else {
			width = thickness + marginLeft + marginRight;
			height = length + marginTop + marginBottom;
			float pos = height * 0.5f - marginTop;
			for(int i = 0; i < nodes.Count; i++) {
				nodes[i].y = pos - bounds[i].yMax;
				pos -= bounds[i].height + spacing;
			}
		}
	}

	/// <summary>
	/// The node's box relative to its own position, in this container's units (rotation ignored).
	/// </summary>
	private static Rect GetBounds (FNode node) {
		if(node is NMLabel) {
			// Renderer bounds already include the label's scale.
			NMLabel l = node as NMLabel;
			return new Rect(-l.width * 0.5f, -l.height * 0.5f, l.width, l.height);
		}
		if(node is FSprite) {
			// Sprite width/height already include the sprite's scale.
			FSprite s = node as FSprite;
			return new Rect(-s.anchorX * s.width, -s.anchorY * s.height, s.width, s.height);
		}
		Rect r;
		if(node is FSpacer) {
			FSpacer s = node as FSpacer;
			r = new Rect(-s.width * 0.5f, -s.height * 0.5f, s.width, s.height);
		} else if(node is FLabel) {
			FLabel l = node as FLabel;
			r = new Rect(-l.anchorX * l.textRect.width, -l.anchorY * l.textRect.height, l.textRect.width, l.textRect.height);
		} else if(node is FButton) {
			FSprite s = (node as FButton).sprite;
			r = new Rect(s.x - s.anchorX * s.width, s.y - s.anchorY * s.height, s.width, s.height);
		} else if(node is FContainer) {
			// The union of the children's boxes.
			FContainer c = node as FContainer;
			r = new Rect();
			for(int i = 0; i < c.GetChildCount(); i++) {
				FNode child = c.GetChildAt(i);
				Rect cr = GetBounds(child);
				cr.x += child.x;
				cr.y += child.y;
				if(i == 0) {
					r = cr;
				} else {
					float xMin = Mathf.Min(r.xMin, cr.xMin);
					float yMin = Mathf.Min(r.yMin, cr.yMin);
					r = new Rect(xMin, yMin, Mathf.Max(r.xMax, cr.xMax) - xMin, Mathf.Max(r.yMax, cr.yMax) - yMin);
				}
			}
		} else {
			return new Rect();
		}
		float sx = Mathf.Abs(node.scaleX);
		float sy = Mathf.Abs(node.scaleY);
		return new Rect(r.x * sx, r.y * sy, r.width * sx, r.height * sy);
	}
}
