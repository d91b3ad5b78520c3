using UnityEngine;
using System.Collections.Generic;

namespace JalneRen {
	/// <summary>
	/// Paper pieces that fall, sway and flip. At most maxPieces live at once; adding more reuses
	/// the oldest. A piece is removed when it has fallen far below the screen or its time is up.
	/// </summary>
	public class Confetti : FContainer {
		private const float GRAVITY = 300f;
		private const float MAX_FALL_SPEED = 120f;
		private const float LIFETIME = 8f;

		private class Piece {
			public FSprite sprite;
			public float speedX;
			public float speedY;
			public float size;
			public float flip;
			public float flipSpeed;
			public float spin;
			public float age;
		}

		private int _maxPieces;
		private List<Piece> _pieces = new List<Piece>();

		public Confetti (int maxPieces) {
			_maxPieces = maxPieces;
		}

		/// <summary>
		/// A piece that pops out with a small random speed.
		/// </summary>
		public void AddConfetti (float x, float y, FAtlasElement element, Color color, float size) {
			AddConfetti(x, y, NMRandom.Range(-60f, 60f), NMRandom.Range(0f, 120f), element, color, size);
		}

		public void AddConfetti (float x, float y, float speedX, float speedY, FAtlasElement element, Color color, float size) {
			Piece piece;
			if(_pieces.Count >= _maxPieces) {
				piece = _pieces[0];
				_pieces.RemoveAt(0);
				piece.sprite.SetElementByName(element.name);
			} else {
				piece = new Piece();
				piece.sprite = new FSprite(element.name);
			}
			piece.sprite.x = x;
			piece.sprite.y = y;
			piece.sprite.color = color;
			piece.sprite.alpha = 1;
			piece.sprite.rotation = NMRandom.Range(0f, 360f);
			piece.speedX = speedX;
			piece.speedY = speedY;
			piece.size = size;
			piece.flip = NMRandom.Range(0f, Mathf.PI * 2f);
			piece.flipSpeed = NMRandom.Range(4f, 10f);
			piece.spin = NMRandom.Range(-180f, 180f);
			piece.age = 0;
			_pieces.Add(piece);
			AddChild(piece.sprite);
			UpdatePiece(piece, 0, 0);
		}

		/// <summary>
		/// Moves every piece on by dt seconds; wind pushes them sideways (units per second).
		/// </summary>
		public void Update (float dt, float wind) {
			for(int i = _pieces.Count - 1; i >= 0; i--) {
				Piece piece = _pieces[i];
				UpdatePiece(piece, dt, wind);
				if(piece.age > LIFETIME || piece.sprite.y < -Futile.screen.height) {
					piece.sprite.RemoveFromContainer();
					_pieces.RemoveAt(i);
				}
			}
		}

		public void Reset () {
			foreach(Piece piece in _pieces)
				piece.sprite.RemoveFromContainer();
			_pieces.Clear();
		}

		private void UpdatePiece (Piece piece, float dt, float wind) {
			piece.age += dt;
			// Air slows the sideways throw; gravity pulls down to a slow paper-like fall.
			piece.speedX -= piece.speedX * Mathf.Min(1f, 1.5f * dt);
			piece.speedY = Mathf.Max(piece.speedY - GRAVITY * dt, -MAX_FALL_SPEED);
			piece.flip += piece.flipSpeed * dt;
			piece.sprite.x += (piece.speedX + wind + Mathf.Sin(piece.flip * 0.5f) * 30f) * dt;
			piece.sprite.y += piece.speedY * dt;
			piece.sprite.rotation += piece.spin * dt;
			// Flipping over shows the piece edge-on for a moment.
			piece.sprite.scaleX = piece.size * Mathf.Cos(piece.flip);
			piece.sprite.scaleY = piece.size;
			piece.sprite.alpha = Mathf.Clamp01((LIFETIME - piece.age) * 2f);
		}
	}
}
