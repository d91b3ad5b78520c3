using UnityEngine;

namespace JalneRen {
	/// <summary>
	/// A thin rectangular frame of the given size, centred on its position.
	/// </summary>
	public class Border : FContainer {
		private const float THICKNESS = 2f;

		public Border (float width, float height) {
			AddEdge(0, height * 0.5f, width, THICKNESS);
			AddEdge(0, -height * 0.5f, width, THICKNESS);
			AddEdge(-width * 0.5f, 0, THICKNESS, height);
			AddEdge(width * 0.5f, 0, THICKNESS, height);
		}

		private void AddEdge (float x, float y, float width, float height) {
			FSprite edge = new FSprite("Blank");
			edge.x = x;
			edge.y = y;
			edge.width = width;
			edge.height = height;
			AddChild(edge);
		}
	}
}
