/*
 * Builds one square chunk of tiles for a zone, then fills it with spawned objects. Generate reads
 * a sprite frame chosen by TileID and VariationID and turns each pixel into a Tile with random
 * bytes, a border flag and a noise value. It lets the zone finish each tile and stores it in the
 * World. Populate later reads those stored tiles back to pick spawn points and place stairs. Local
 * indices run from 0 to GameManager.ChunkSize - 1, and every method turns them into world
 * coordinates through LocalToGlobal.
 */
using Lunar.Core;
using Lunar.Sprites;
using Lunar.Tilemap;
using Lunar.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Gameplay
{
    public abstract class WorldChunk<TileKind, ActionKind>
    {
        private int _tileID;
        private int _variationID;
        private ChunkKey _key;
        private WorldZone<TileKind, ActionKind> _zone;

        /// <summary>
        /// Per-tile record written by Generate and stored in the World. Because it is a struct,
        /// every read from World.GetTileAt yields a copy, so changing a returned Tile alters
        /// nothing until it is written back with SetTileAt.
        /// </summary>
        public struct Tile
        {
            public TileKind kind;
            public ChunkSpawnClass spawnClass;
            public byte rand;
            public byte rand2;
            public float perlin;
            public bool solid;
            public bool border;
            public ChunkKey position;
            public WorldZone<TileKind, ActionKind> zone;
            public WorldChunk<TileKind, ActionKind> chunk;
        }

        /// <summary>
        /// Local coordinates of the stair tile. -9999 matches no local index, so ForEachTile and
        /// Populate skip no tile and Populate places no stairs until both are set to non-negative
        /// values.
        /// </summary>
        public int stairX = -9999, stairY = -9999;
        public bool edgeLeft, edgeRight, edgeUp, edgeDown;
        public WorldZone<TileKind, ActionKind> adjancentZone;
        public RandomGenerator rndGen;

        public WorldChunk(WorldZone<TileKind, ActionKind> owner, ChunkKey key, int tileID, int variationID, RandomGenerator rndGen)
        {
            _zone = owner;
            _tileID = tileID;
            _variationID = variationID;
            _key = key;
            this.rndGen = rndGen;
        }

        public int TileID { get { return _tileID; } }
        public int VariationID { get { return _variationID; } }
        public ChunkKey Key { get { return _key; } }
        public WorldZone<TileKind, ActionKind> Zone { get { return _zone; } }
        public World<TileKind, ActionKind> World { get { return Zone.World; } }
        public PlayerInstance playerInstance { get { return _zone.playerInstance; } }
        public PlayerState playerState { get { return _zone.playerState; } }

        /// <summary>
        /// Offsets a local index by the chunk key. If ChunkSize were 16, key X 2 with i 3 gives 35,
        /// and key X -1 with i 0 gives -16.
        /// </summary>
        public void LocalToGlobal(int i, int j, out int tx, out int ty)
        {
            tx = (Key.X * GameManager.ChunkSize) + i;
            ty = (Key.Y * GameManager.ChunkSize) + j;
        }

        public void Generate()
        {
            SpriteFrame frame = WorldWangset.GetFrame(TileID, VariationID);
            // A missing frame leaves this chunk with no tiles written to the World.
            if (frame == null)
            {
                return;
            }

            if (Key.X == 4 && Key.Y == 5 && Key.Floor == -1)
            {
                frame.Cache();
            }

            int borderThickness = 2;

            for (int j = 0; j < GameManager.ChunkSize; j++)
            {
                for (int i = 0; i < GameManager.ChunkSize; i++)
                {
                    SpritePixel p = frame.GetPixelAt(i, j);

                    // A tile is border when its chunk lies outside the zone's chunk range on
                    // either axis, or when the chunk is the zone's edge chunk and the tile is
                    // within borderThickness of that outer side. With a thickness of 2, a chunk at
                    // zone.maxX marks its last two columns.
                    bool border = false;
                    if (_key.X < _zone.minX || (_key.X == _zone.minX && i < borderThickness))
                    {
                        border = true;
                    }
                    else if (_key.X > _zone.maxX || (_key.X == _zone.maxX && i >= GameManager.ChunkSize - borderThickness))
                    {
                        border = true;
                    }
                    else if (_key.Y < _zone.minY || (_key.Y == _zone.minY && j < borderThickness))
                    {
                        border = true;
                    }
                    else if (_key.Y > _zone.maxY || (_key.Y == _zone.maxY && j >= GameManager.ChunkSize - borderThickness))
                    {
                        border = true;
                    }

                    Tile t = new Tile();
                    // Each tile takes two draws from rndGen in the row-by-row order of these
                    // loops. Changing the loop order or the number of draws changes the values
                    // that every later tile receives.
                    t.rand = (byte)rndGen.RandomInt(0, 256);
                    t.rand2 = (byte)rndGen.RandomInt(0, 256);
                    t.border = border;
                    float scale = 0.04f;
                    int globalX, globalY;
                    LocalToGlobal(i, j, out globalX, out globalY);

                    // Noise is sampled at world coordinates rather than local ones, so its values
                    // line up across chunk edges; global x 100 samples at 4.0.
                    t.perlin = Mathf.PerlinNoise(globalX * scale, globalY * scale);
                    t.zone = Zone;
                    t.chunk = this;
                    // The zone receives the tile by ref, so whatever fields it fills in are what
                    // SetTileAt stores next, under the zone's floor.
                    Zone.GenerateTile(this, ref t, p, globalX, globalY);
                    World.SetTileAt(globalX, globalY, Zone.Floor, t);
                }
            }
        }

        /// <summary>
        /// Visits every tile except the stair tile, passing a copy read from the World on Key.Floor
        /// together with its local i and j.
        /// </summary>
        public void ForEachTile(Action<Tile, int, int> iterator)
        {
            for (int j = 0; j < GameManager.ChunkSize; j++)
            {
                for (int i = 0; i < GameManager.ChunkSize; i++)
                {
                    if (i == stairX && j == stairY)
                    {
                        continue;
                    }

                    int gx, gy;
                    LocalToGlobal(i, j, out gx, out gy);
                    var tile = World.GetTileAt(gx, gy, Key.Floor);
                    iterator(tile, i, j);
                }
            }
        }

        /// <summary>
        /// Needs the tiles stored by Generate. Each non-stair tile's spawnClass sorts its local
        /// position into the inside or outside list, and tiles of class None are dropped. Each list
        /// is then spent up to the count the zone returns.
        /// </summary>
        public void Populate()
        {
            int spawnInsideCount;
            int spawnOutsideCount;

            Zone.GetSpawnCountForChunk(this, out spawnInsideCount, out spawnOutsideCount);

            List<ChunkKey> innerPoints = new List<ChunkKey>();
            List<ChunkKey> outerPoints = new List<ChunkKey>();

            for (int i = 0; i < GameManager.ChunkSize; i++)
            {
                for (int j = 0; j < GameManager.ChunkSize; j++)
                {
                    if (j == stairX && i == stairY)
                    {
                        continue;
                    }

                    int gx, gy;
                    LocalToGlobal(j, i, out gx, out gy);
                    var tile = World.GetTileAt(gx, gy, Zone.Floor);

                    if (tile.spawnClass == ChunkSpawnClass.None)
                    {
                        continue;
                    }

                    switch (tile.spawnClass)
                    {
                        case ChunkSpawnClass.Outside:
                            outerPoints.Add(new ChunkKey(j, i, 0));
                            break;

                        case ChunkSpawnClass.Inside:
                            innerPoints.Add(new ChunkKey(j, i, 0));
                            break;
                    }
                }
            }

            SpawnObjectsFromPointList(innerPoints, spawnInsideCount, ChunkSpawnClass.Inside);
            SpawnObjectsFromPointList(outerPoints, spawnOutsideCount, ChunkSpawnClass.Outside);

            if (stairX >= 0 && stairY >= 0)
            {
                int stairsX, stairsY;
                LocalToGlobal(stairX, stairY, out stairsX, out stairsY);
                // Stairs on floor 0 lead to floor -1, and stairs on any other floor lead to floor
                // 0. The +0.5 places the object at the centre of its tile.
                int targetFloor = Zone.Floor == 0 ? -1 : 0;

                var stairObj = Zone.SpawnStairs(targetFloor);
                stairObj.SetPosition(stairsX + 0.5f, stairsY + 0.5f);
                stairObj.Floor = Zone.Floor;
            }
        }

        /// <summary>
        /// Once per index up to targetCount, asks the zone for a point and then an object, stopping
        /// early only if the list becomes empty. The position is computed before SpawnObject runs,
        /// and a null object uses up its index without placing anything.
        /// </summary>
        private void SpawnObjectsFromPointList(List<ChunkKey> points, int targetCount, ChunkSpawnClass spawnKind)
        {
            for (int i = 0; i < targetCount && points.Count > 0; i++)
            {
                ChunkKey point = Zone.PickPositionForSpawn(this, points, i, spawnKind);
                int gx, gy;
                LocalToGlobal(point.X, point.Y, out gx, out gy);
                var e = Zone.SpawnObject(this, i, spawnKind);
                if (e != null)
                {
                    e.SetPosition(gx + 0.5f, gy + 0.5f);
                    e.Floor = Zone.Floor;
                }
            }
        }

        private bool _ready;
        public bool Ready { get { return _ready; } }

        /// <summary>
        /// Marks the chunk ready before loading, so Ready is true even when chunk.Load returns
        /// false. Each tile is handed to the subclass through LoadTile.
        /// </summary>
        public bool LoadInto(PlayerInstance playerInstance, TileChunk chunk)
        {
            _ready = true;

            PlayerState state = playerInstance.State;

            return chunk.Load(LoadTile);
        }

        protected abstract bool LoadTile(TileGroup tileGroup, int i, int j);

        public override string ToString()
        {
            return Key.ToString();
        }

        /// <summary>
        /// Integer division truncates toward zero. If ChunkSize were 16, key X 2 spans 32 to 47 and
        /// gives 39, while key X -1 spans -16 to -1 and gives -8.
        /// </summary>
        public void GetCenterCoords(out int tx, out int ty)
        {
            int tileX1, tileY1, tileX2, tileY2;
            GetRect(out tileX1, out tileY1, out tileX2, out tileY2);

            tx = (tileX1 + tileX2) / 2;
            ty = (tileY1 + tileY2) / 2;
        }

        public void GetRect(out int x1, out int y1, out int x2, out int y2)
        {
            LocalToGlobal(0, 0, out x1, out y1);
            int max = GameManager.ChunkSize - 1;
            LocalToGlobal(max, max, out x2, out y2);
        }
    }
}
