/*
 * Draws a tunnel by mapping each screen pixel to a polar texture coordinate: the texture row comes
 * from inverse radius and the column from angle. The constructor precomputes that mapping once,
 * for a table twice the screen size each way and centred in its middle, so the look direction
 * slides a screen-sized window over it without recomputing. Update samples the source tile through
 * the window, applies depth and roll, zeroes red in a dither near the centre, and uploads into the
 * sprite bank's render target.
 */
using UnityEngine;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Utils;

namespace Lunar.Sprites
{
	public class TunnelRenderer
	{
		/// <summary>
		/// One precomputed table entry: texture row (raw and wrapped into the texture height) and
		/// texture column.
		/// </summary>
		protected struct TunnelPixel
		{
			public int distance;
			public int distanceMod;
			public int angle;
		}

		public const int mapWidth = 24;
		public const int mapHeight = 24;

		private int _depth;
		private int _roll;

		public float lookX;
		public float lookY;

		public Palette.Layer paletteLayer;

		private bool _needsUpdate = true;
		private float _drawnLookX, _drawnLookY;

		private int screenWidth;
		private int screenHeight;

		private Color32 black = new Color32 (0, 0, 0, 0xFF);
		private Color32[] buffer;
		private int texWidth;
		private int texHeight;

		private float ratio = 32;
		private TunnelPixel[] pixelTable;
		private SpriteTile sourceTile;

		private SpriteObject renderObj;
		private SpriteData renderData;
		private SpriteFrame renderFrame;

		public TunnelRenderer(int screenWidth, int screenHeight, SpriteObject tunnelSprite, string tunnelLayer = "")
		{
			this.screenWidth = screenWidth;
			this.screenHeight = screenHeight;

			renderFrame = SpriteBank.Instance.CreateRenderTarget (screenWidth, screenHeight);
			renderData = renderFrame.Data;

			var baseLayer = string.IsNullOrEmpty(tunnelLayer) ? tunnelSprite.firstLayer : tunnelSprite.FindLayer(tunnelLayer);

			sourceTile = baseLayer.FindTile(0);
			buffer = new Color32[this.screenHeight * this.screenWidth];

			texWidth = sourceTile.Width;
			texHeight = sourceTile.Height;

			pixelTable = new TunnelPixel[this.screenHeight * this.screenWidth * 4];

			// halfX holds the full screen width, which is the table's centre column since the
			// table is twice as wide as the screen.
			var halfX = this.screenWidth;
			var halfY = this.screenHeight;

			for(var v = 0; v < halfY * 2; ++ v) {
				for(var h = 0; h < halfX * 2; ++ h) {

					var dx = h - halfX;
					var dy = v - halfY;

					// Distance is inverse to radius, so texture rows crowd toward the centre; the
					// exact centre takes the distance of radius 1.
					var distance = (int)(ratio * (texWidth / Mathf.Max (1f, Mathf.Sqrt (dx * dx + dy * dy))));
					var longitude = Mathf.Atan2(dy, dx) / (Mathf.PI * 2.0f);

					longitude += 0.25f; // to handle pivot and wrap

					while ( longitude < 0 ) ++ longitude;

					longitude *= 2;

					// Longitude runs 0..2 around the circle, so the texture width is laid twice
					// around the ring; texWidth 64 and longitude 1.5 give column 94, in the second
					// pass.
					var angle =  (int)( ( texWidth - 1 ) * longitude );

					var index = tofs(h, v);

					pixelTable[index].distance = distance;
					// The row is pre-wrapped so Update only has to add the depth offset.
					pixelTable[index].distanceMod = distance % texHeight;
					pixelTable[index].angle = angle;
				}
			}
		}

		private int tofs(int x, int y)
		{
			// The row stride is twice the screen width because the table is twice as wide as the
			// screen.
			return y * ( 2 * screenWidth ) + x;
		}

		public int currentDepth
		{
			get { return _depth; }
			set {
				if (currentDepth == value)
					return;

				_depth = value;

				_needsUpdate = true;
			}
		}

		public int currentRoll
		{
			get { return _roll; }
			set {
				if (currentRoll == value)
					return;

				_roll = value;

				_needsUpdate = true;
			}
		}

		Color32[] tunnel_tex;
		int centerX;
		int centerY;

