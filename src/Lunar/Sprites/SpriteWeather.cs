/*
 * Simulates a fixed pool of drifting, spinning sprite particles drawn over the screen. Each Render
 * call advances every visible particle, respawns any whose lifetime has run out, and wraps its
 * position into the canvas so a particle leaving one edge reappears on the other. The eased
 * Intensity value decides how many particles are shown by comparing it against a fixed
 * per-particle threshold set once in the constructor.
 */
using System;
using System.Linq;
using UnityEngine;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Utils;

namespace Lunar.Sprites
{
	public class SpriteWeather
	{
		private GraphicCanvas _canvas;
		private SpriteLayer _layer;

		private WeatherPiece[] _pieces;

		private float minDX;
		private float maxDX;
		private float minDY;
		private float maxDY;
		private float minDR;
		private float maxDR;

		private float targetWidth;
		private float targetHeight;

		public int orderLayer;
		public Palette.Layer paletteLayer;

		private EaseValue _intensity;
		public EaseValue Intensity
		{
			get {
				return _intensity;
			}
		}

		public SpriteWeather(GraphicCanvas canvas, SpriteLayer layer, int pieceCount)
		{
			_intensity = new EaseValue (canvas.clock);

			this._canvas = canvas;
			this._layer = layer;
			layer.Cache ();

			orderLayer = 10;
			minDX = -1;
			maxDX = 1;
			minDY = -0.5f;
			maxDY = -1;
			minDR = 0.1f;
			maxDR = 2.0f;

			// The spawn area is kept in units of 16 pixels; Render multiplies positions back by
			// 16.
			targetWidth = _canvas.targetWidth / 16;
			targetHeight = _canvas.targetHeight / 16;

			_pieces = new WeatherPiece[pieceCount];

			// Create a semi-random distribution of piece references to prevent up/down flicker
			var refArray = new int[ pieceCount ];
			for ( var i = 0; i < pieceCount; ++i )
				refArray [i] = i + 1;

			var rnd = new System.Random ();
			refArray = refArray.OrderBy ( x => rnd.Next () ).ToArray ();
			var refCount = (float)pieceCount;

			for (var i = 0; i < _pieces.Length; i += 1) {
				// A start time of -999 with life 0 makes the first Render divide by zero, giving
				// infinity, which exceeds 1 and forces a respawn.
				_pieces[i].time = -999;
				_pieces[i].life = 0;
				// Thresholds run from 1/n to 1 in shuffled order; with 100 pieces and intensity
				// 0.5, the 50 pieces whose reference is at most 0.5 are drawn.
				_pieces [i].reference = refArray [i] / refCount;
			}
		}

		public void SetHorizontalSpawnRange(float min, float max)
		{
			minDX = min;
			maxDX = max;
		}

		public void SetVerticalSpawnRange(float min, float max)
		{
			minDY = min;
			maxDY = max;
		}

		public void SetAngularSpawnRange(float min, float max)
		{
			minDR = min;
			maxDR = max;
		}

		private void RespawnPiece(int index)
		{
			var speedMod = 3.0f;

			var camera = _canvas.Camera;

			_pieces[index].x = MathUtils.RandomFloat(0.0f, targetWidth) + camera.X;
			// The first spawn (life still 0) places the piece anywhere in view; later respawns
			// start at the top edge, targetHeight above the camera.
			_pieces[index].y = ((_pieces[index].life <= 0) ? MathUtils.RandomFloat(0.0f, targetHeight) : targetHeight) + camera.Y;
			_pieces[index].angle = 0;

			// Horizontal and vertical speeds are tripled; spin speed is not.
			_pieces[index].dx = MathUtils.RandomFloat(minDX, maxDX) * speedMod;
			_pieces[index].dy = MathUtils.RandomFloat(minDY, maxDY) * speedMod;
			_pieces[index].dr = MathUtils.RandomFloat(minDR, maxDR);

			_pieces[index].id = MathUtils.RandomInt(0, 5);

			_pieces[index].time = Time.time;
			// Lifetime is 1 to 9 seconds.
			_pieces[index].life = MathUtils.RandomFloat(1.0f, 9.0f);
		}

		public void Render(ref RenderAttributes attributes)
		{
			var camera = _canvas.Camera;

			var intensity = Intensity.Value;

			for (var i = 0; i < _pieces.Length; i += 1)
			{
				if (_pieces [i].reference > intensity)
					continue;

				// Normalised age: 0 at spawn, 1 at the end of life.
				var life = Time.time - _pieces[i].time;
				life /= _pieces[i].life;

				if (life > 1.0f)
				{
					// Resetting the age lets the respawned piece draw at full alpha this frame.
					life = 0;
					RespawnPiece(i);
				}

				_pieces[i].x += _pieces[i].dx * Time.deltaTime;
				_pieces[i].y += _pieces[i].dy * Time.deltaTime;
				_pieces[i].angle += _pieces[i].dr * Time.deltaTime;

				// Each particle id is looked up as a tile name in the layer.
				var tile = _layer.FindTile(_pieces[i].id.ToString());
				var frame = tile.FindFrame(0);

				var piece = SpritePiece.Allocate();
				piece.SetFrame(frame);

				var pieceX = _pieces[i].x - camera.X;
				var pieceY = _pieces[i].y - camera.Y;

				pieceX *= 16;
				pieceY *= 16;

				// Wraps the pixel position into the canvas; a piece at -10 on a 320 wide canvas is
				// drawn at 310.
				while (pieceX > _canvas.targetWidth)
					pieceX -= _canvas.targetWidth;
				while (pieceX < 0)
					pieceX += _canvas.targetWidth;

				while (pieceY > _canvas.targetHeight)
					pieceY -= _canvas.targetHeight;
				while (pieceY < 0)
					pieceY += _canvas.targetHeight;

				piece.offsetX = pieceX;
				piece.offsetY = pieceY;
				// Adds to the allocated piece's order rather than replacing it, stacking the
				// caller's order layer and this weather's own.
				piece.orderLayer += (int)attributes.orderLayer;
				piece.orderLayer += orderLayer;
				piece.alphaMask = 47;
				piece.paletteLayer = paletteLayer;
				piece.pivotX = pieceX;
				piece.pivotY = pieceY;
				piece.rotation = _pieces[i].angle;

				var alpha = 1.0f;
				var circleOfLifeStart = 0.80f;

				if ( life > circleOfLifeStart )
					alpha = 1.0f - (life - circleOfLifeStart) / (1.0f - circleOfLifeStart);
				else
					alpha = 1.0f;

				alpha *= attributes.alpha;

				piece.alpha = alpha;
				piece.alignX = SpriteAlignHorizontal.Center;
				piece.alignY = SpriteAlignVertical.Center;
				piece.coordMode = CoordKind.Screen;

				_canvas.Add(piece);
			}
		}
	}
}
