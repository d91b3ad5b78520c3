// Replacement for Futile's FContainer and FStage (node groups whose children draw in list order,
// later children in front), written from the game's callers.
using System.Collections.Generic;

public class FContainer : FNode
{
	protected List<FNode> _childNodes = new List<FNode>();

	public FContainer() { }

	public void AddChild(FNode node) { AddChildAtIndex(node, _childNodes.Count); }

	// Adding a node that is already a child only moves it in the draw order.
	public void AddChildAtIndex(FNode node, int index)
	{
		int oldIndex = _childNodes.IndexOf(node);
		if (oldIndex >= 0)
		{
			_childNodes.RemoveAt(oldIndex);
			if (index > _childNodes.Count) index = _childNodes.Count;
			_childNodes.Insert(index < 0 ? 0 : index, node);
			if (_stage != null) _stage.HandleFacetsChanged();
			return;
		}
		node.HandleAddedToContainer(this);
		if (index > _childNodes.Count) index = _childNodes.Count;
		_childNodes.Insert(index < 0 ? 0 : index, node);
		if (_isOnStage)
		{
			node.SetStage(_stage);
			node.HandleAddedToStage();
		}
	}

	public void RemoveChild(FNode node)
	{
		if (node.container != this) return;
		if (node.isOnStage) node.HandleRemovedFromStage();
		node.SetStage(null);
		node.HandleRemovedFromContainer();
		_childNodes.Remove(node);
	}

	public void RemoveAllChildren()
	{
		List<FNode> children = new List<FNode>(_childNodes);
		for (int i = 0; i < children.Count; i++) RemoveChild(children[i]);
	}

	public FNode GetChildAt(int index) { return _childNodes[index]; }
	public int GetChildCount() { return _childNodes.Count; }

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		List<FNode> children = new List<FNode>(_childNodes);
		for (int i = 0; i < children.Count; i++)
		{
			if (children[i].container != this || children[i].isOnStage) continue;
			children[i].SetStage(_stage);
			children[i].HandleAddedToStage();
		}
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		List<FNode> children = new List<FNode>(_childNodes);
		for (int i = 0; i < children.Count; i++)
		{
			if (children[i].isOnStage) children[i].HandleRemovedFromStage();
			children[i].SetStage(null);
		}
	}

	public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		bool wasDirty = _isMatrixDirty || _isAlphaDirty;
		UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
		for (int i = 0; i < _childNodes.Count; i++) _childNodes[i].Redraw(shouldForceDirty || wasDirty, shouldUpdateDepth);
	}
}

public class FStage : FContainer
{
	bool _isFacetsChangeNeeded = true;

	public FStage(string name) { _stage = this; }

	// Asks for facets to be handed out again on the next redraw.
	public void HandleFacetsChanged() { _isFacetsChangeNeeded = true; }

	public void Redraw()
	{
		bool facetsChanged = _isFacetsChangeNeeded;
		_isFacetsChangeNeeded = false;
		Redraw(false, facetsChanged);
	}
}

// Declared as the callers declare it: the frame-rate graph draws nothing here.
public class FDebugFrameRateGraph : FContainer { }
