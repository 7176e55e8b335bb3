/*
 * Represents tile collision as a 3 by 3 grid of solid cells and turns it into Unity 2D box
 * colliders. ApplyShape builds shapes from row and column bars, AddValue sets single cells, and
 * Merge unions in another box; all three only set cells, never clear them. A running count of
 * solid cells lets isEmpty and isFull answer without scanning. CreateColliders then emits either
 * one full-tile collider or one third-size collider per solid cell under a target object.
 */
using UnityEngine;

namespace Lunar.Tilemap
{
	public class ColliderBox
	{
		public enum ColliderShape
		{
			Empty,
			Center,
			Left,
			Right,
			Vertical,
			Up,
			Down,
			Horizontal,
			UpDown,
			LeftRight,
			UpLeft,
			UpRight,
			UpVertical,
			DownLeft,
			DownRight,
			DownVertical,
			MiddleLeft,
			Cross,
			MiddleRight,
			UpRightLeft,
			DownRightLeft,
			MiddleRightLeft,
			Full
		}

		/// <summary>
		/// Cells are stored row-major at index x + y * 3, with row 0 placed at the top by
		/// CreateColliders.
		/// </summary>
		protected bool[] values;
		/// <summary>
		/// Number of true cells, kept in step with values by AddValue and Merge so no cell is
		/// counted twice.
		/// </summary>
		private int count;

		public ColliderBox( ColliderShape shape = ColliderShape.Empty )
		{
			values = new bool[ 3 * 3 ];
			ApplyShape (shape);
		}

		public void Merge(ColliderBox other)
		{
			if (other == null)
				return;

			for (int i = 0; i < 9; ++i) {
				// Counts only cells this box did not already have, so count stays the number of
				// distinct solid cells.
				if (values [i] == false && other.values [i]) {
					values [i] = true;
					count++;
				}
			}
		}

		public void ApplyShape( ColliderShape shape )
		{
			// Composite shapes call this recursively for their bars; overlapping cells count once,
			// so Cross sets 3 + 3 - 1 = 5 cells.
			switch (shape) {

			// Empty has no case here and adds nothing.
			case ColliderShape.Center:
				AddValue (1, 1);
				return;

			case ColliderShape.Left:
				AddValue (0, 0);
				AddValue (0, 1);
				AddValue (0, 2);
				return;

			case ColliderShape.Vertical:
				AddValue (1, 0);
				AddValue (1, 1);
				AddValue (1, 2);
				return;

			case ColliderShape.Right:
				AddValue (2, 0);
				AddValue (2, 1);
				AddValue (2, 2);
				return;

			case ColliderShape.Up:
				AddValue (0, 0);
				AddValue (1, 0);
				AddValue (2, 0);
				return;

			case ColliderShape.Down:
				AddValue (0, 2);
				AddValue (1, 2);
				AddValue (2, 2);
				return;

			case ColliderShape.Horizontal:
				AddValue (0, 1);
				AddValue (1, 1);
				AddValue (2, 1);
				return;

			case ColliderShape.UpDown:
				ApplyShape (ColliderShape.Up);
				ApplyShape (ColliderShape.Down);
				return;

			case ColliderShape.UpVertical:
				ApplyShape (ColliderShape.Up);
				ApplyShape (ColliderShape.Vertical);
				return;

			case ColliderShape.DownVertical:
				ApplyShape (ColliderShape.Down);
				ApplyShape (ColliderShape.Vertical);
				return;

			case ColliderShape.LeftRight:
				ApplyShape (ColliderShape.Left);
				ApplyShape (ColliderShape.Right);
				return;

			case ColliderShape.MiddleLeft:
				ApplyShape (ColliderShape.Left);
				ApplyShape (ColliderShape.Horizontal);
				return;

			case ColliderShape.MiddleRight:
				ApplyShape (ColliderShape.Right);
				ApplyShape (ColliderShape.Horizontal);
				return;

			case ColliderShape.MiddleRightLeft:
				ApplyShape (ColliderShape.Left);
				ApplyShape (ColliderShape.Right);
				ApplyShape (ColliderShape.Horizontal);
				return;

			case ColliderShape.Cross:
				ApplyShape (ColliderShape.Vertical);
				ApplyShape (ColliderShape.Horizontal);
				return;

			// Vertical plus Left plus Right covers all nine cells, which makes isFull true.
			case ColliderShape.Full:
				ApplyShape (ColliderShape.Vertical);
				ApplyShape (ColliderShape.Left);
				ApplyShape (ColliderShape.Right);
				return;

			case ColliderShape.DownLeft:
				ApplyShape (ColliderShape.Down);
				ApplyShape (ColliderShape.Left);
				return;

			case ColliderShape.DownRight:
				ApplyShape (ColliderShape.Down);
				ApplyShape (ColliderShape.Right);
				return;

			case ColliderShape.DownRightLeft:
				ApplyShape (ColliderShape.Down);
				ApplyShape (ColliderShape.Right);
				ApplyShape (ColliderShape.Left);
				return;

			case ColliderShape.UpRight:
				ApplyShape (ColliderShape.Up);
				ApplyShape (ColliderShape.Right);
				return;

			case ColliderShape.UpLeft:
				ApplyShape (ColliderShape.Up);
				ApplyShape (ColliderShape.Left);
				return;

			case ColliderShape.UpRightLeft:
				ApplyShape (ColliderShape.Up);
				ApplyShape (ColliderShape.Right);
				ApplyShape (ColliderShape.Left);
				return;
			}
		}

