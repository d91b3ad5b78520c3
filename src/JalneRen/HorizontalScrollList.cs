using System.Collections.Generic;
using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// A row of views on a band across the screen. Dragging scrolls the row; on release it settles
	/// on the nearest view, or on the next one when a short swipe did not get that far. A tap on a
	/// view scrolls it to the centre and raises SpacerTapped. The view at the centre (or the one
	/// the row is settling on) is the selected one. bandColor fills the band, slotColor marks the
	/// centre slot. The owner calls Update every frame. Its size (width, height) is the band's, and
	/// it lays nothing out itself.
	/// </summary>
	public class HorizontalScrollList : FSpacer, FSingleTouchableInterface {
		public delegate void SpacerEventHandler(FSpacer spacer);
		public event SpacerEventHandler SpacerTapped;
		
		private List<FSpacer> _spacers;
		private FContainer _items;
		private float _itemWidth;
		private float _step;
		private float _scroll;
		private float _scrollDest;
		
		private bool _dragging;
		private float _touchStartX;
		private float _scrollStart;
		
		public HorizontalScrollList(List<FSpacer> spacers, Color bandColor, Color slotColor) : base(FSpacerType.Horizontal, false) {
			_spacers = spacers;
			
			float itemHeight = 0f;
			foreach(FSpacer spacer in _spacers) {
				_itemWidth = Mathf.Max(_itemWidth, spacer.width);
				itemHeight = Mathf.Max(itemHeight, spacer.height);
			}
			_step = _itemWidth + Defines.GUI_SPACING * 4f;
			
			width = Core.guiWidth;
			height = itemHeight + Defines.GUI_SPACING * 4f;
			
			FSprite band = new FSprite("Blank");
			band.width = width;
			band.height = height;
			band.color = bandColor;
			AddChild(band);
			
			FSprite slot = new FSprite("Blank");
			slot.width = _itemWidth + Defines.GUI_SPACING * 2f;
			slot.height = itemHeight + Defines.GUI_SPACING * 2f;
			slot.color = slotColor;
			AddChild(slot);
			
			_items = new FContainer();
			AddChild(_items);
			
			for(int i = 0; i < _spacers.Count; ++i) {
				_spacers[i].x = i * _step;
				_spacers[i].y = 0f;
				_items.AddChild(_spacers[i]);
			}
			
			Update();
		}
		
		public override void HandleAddedToStage() {
			base.HandleAddedToStage();
			Futile.touchManager.AddSingleTouchTarget(this);
		}
		
		public override void HandleRemovedFromStage() {
			Futile.touchManager.RemoveSingleTouchTarget(this);
			_dragging = false;
			base.HandleRemovedFromStage();
		}
		
		public FSpacer selectedSpacer {
			get {
				if(_spacers.Count == 0)
					return null;
				return _spacers[Mathf.Clamp(Mathf.RoundToInt(_scrollDest / _step), 0, _spacers.Count - 1)];
			}
		}
		
		public bool isMoving {
			get { return _dragging || _scroll != _scrollDest; }
		}
		
		/// <summary>
		/// Jumps straight to the view.
		/// </summary>
		public void SelectSpacer(FSpacer spacer) {
			int index = _spacers.IndexOf(spacer);
			if(index >= 0) {
				_scroll = _scrollDest = index * _step;
			}
		}
		
		/// <summary>
		/// Scrolls smoothly to the view.
		/// </summary>
		public void MoveToSpacer(FSpacer spacer) {
			int index = _spacers.IndexOf(spacer);
			if(index >= 0) {
				_scrollDest = index * _step;
			}
		}
		
		public void Update() {
			if(!_dragging) {
				_scroll = NMMath.Merge(_scroll, _scrollDest, 12f * Time.deltaTime);
				if(Mathf.Abs(_scroll - _scrollDest) < 0.5f)
					_scroll = _scrollDest;
			}
			
			_items.x = -_scroll;
			
			// Views shrink a little the further they are from the centre.
			for(int i = 0; i < _spacers.Count; ++i) {
				float distance = Mathf.Abs(i * _step - _scroll) / _step;
				_spacers[i].scale = 1f - 0.2f * Mathf.Clamp01(distance);
			}
		}
		
		public bool HandleSingleTouchBegan(FTouch touch) {
			Vector2 pos = GlobalToLocal(touch.position);
			if(Mathf.Abs(pos.x) > width * 0.5f || Mathf.Abs(pos.y) > height * 0.5f || _spacers.Count == 0)
				return false;
			
			_dragging = true;
			_touchStartX = pos.x;
			_scrollStart = _scroll;
			return true;
		}
		
		public void HandleSingleTouchMoved(FTouch touch) {
			float dx = GlobalToLocal(touch.position).x - _touchStartX;
			_scroll = Mathf.Clamp(_scrollStart - dx, -_step * 0.5f, (_spacers.Count - 0.5f) * _step);
		}
		
		public void HandleSingleTouchEnded(FTouch touch) {
			_dragging = false;
			Vector2 pos = GlobalToLocal(touch.position);
			float dx = pos.x - _touchStartX;
			
			if(Mathf.Abs(dx) < Defines.GUI_SPACING) {
				// A tap: the view under the finger, if any, comes to the centre.
				_scroll = _scrollStart;
				float itemX = pos.x + _scroll;
				int tapped = Mathf.RoundToInt(itemX / _step);
				if(tapped >= 0 && tapped < _spacers.Count && Mathf.Abs(itemX - tapped * _step) <= _itemWidth * 0.5f) {
					FSpacer spacer = _spacers[tapped];
					MoveToSpacer(spacer);
					if(SpacerTapped != null)
						SpacerTapped(spacer);
				}
				return;
			}
			
			int index = Mathf.RoundToInt(_scroll / _step);
			if(index == Mathf.RoundToInt(_scrollStart / _step) && Mathf.Abs(dx) > _step * 0.15f)
				index -= (int)Mathf.Sign(dx);
			_scrollDest = Mathf.Clamp(index, 0, _spacers.Count - 1) * _step;
		}
		
		public void HandleSingleTouchCanceled(FTouch touch) {
			_dragging = false;
			_scrollDest = Mathf.Clamp(Mathf.RoundToInt(_scroll / _step), 0, _spacers.Count - 1) * _step;
		}
	}
}
