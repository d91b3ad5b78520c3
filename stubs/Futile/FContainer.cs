// Replacement for Futile's FContainer and FStage (node groups whose children draw in list order,
// later children in front), written from the game's callers.
using System.Collections.Generic;

public class FContainer : FNode
{
	protected List<FNode> _children = new List<FNode>();

	public FContainer() { }

	public void AddChild(FNode node) { InsertChild(node, _children.Count); }

	// Adding a node that is already a child only moves it in the draw order.
	public void InsertChild(FNode node, int index)
	{
		int oldIndex = _children.IndexOf(node);
		if (oldIndex >= 0)
		{
			_children.RemoveAt(oldIndex);
			if (index > _children.Count) index = _children.Count;
			_children.Insert(index < 0 ? 0 : index, node);
			if (_stage != null) _stage.HandleFacetsChanged();
			return;
		}
		node.SetContainer(this);
		if (index > _children.Count) index = _children.Count;
		_children.Insert(index < 0 ? 0 : index, node);
		if (_isOnStage)
		{
			node.AssignStage(_stage);
			node.HandleAddedToStage();
		}
	}

	public void DetachChild(FNode node)
	{
		if (node.container != this) return;
		if (node.isOnStage) node.HandleRemovedFromStage();
		node.AssignStage(null);
		node.ClearContainer();
		_children.Remove(node);
	}

	public void RemoveAllChildren()
	{
		List<FNode> children = new List<FNode>(_children);
		for (int i = 0; i < children.Count; i++) DetachChild(children[i]);
	}

	public FNode GetChildAt(int index) { return _children[index]; }
	public int GetChildCount() { return _children.Count; }

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		List<FNode> children = new List<FNode>(_children);
		for (int i = 0; i < children.Count; i++)
		{
			if (children[i].container != this || children[i].isOnStage) continue;
			children[i].AssignStage(_stage);
			children[i].HandleAddedToStage();
		}
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		List<FNode> children = new List<FNode>(_children);
		for (int i = 0; i < children.Count; i++)
		{
			if (children[i].isOnStage) children[i].HandleRemovedFromStage();
			children[i].AssignStage(null);
		}
	}

	public override void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		bool wasDirty = _isMatrixDirty || _isAlphaDirty;
		UpdateDepthMatrixAlpha(shouldForceDirty, shouldUpdateDepth);
		for (int i = 0; i < _children.Count; i++) _children[i].Redraw(shouldForceDirty || wasDirty, shouldUpdateDepth);
	}
}

public class FStage : FContainer
{
	bool _facetsStale = true;

	public FStage(string name) { _stage = this; }

	// Asks for facets to be handed out again on the next redraw.
	public void HandleFacetsChanged() { _facetsStale = true; }

	public void Redraw()
	{
		bool facetsChanged = _facetsStale;
		_facetsStale = false;
		Redraw(false, facetsChanged);
	}
}

// Declared as the callers declare it: the frame-rate graph draws nothing here.
public class FDebugFrameRateGraph : FContainer { }
