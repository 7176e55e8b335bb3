/*
 * Carries the cursor position, current glyph and style flags while text is laid out, with a stack
 * of colours so that closing a nested style tag restores the colour from before it.
 */
namespace Lunar.UI {
	using System.Collections.Generic;
	using Lunar.Sprites;
	using Lunar.Utils;

	public class TextAttributeState {
		public int index;
		public int curX;
		public int curY;
		public int baseX;
		public int baseY;
		public SpriteTile tile;
		public SpriteFrame frame;
		public bool underlined;
		public bool waving;
		private SpriteColorScheme _currentColor;
		public bool lineBreak;
		public bool isSprite;
		public int lineCount;

		private Stack<SpriteColorScheme> _savedColor;

		public SpriteColorScheme color {
			get { return _currentColor; }
		}

		/// <summary>
		/// y decreases per line, so each break moves the cursor tileSize units down and back to
		/// baseX.
		/// </summary>
		public void AddLineBreak(int tileSize) {
			curX = baseX;
			curY -= tileSize;
			lineBreak = true;
			lineCount++;
		}

		public void PushColor(SpriteColorScheme newColor) {
			if (_savedColor == null)
				_savedColor = new Stack<SpriteColorScheme>();
			
			_savedColor.Push(_currentColor);
			_currentColor = newColor;
		}

		public void PopColor() {
			// Popping with an empty stack leaves the current colour unchanged.
			if (_savedColor != null && _savedColor.Count > 0)
				_currentColor = _savedColor.Pop();
		}
	}
}
