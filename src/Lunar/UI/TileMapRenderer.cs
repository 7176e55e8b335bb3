/*
 * Draws the streamed tile map for one player and listens to its TileStreamer. Each Render call
 * first passes the camera's chunk to streamer.Update, which may call back OnChunkChange, and then
 * takes one of two paths. The 2D path draws pooled decals and every tile that covers the canvas,
 * fetching neighbouring chunks from the streamer. The 3D path keeps one mesh GameObject per chunk
 * key for the 3-by-3 chunks around the centre, and rebuilds a mesh only when a chunk change or
 * warp sets needsChunkUpdate, the sprite atlas changes, or a hidden chunk comes back.
 * OnChunkChange hides chunks that lie two steps away.
 */
using Lunar.Core;
using Lunar.Geometry;
using Lunar.Graphics;
using Lunar.Sprites;
using Lunar.Tilemap;
using Lunar.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.UI
{
	public class TileMapRenderer : ITileStreamerListener
	{
		/// <summary>
		/// Private
		/// </summary>
		private Dictionary<ChunkKey, RenderChunkObject> _renderChunks = new Dictionary<ChunkKey, RenderChunkObject>();
		private PlayerInstance playerInstance;

		/// <summary>
		/// Added to the incoming orderLayer in Render2D, so both tiles and decals are drawn at -200
		/// relative to the caller's order.
		/// </summary>
		public int layerOrder = -200;
		public Lunar.Graphics.Palette.Layer paletteLayer;

		public TileMapRenderer(PlayerInstance playerInstance)
		{
			this.playerInstance = playerInstance;
		}

		/// <summary>
		/// Private data
		/// </summary>
		private TileStreamer _streamer;
		public TileStreamer streamer
		{
			get { return _streamer; }
			set
			{
				_streamer = value;
				// Registering as listener is what lets streamer.Update reach OnChunkChange.
				_streamer.listener = this;
			}
		}

		/// <summary>
		/// Decals
		/// </summary>
		private TileDecal[] _decals = new TileDecal[2000];
		/// <summary>
		/// Returns null when the layer is null, when all 2000 slots hold active decals, or when the
		/// layer has no tile 0. In that last case the slot stays inactive and free for reuse.
		/// </summary>
		public TileDecal AddDecal(float x, float y, SpriteLayer layer, SpriteColorScheme palette, float duration = 2.0f)
		{
			if (layer == null)
			{
				return null;
			}

			//Locate a free slot
			int decalIndex = -1;
			// Takes the first slot that is null or inactive. Slot objects are created once and
			// then reused, so a caller's old reference may later describe another decal.
			for (int i = 0; i < _decals.Length; i++)
			{
				TileDecal checkDecal = _decals[i];
				if (checkDecal == null || !checkDecal.active)
				{
					decalIndex = i;
					break;
				}
			}
			if (decalIndex < 0)
			{
				//Out of decal slots!
				return null;
			}

			//No need to recreate, just reset
			if (_decals[decalIndex] == null)
			{
				_decals[decalIndex] = new TileDecal();
			}
			TileDecal decal = _decals[decalIndex];
			decal.time = Time.time;
			decal.duration = duration;
			decal.x = x;
			decal.y = y;
			decal.rotation = 0.0f;
			decal.orderOfs = 1.0f;
			decal.layer = layer;
			decal.palette = palette;
			decal.orientation = SpriteOrientation.Horizontal;
			decal.flipHorizontal = false;
			decal.flipVertical = false;

			SpriteTile firstTile = layer.FindTile(0);
			decal.active = (firstTile != null);
			if (!decal.active)
			{
				return null;
			}
			decal.minFrame = 0;
			// The animation covers frames 0 to FrameCount-1 of tile 0.
			decal.maxFrame = firstTile.FrameCount - 1;
			return decal;
		}

		//
		//Render static decals on top of the rendered tilemap
		//
		private void RenderDecals(RenderAttributes attributes)
		{
			GraphicCanvas canvas = playerInstance.Canvas;
			for (int i = 0; i < _decals.Length; i++)
			{
				TileDecal decal = _decals[i];
				if ( decal == null || !decal.active)
				{
					continue;
				}
				
				//
				//Determine time of tile animation
				//
				float timeDiff = Time.time - decal.time;
				// Decals fade linearly over the last second of their duration. With a duration of
				// 2, stopTimer is 1, so at 1.5 seconds alpha is 0.5 and from 2 seconds it is 0.
				float stopTimer = decal.duration - 1;
				float fadeAlpha;
				if (timeDiff > stopTimer)
				{
					fadeAlpha = timeDiff - stopTimer;
					if(fadeAlpha > 1)
					{
						fadeAlpha = 1;
					}
					fadeAlpha = (1.0f - fadeAlpha);
				}
				else
				{
					fadeAlpha = 1f;
				}
				// Reaching zero alpha frees the slot for AddDecal.
				if (fadeAlpha <= 0)
				{
					decal.active = false;
					continue;
				}
				SpritePiece sprite = SpritePiece.Allocate();
				sprite.offsetX = _decals[i].x;
				sprite.offsetY = _decals[i].y;
				// The decal's orderOfs is added on top of the caller's order layer, keeping decals
				// above the tiles.
				sprite.orderLayer += attributes.orderLayer;
				sprite.alpha = fadeAlpha * attributes.alpha;
				sprite.orderLayer += decal.orderOfs;
				sprite.rotation = decal.rotation;
				sprite.pivotX = decal.x;
				sprite.pivotY = decal.y;
				sprite.flipHorizontal = decal.flipHorizontal;
				sprite.flipVertical = decal.flipVertical;
				sprite.palette = decal.palette;
				// Frames advance in proportion to elapsed time over the duration and are clamped
				// to maxFrame. For example, a duration of 2 with frames 0..4 shows frame 2 at 1
				// second.
				int frameIndex = decal.minFrame + (int)((timeDiff / decal.duration) * (decal.maxFrame - decal.minFrame));
				if(frameIndex > decal.maxFrame)
				{
					frameIndex = decal.maxFrame;
				}
				SpriteFrame frame = decal.GetFrame(frameIndex);
				if(frame == null)
				{ 
					continue;
				}
				sprite.SetFrame(frame);
				// This replaces the earlier alpha: decals with more than one frame draw fully
				// opaque, while single-frame decals use the fade alone, without attributes.alpha.
				if (decal.maxFrame > decal.minFrame)
				{
					fadeAlpha = 1.0f;
				}
				sprite.alpha = fadeAlpha;
				sprite.orientation = decal.orientation;
				sprite.coordMode = CoordKind.World;
				sprite.alignX = SpriteAlignHorizontal.Center;
				sprite.alignY = SpriteAlignVertical.Center;
				sprite.paletteLayer = paletteLayer;
				canvas.Add(sprite);
			}
		}

		private bool _markActive;
		private int _markX;
		private int _markY;
		/// <summary>
		/// From then on, Render2D skips the tile at this global tile position. The shown code never
		/// clears the mark.
		/// </summary>
		public void MarkPos(int x, int y)
		{
			_markActive = true;
			_markX = x;
			_markY = y;
		}

		/// <summary>
		/// Render
		/// </summary>
		public void Render(RenderAttributes attributes)
		{
			GraphicCanvas canvas = playerInstance.Canvas;
			GameCamera camera = playerInstance.Camera;

			//
			//Determine current position of camera in chunk space
			//
			int cx = Mathf.FloorToInt(camera.X / GameManager.ChunkSize);
			int cy = Mathf.FloorToInt(camera.Y / GameManager.ChunkSize);
			// Must run before either path, since both read the streamer's centre chunk and Update
			// may fire OnChunkChange.
			streamer.Update(cx, cy);
			if (attributes.renderMode == CanvasRenderMode.Render3D)
			{
				Render3D();
			}
			else
			{
				Render2D( attributes);
			}
		}


		public void Render2D(RenderAttributes attributes)
		{
			if (streamer == null)
			{
				Debug.LogError("Streamer not set!");
				return;
			}
			// The shift applies to the attributes passed to RenderDecals as well as to the tiles.
			attributes.orderLayer += layerOrder;

			GraphicCanvas canvas = playerInstance.Canvas;
			GameCamera camera = playerInstance.Camera;

			RenderDecals(attributes);
			//
			//Determine the number of chunks that should be visible horizontally and vertically
			// 
			const int tilePixelWidth = 16;
			// Covers the canvas at 16 pixels per tile plus two spare tiles. The loops also start
			// at -1, adding a margin on the left and top.
			int tileCountX = canvas.targetWidth / tilePixelWidth + 2;
			int tileCountY = canvas.targetHeight / tilePixelWidth + 2;
			// The camera's tile position relative to the origin of the streamer's centre chunk; it
			// may be negative or larger than a chunk.
			int camTX = ((int)(canvas.Camera.X)) - streamer.currentX * GameManager.ChunkSize;
			int camTY = ((int)(canvas.Camera.Y)) - streamer.currentY * GameManager.ChunkSize;
			float alpha = attributes.alpha;
			for (int ty = -1; ty < tileCountY; ty++)
			{
				for (int tx = -1; tx < tileCountX; tx++)
				{
					//
					//Determine locale sample position for tile chunk. If new local sample pos has underflow or overflow, re-aim at nearby tile chunk and adjust 
					//
					int tileOfsX = camTX + tx;
					int tileOfsY = camTY + ty;
					int localOfsX = 0;
					int localOfsY = 0;
					// Wraps the offset into 0..ChunkSize-1 and counts how many chunks it crossed.
					// With a size of 10, -3 becomes 7 in chunk offset -1, and 23 becomes 3 in
					// chunk offset +2.
					while (tileOfsX < 0)
					{
						tileOfsX += GameManager.ChunkSize;
						localOfsX--;
					}
					while (tileOfsX >= GameManager.ChunkSize)
					{
						tileOfsX -= GameManager.ChunkSize;
						localOfsX++;
					}
					while ( tileOfsY >= GameManager.ChunkSize)
					{ 
						tileOfsY -= GameManager.ChunkSize;
						localOfsY++;
					}
					while (tileOfsY < 0)
					{
						tileOfsY += GameManager.ChunkSize;
						localOfsY--;
					}
					//
					//Grab the relative chunk to render the tile from and test it
					//
					TileChunk targetChunk = streamer.GetRelativeChunk(localOfsX,localOfsY);
					if (targetChunk == null)
					{
						continue;
					}
					
					//
					//Make sure the tile from the chunk is ready for reading data
					//
					if(!targetChunk.Ready)
					{
						// The loader is called again on a chunk that is not ready. A chunk still
						// not ready after that is skipped for this frame only.
						streamer.LoadChunk(targetChunk);
						if (!targetChunk.Ready)
						{
							continue;
						}
					}

					//
					//Skip the marked tile
					//
					if (_markActive)
					{
						// Compares global tile coordinates: the chunk origin plus the local
						// offset.
						if (targetChunk.X * GameManager.ChunkSize + tileOfsX == _markX && targetChunk.Y * GameManager.ChunkSize + tileOfsY == _markY)
						{
							continue;
						}
					}

					//
					//Determine the position of the tile chunk in world space
					//
					float tilePosX = targetChunk.X * GameManager.ChunkSize;
					// The chunk origin is passed to RenderTile together with the local tile
					// offset.
					float tilePosY = targetChunk.Y * GameManager.ChunkSize;

					//
					//Render tile
					//
					ChunkBuilder.RenderTile(tileOfsX, tileOfsY, canvas, targetChunk, (int)tilePosX, (int)tilePosY, paletteLayer, attributes);
				}
			}
		}

		/// <summary>
		/// Chunk management
		/// </summary>
		private class RenderChunkObject
		{
			public GameObject gameObject;
			public Mesh mesh;
			public MeshRenderer renderer;
			public MeshFilter filter;
			public Material material;
			/// <summary>
			/// The SpriteBank atlas the mesh was last built against; RenderChunk rebuilds the mesh
			/// when the current atlas differs.
			/// </summary>
			public uint atlasID;

			public RenderChunkObject(Transform parent, TileChunk targetChunk)
			{

				gameObject = new GameObject("Chunk_" + targetChunk.X + "_" + targetChunk.Y);
				gameObject.transform.SetParent(parent);
				// Chunks are laid out on the X-Z plane 100 units apart, and the object takes the
				// parent's render layer.
				gameObject.transform.localPosition = new Vector3(100 * targetChunk.X, 0, 100 * targetChunk.Y);
				gameObject.layer = parent.gameObject.layer;
				mesh = new Mesh();
				renderer = gameObject.AddComponent<MeshRenderer>();
				filter = gameObject.AddComponent<MeshFilter>();
				Shader shader = Shader.Find("Mesh/Color");
				material = new Material(shader);
				// DontSave keeps the runtime material out of scene saving.
				material.hideFlags = HideFlags.DontSave;
				material.mainTexture = SpriteBank.Instance.Texture;
				renderer.material = material;
				mesh = new Mesh();
				filter.mesh = mesh;
			}
			public void Render(TileStreamer streamer, TileChunk targetChunk)
			{

				//
				//Make sure the tile from the chunk is ready for reading data
				//
				if (!targetChunk.Ready)
				{
					// A chunk that is still not ready leaves the previous mesh and atlasID
					// untouched.
					streamer.LoadChunk(targetChunk);
					if (!targetChunk.Ready)
					{
						return;
					}
				}
				TileMeshBuffer meshBuffer = new TileMeshBuffer();
				TileMeshBuilder meshBuilder = new TileMeshBuilder();

				//
				//Go through all tiles
				//
				for (int j = 0; j < GameManager.ChunkSize; j++)
				{
				for (int i = 0; i < GameManager.ChunkSize; i++)
				{
					TileGroup tile = targetChunk.GetTileAt(i, j);

					//
					//Render top layer and bottom layer
					//
					foreach (TilePiece piece in tile.Layers)
					{
						TileGeometry geometry = TileGeometry.GetCornerTile(piece.tileID);

						// The shape is built at the tallest of the four corner heights.
						byte heightMax = (byte)(Mathf.Max(piece.heightA, Mathf.Max(piece.heightB, Mathf.Max(piece.heightC, piece.heightD))));

						SpriteFrame frame1 = ((piece.layer != null) ? piece.layer.FindFrame(piece.frameID) : null);
						// Without a second layer, the first frame is used for both frame
						// arguments.
						SpriteFrame frame2 = ((piece.layer2 != null) ? piece.layer2.FindFrame(piece.frameID2) : frame1);
						meshBuilder.MakeShape(i, j, geometry, heightMax, 0, meshBuffer, false, true, frame1, frame2, piece.outlineID);
					}

				}
				}
				// The mesh is rebuilt from scratch, with every piece of every tile in the chunk.
				meshBuffer.UpdateMesh(mesh);
				this.atlasID = SpriteBank.Instance.atlasID;
			}
		}
		/// <summary>
		/// Set by OnChunkChange and OnWarp and cleared by Render3D after one pass, so each of the
		/// 3-by-3 chunks is rebuilt once after a change.
		/// </summary>
		private bool needsChunkUpdate;

		private void RenderChunk(int ofsX, int ofsY)
		{
			TileChunk targetChunk = streamer.GetRelativeChunk(ofsX, ofsY);
			//
			//Determine the position of the tile chunk in world space
			//
			if (targetChunk == null)
			{
				return;
			}
			RenderChunkObject obj;
			ChunkKey key = targetChunk.Key;
			if (_renderChunks.ContainsKey(key ))
			{
				obj = _renderChunks[key];
				// A hidden chunk is reactivated and always rebuilt. A visible chunk is skipped
				// when its atlas matches and no update is pending.
				if(!obj.gameObject.activeInHierarchy)
				{
					obj.gameObject.SetActive(true);
				}
				else if (obj.atlasID == SpriteBank.Instance.atlasID
				&& !needsChunkUpdate)
				{
					return;
				}
			}
			else
			{
				// New chunk objects are parented under the canvas world folder and built right
				// away.
				obj = new RenderChunkObject(playerInstance.Canvas.WorldFolder, targetChunk);
				_renderChunks[key] = obj;
			}

			obj.Render(streamer, targetChunk);
		}

		public void Render3D()
		{
			//
			//Go through all relative chunks
			//
			for (int j = -1; j <= 1; j++)
			{
				for (int i = -1; i <= 1; i++)
				{
					RenderChunk(i, j);
				}
			}
			// Cleared only after all nine chunks have had a chance to rebuild.
			needsChunkUpdate = false;
		}
		public void OnChunkChange()
		{
			needsChunkUpdate = true;

			//
			// Hide out of reach tiles
			//
			for (int i = -1; i <= 1; i++)
			{
				// Hides the 12 edge chunks two steps from the centre; the four diagonal corners at
				// (±2, ±2) are not visited. Because DisableChunk goes through GetRelativeChunk,
				// missing neighbours are also created and loaded.
				DisableChunk(i, -2);
				DisableChunk(i, 2);
			}
			for (int i = -1; i <= 1; i++)
			{
				DisableChunk(-2, i);
				DisableChunk(2, i);
			}
		}
		private void DisableChunk(int ofsX, int ofsY)
		{
			// Hides the object if one exists for that key; the cached mesh is kept so reactivation
			// can reuse the object.
			TileChunk chunk = streamer.GetRelativeChunk(ofsX, ofsY);
			if (chunk == null)
			{
				return;
			}
			ChunkKey key = chunk.Key;
			if (_renderChunks.ContainsKey(key) )
			{
				RenderChunkObject obj = _renderChunks[key];
				obj.gameObject.SetActive(false);
			}
		}
		public void OnWarp()
		{
			GameCamera camera = playerInstance.Camera;
			// Places the camera at the origin of the streamer's current chunk and forces the next
			// Render3D pass to rebuild.
			camera.X = GameManager.ChunkSize * streamer.currentX;
			camera.Y = GameManager.ChunkSize * streamer.currentY;
			needsChunkUpdate = true;
		}
	}
}
