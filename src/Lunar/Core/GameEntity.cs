/*
 * Abstract base for game objects that sit in a spatial grid and belong to a player, plus the
 * handler types that attach a controller and a renderer to an entity. An entity stays inert until
 * Reinit binds it to a grid and a player and then calls the subclass Init. Destroy removes the
 * entity from the grid, after which Reinit can bind it again. Subclasses supply position,
 * direction, update and serialization. The base class derives screen position, visibility and
 * distance from these. TriggerEvent forwards an event ID to both handlers.
 */
using System.IO;
using UnityEngine;

using Lunar.Input;
using Lunar.Utils;
using Lunar.Graphics;

namespace Lunar.Core {
	/// <summary>
	/// Keeps a fixed back-reference to the entity it serves. OnEvent does nothing unless a subclass
	/// overrides it.
	/// </summary>
	public abstract class GameEntityHandler{
		private GameEntity _entity;

		public GameEntityHandler(GameEntity target) {
			_entity = target;
		}

		public GameEntity Entity {
			get { return _entity; }
		}
		
		public virtual void OnEvent(int eventID) {}
	}
	
	public abstract class GameEntityController : GameEntityHandler {
		public abstract void Update(float deltaTime);
		
		public GameEntityController(GameEntity target) : base(target) {}
	}

	public abstract class GameEntityRenderer : GameEntityHandler {
		public abstract void Render(RenderAttributes attributes, GraphicCanvas canvas);

		public GameEntityRenderer(GameEntity target) : base(target) {}
		
		/// <summary>
		/// These pass through to the entity, so they fail until Reinit has set the entity's player
		/// instance.
		/// </summary>
		public PlayerState playerState {
			get { return Entity.playerState; }
		}
		public PlayerInstance playerInstance {
			get { return Entity.playerInstance; }
		}
	}

	public abstract class GameEntity {
		public enum Ownership {
			Local,
			Remote
		}

		private PlayerInstance	_playerInstance;
		private SpatialGrid		_grid;
		private SpatialRange	_range;
		protected internal float	_rectX1, _rectY1, _rectX2, _rectY2;

		public GameEntityController	Controller;
		public GameEntityRenderer	Renderer;
		public GameEntity.Ownership	ownership;

		private bool _active;
		public uint queryID;
		
		public GameEntity() {
			_active = false;
		}
		
		public PlayerInstance playerInstance {
			get { return _playerInstance; }
		}

		public PlayerState playerState {
			get { return playerInstance.State; }
		}

		public SpatialGrid Grid {
			get { return _grid; }
		}

		public SpatialRange Range {
			get { return _range; }
			set { _range = value; }
		}

		public bool VisibleOnScreen() {
			float x, y;
			GetScreenPosition(out x, out y, false);
			GraphicCanvas canvas = playerInstance.Canvas;
			// The entity counts as visible when its screen point in pixels lies inside the canvas,
			// with the right and bottom edges excluded. The entity's own size is not considered.
			return (x >= 0 && y >= 0 && x < canvas.targetWidth && y < canvas.targetHeight);
		}

		public void GetScreenPosition(out float x, out float y, bool normalized = false) {
			// World -> Screen
			GetPosition(out x, out y);
			GameCamera cam = playerInstance.Camera;
			// One world unit equals 16 screen pixels. For example, a position 2.5 units right of
			// the camera gives x = 40. The normalized option divides by the canvas size, so 40 on
			// a 320-wide canvas gives 0.125.
			x = (x - cam.X);
			y = (y - cam.Y);

			x *= 16f;
			y *= 16f;

			if (normalized) {
				GraphicCanvas canvas = playerInstance.Canvas;
				x = x / canvas.targetWidth;
				y = y / canvas.targetHeight;
			}
		}
		
		public bool Active {
			get { return _active; }
		}
		
		public void Reinit(SpatialGrid grid, PlayerInstance playerInstance) {
			// Reinit is ignored while the entity is active, so Destroy must run first to rebind
			// it.
			if(_active)
				return;
			_playerInstance = playerInstance;
			// The range is reset to an inverted one, with the start keys above the end keys,
			// before Init runs.
			_range.startKey = new SpatialKey(999,999);
			_range.endKey   = new SpatialKey(-999,-999);
			_grid = grid;
			_active = true;
			// Init runs last, after the player, grid and active flag are set.
			Init();
		}

		public void Destroy() {
			if(!_active)
				return;
			_active = false;
			// The flag is cleared before the grid removal, so a second Destroy does nothing.
			_grid.DeleteEntity(this);
		}

		public void TriggerEvent(int eventID) {
			if(Controller != null)
				Controller.OnEvent(eventID);
			if(Renderer != null)
				Renderer.OnEvent(eventID);
		}
		
		// Functions 
		public abstract void GetPosition(out float x, out float y);
		public abstract void GetDirection(out float dX, out float dY);
		public abstract void SetPosition(float x, float y);
		public abstract void Update(float deltaTime);
		protected abstract void Init();

		public float DistanceToEntity(GameEntity other) {
			// Returns -1 instead of a distance for null or for the entity itself, so a negative
			// result means there is no other entity.
			if(other == null || other == this)
				return -1;
			float x1, y1;
			GetPosition(out x1, out y1);
			float x2, y2;
			other.GetPosition(out x2, out y2);
			return MathUtils.Distance(x1,y1,x2,y2);
		}

		// Serializing

		public abstract void Serialize(BinaryWriter writer);
		public abstract void Unserialize(BinaryReader reader);
	}


}