		void Update(SpriteFrame frame)
		{
			tunnel_tex = frame.Data.pixels;
			_drawnLookX = lookX;
			_drawnLookY = lookY;

			int layerOfs = currentDepth;
			int roll = currentRoll;

			// Look values shift the sampling window; at look 0 the window starts half a screen in,
			// centring the tunnel.
			int centersShiftX = (int)(screenWidth * 0.5f + (int)(screenWidth * lookX));
			int centersShiftY = screenHeight / 2 + (int)(screenHeight * lookY);

			centersShiftY -= 80;

			for(int y = 0; y < screenHeight; ++y) {
				int absoluteVCoordOnSource = y;
				absoluteVCoordOnSource += centersShiftY;

				for(int x = 0; x < screenWidth; ++x) {
					int absoluteHCoordOnSource = x;
					absoluteHCoordOnSource += centersShiftX;

					int tableOfs = tofs(absoluteHCoordOnSource, absoluteVCoordOnSource);

					var pixel = pixelTable[tableOfs];

					// Depth Calculation
					int distance = (pixel.distance + layerOfs) / texHeight;
					int distanceMod = pixel.distanceMod + layerOfs;
					// The double modulo keeps the row in 0..texHeight-1 for negative depth: row 5
					// with depth -10 and texHeight 32 gives 27.
					distanceMod = (distanceMod % texHeight + texHeight) % texHeight;

					// Roll Calculation and Perspective Compensation
					int angle     = pixel.angle + roll;
					int angleRows  = angle / texWidth;
					angle     = angle % texWidth;
					// A negative roll wraps back to the previous pass.
					if (angle < 0) { angle += texWidth; --angleRows; }

					// Odd passes read the texture mirrored, so at each pass boundary the same edge
					// column meets itself; column 94 with texWidth 64 becomes pass 1, column 30,
					// mirrored to 33.
					bool rowIsReversed = (angleRows % 2 != 0);

					if (rowIsReversed)
						angle = (texWidth - 1) - angle;

					var color = (Color)tunnel_tex[distanceMod * texWidth + angle ];

					// Radial Fade, Vertical Dither

					float dx = (screenWidth - x) - centersShiftX;
					float dy = (screenHeight - y) - centersShiftY;

					float dist = Mathf.Sqrt (dx * dx + dy * dy);
					// Distance from the tunnel centre is scaled so a radius of texWidth * 0.1
					// reaches 1, then clamped and squared, so it climbs slowly near the centre.
					dist /= (texWidth * 0.1f);

					if (dist > 1.0f)
						dist = 1.0f;

					dist *= dist;

					// Pixels whose 2x2 Bayer threshold exceeds the faded distance have their red
					// channel zeroed, a dither that thins out away from the centre.
					float isDitherOnThisRow = ((Utils.DitherUtils.Bayer2x2[(x & 1) + ((y & 1)  * 2)] <= dist) ? 1.0f : 0.0f);

					color.r = Mathf.Lerp (0.0f, color.r, isDitherOnThisRow);

					buffer[y * screenWidth + x] = color;
				}
			}

			centerX = screenWidth - centersShiftX;
			centerY = screenHeight - centersShiftY;

			var sprites = SpriteBank.Instance;
			var area = sprites.GetAreaForFrame(renderFrame);

			// Writes into the sprite-bank texture at this frame's area and uploads it, so the
			// render frame shows the new tunnel.
			sprites.Texture.SetPixels32(area.x, area.y, renderData.Width, renderData.Height, buffer);
			sprites.Texture.Apply();
		}

		public void Render(GraphicCanvas canvas)
		{
			// The tunnel is only redrawn after depth, roll or look change; otherwise the cached frame
			// is reused.
			if (_needsUpdate || lookX != _drawnLookX || lookY != _drawnLookY)
			{
				_needsUpdate = false;

				// Get the first frame of the tile
				SpriteFrame frame = sourceTile.FindFrame(0);

				// Render the tunnel into the buffer using the first frame
				Update(frame);
			}

			// Output it to the screen as a canvas object
			SpritePiece piece = SpritePiece.Allocate();

			piece.SetFrame (this.renderFrame);
			piece.offsetX = 0;
			piece.offsetY = 0;
			piece.coordMode = CoordKind.Screen;
			piece.paletteLayer = paletteLayer;
			// A fixed order layer for the tunnel piece, independent of any canvas attributes.
			piece.orderLayer = -400.0f;

			canvas.Add(piece);
		}
	}
}