		public void AddValue(int x, int y)
		{
			var index = x + y * 3;

			// Skipping cells that are already set keeps count correct when shapes overlap.
			if (values[index] == false)
			{
				values[index] = true;
				count += 1;
			}
		}

		public bool IsSolidAt(int x, int y)
		{
			// Expects x and y in 0..2; there is no range check here.
			var index = x + y * 3;
			return values[index];
		}

		public bool isEmpty()
		{
			return count <= 0;
		}

		public bool isFull()
		{
			return count >= 9;
		}

		public static void CreateBoxCollider(GameObject targetObject, float pX, float pY, float xMin, float yMin, float xMax, float yMax, int collisionLayerID)
		{
			var childObj = new GameObject("Collider");

			childObj.transform.parent = targetObject.transform;
			childObj.transform.localPosition = new Vector3(pX, pY, 0);
			childObj.transform.localScale = Vector3.one;
			childObj.layer = collisionLayerID;

			var mesh = new Mesh ();

			mesh.vertices = new Vector3[] { 
				new Vector3(xMin, yMin), 
				new Vector3(xMax, yMin), 
				new Vector3(xMax, yMax), 
				new Vector3(xMin, yMax) 
			};

			// Two triangles over the four corners form the quad mesh; the BoxCollider2D below
			// covers the same rectangle, centred on its middle.
			mesh.triangles = new int[] { 2, 1, 0, 0, 3, 2 };

			var meshFilter = childObj.AddComponent<MeshFilter> ();

			meshFilter.sharedMesh = mesh;

			var collider = childObj.AddComponent<BoxCollider2D> ();
			collider.size = new Vector2(xMax - xMin, yMax - yMin);
			collider.offset = new Vector2((xMin + xMax) / 2, (yMin + yMax) / 2);
		}

		public void CreateColliders(GameObject targetObject, int collisionLayerID)
		{
			if (this.isFull())
			{
				// A full box becomes a single unit-square collider instead of nine cell colliders.
				CreateBoxCollider(targetObject, 0, 0, 0, 0, 1, 1, collisionLayerID);
			}
			else
			{
				var tileSize = 1.0f / 3.0f;

				var index = 0;

				for (var y = 0; y < 3; ++y)
				{
					for (var x = 0; x < 3; ++x)
					{
						var occupied = values [index];
						index += 1;

						if (occupied)
						{
							// Row y is placed at height (2 - y) / 3, so row 0 is the top: cell (1,
							// 0) sits at (1/3, 2/3).
							CreateBoxCollider(targetObject, x * tileSize, (2 - y) * tileSize, 0, 0, tileSize, tileSize, collisionLayerID);
						}
					}
				}
			}
		}
	}
}
