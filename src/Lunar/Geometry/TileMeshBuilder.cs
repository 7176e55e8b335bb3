/*
 * Builds the mesh for one map tile from its 2D outline: a flat top at the tile's height and, below
 * each visible edge, stacked cliff walls down to a minimum altitude. MakeShape drives the build:
 * it fans the top triangles, subdivides edges through TileEdgeSampler and calls MakeCliffExtrusion
 * for each segment and level. Every vertex goes into a shared TileMeshBuffer whose vofs counter
 * gives the next vertex index, so each added vertex must push one entry to every attribute list to
 * keep them in step.
 */
using System.Collections.Generic;
using UnityEngine;


using Lunar.Sprites;
using Lunar.Utils; 

namespace Lunar.Geometry {

   public class TileMeshBuilder {
      
      /// <summary>
      /// Segment count for curved or noisy edges.
      /// </summary>
      private const int _SEGMENTS = 5;
      
      private const int _CLIFF_HEIGHT_UNITS = 10;
      
      private const int _TILE_SIZE = 10;
      
      private const float _CLIFF_LIP_SIZE = 0.3f;
      
      protected Color defaultColor = new Color(0, 0.5f, 0, 1);

      public TileMeshBuilder() { }

      /// <summary>
      /// Tile phase for edge noise, taken from Perlin noise over tile coordinates so neighbouring
      /// tiles get related but different waves. Subclasses may override it.
      /// </summary>
      protected virtual float GetNoiseForTile(int x, int y) {
         float scale = 0.1f;
         return Mathf.PerlinNoise(x * scale, y * scale);
      }
     
      /// <summary>
      /// Maps 0-to-1 tile coordinates into the atlas rectangle, with z carrying outlineID. A null
      /// area yields zero UVs.
      /// </summary>
      private Vector3 ConvertUVs(SpriteAtlasArea texArea, float u, float v, int i, int j, float outlineID) {
         if(texArea == null) return Vector2.zero;
         return new Vector3(Mathf.Lerp(texArea.U1, texArea.U2, u), Mathf.Lerp(texArea.V1, texArea.V2, v),outlineID);
      }

      /// <summary>
      /// Places a vertex at the tile origin plus pp scaled to tile size, at height h, and returns
      /// its index. Alpha carries a world-space shade: where coarse Perlin noise is at least 0.5 it
      /// is 1, and elsewhere it is 0.75 plus a quarter of a finer octave.
      /// </summary>
      private int MakeVertex(int i, int j, float x, float y, float h, TileMeshBuffer buffer, SpriteAtlasArea texArea, Vector2 pp, Vector3 normal, float outlineID) {
         int idx = buffer.vofs;
         Vector3 v = new Vector3(x + pp.x * _TILE_SIZE, h, y + pp.y * _TILE_SIZE);
         buffer.vertices.Add(v);
         buffer.normals.Add(normal);
         buffer.isBaked.Add(false);
         buffer.tangents.Add(Vector4.one);
         buffer.uvs0.Add(ConvertUVs(texArea, pp.x, pp.y, i, j, outlineID));
         float noiseScale = 0.03f;
         float noise = Mathf.PerlinNoise(v.x * noiseScale, v.z * noiseScale);
         float noiseMin = 0.75f;
         float noiseMax = 1f;
         if(noise < 0.5f) { 
            noise = noiseMin + (Mathf.PerlinNoise(v.x * noiseScale * 2f, v.z * noiseScale * 2f) * (noiseMax - noiseMin));
         } else {
            noise = noiseMax;
         }
         buffer.colors.Add(new Color(defaultColor.r, defaultColor.g, defaultColor.b, noise));
         buffer.vofs++;
         return idx;
      }

      /// <summary>
      /// Caches top vertices by geometry vertex index so fans that share a corner reuse one buffer
      /// vertex. Top corners sit at the bevel position, not on the outer outline.
      /// </summary>
      private int LookupIDX(int i, int j, float x, float y, TileGeometry geo, float h, TileMeshBuffer buffer, SpriteAtlasArea texArea, Dictionary<int,int> idx, int index, float outlineID) {
         if(idx.ContainsKey(index)) return idx[index];
         Vector2 pp = geo.Vertices[index].bevel;
         return idx[index] = MakeVertex(i,j, x,y, h, buffer, texArea, pp, Vector3.up, outlineID);
      }

      private static Vector3 TriangleNormal (Vector3 V0, Vector3 V1, Vector3 V2) {
          Vector3 v1 = V1 - V0;
          Vector3 v2 = V2 - V0;
          return Vector3.Cross(v1, v2).normalized;
      }
      
      /// <summary>
      /// Adds one wall quad for the edge segment between parameters ofs1 and ofs2. s1 and s2 set
      /// how far the top and bottom rows sit from the outline (0) toward the bevel (1). v1 and v2
      /// set how far down one height unit the rows sit and also serve as texture V.
      /// </summary>
      private void MakeCliffExtrusion(int i, int j, float x, float y, int height, TileGeometry geo, int edge, float ofs1, float ofs2, float s1, float s2, float v1, float v2, TileMeshBuffer buffer, bool invertCull, SpriteAtlasArea texArea, bool applyNoise, float outlineID) {
         
         Vector2 p1 = geo.Vertices[geo.Edges[edge].start].position;
         Vector2 p2 = geo.Vertices[geo.Edges[edge].end].position;
         Vector2 b1 = geo.Vertices[geo.Edges[edge].start].bevel;
         Vector2 b2 = geo.Vertices[geo.Edges[edge].end].bevel;
         bool isCurve = geo.Edges[edge].control >= 0;

         Vector2 u11 ,u12, u21, u22;
         TileEdgeSampler edgeSampler = new TileEdgeSampler(GetNoiseForTile(i,j));
         // Sampling with bevel mix 0 and then 1 gives outline and bevel points at both ends. Noise
         // uses the same tile phase as the top edge, so walls follow the top's wobble.
         edgeSampler.Init(geo, edge, 0, applyNoise);
         u11 = edgeSampler.Sample(ofs1, 0);
         u12 = edgeSampler.Sample(ofs2, 0);
         edgeSampler.Init(geo, edge, 1, applyNoise);
         u21 = edgeSampler.Sample(ofs1, 0);
         u22 = edgeSampler.Sample(ofs2, 0);
         
         Vector2 U1 = Vector2.Lerp(u11, u21, s1);
         Vector2 U2 = Vector2.Lerp(u12, u22, s1);
         Vector2 U3 = Vector2.Lerp(u11, u21, s2);
         Vector2 U4 = Vector2.Lerp(u12, u22, s2);
         
         float w = 10;
         float acy = height * w;
         // Rows drop from zz*10 by v times one unit. Level 3 with v from 0.3 to 1 spans y 27 down
         // to 20.
         float bcy = Mathf.Lerp(acy, acy - w, v1);
         float ccy = Mathf.Lerp(acy, acy - w, v2);

         int steps = 1;

         Vector3 cc = new Vector3(x + U1.x * w, bcy, y + U1.y * w);
         Vector3 dd = new Vector3(x + U2.x * w, bcy, y + U2.y * w);
         Vector3 ee = new Vector3(x + U3.x * w, ccy, y + U3.y * w);
         Vector3 ff = new Vector3(x + U4.x * w, ccy, y + U4.y * w);
         Vector2 uu0 = new Vector3(U1.x, U1.y);
         Vector2 uu1 = new Vector3(U2.x, U2.y);
         Vector2 uu2 = new Vector3(U3.x, U3.y);
         Vector2 uu3 = new Vector3(U4.x, U4.y);
         
         Vector3 prevA = Vector3.zero;
         Vector3 prevB = Vector3.zero;
         
         // The face normal is averaged from the quad's two triangles and flipped along with the
         // winding, so lighting matches the visible side.
         Vector3 N = (TriangleNormal(cc, dd, ee) * 0.5f) + (TriangleNormal(dd, ff, ee) * 0.5f);
         N.Normalize();
         if(invertCull == true) N *= -1;
         for(int i2=0; i2<=steps; i2++) {
            
            float prog = (float)(i2) / (float)steps;
            
            Vector3 A = Vector3.Lerp(cc, ee, prog);
            Vector3 B = Vector3.Lerp(dd, ff, prog);
            
            buffer.vertices.Add(A);
            buffer.vertices.Add(B);
            
            float ww = Mathf.Lerp(v1, v2, prog);
            float lu1, lu2, ru1, ru2;
            // UV u follows the tile axis that runs along the wall: a wall facing mostly along x
            // varies in local y, so its texture uses y.
            if(Mathf.Abs(N.x) > Mathf.Abs(N.z)) {
               lu1 = U1.y;
               ru1 = U3.y;
               lu2 = U2.y;
               ru2 = U4.y;
            } else {
               lu1 = U1.x;
               ru1 = U3.x;
               lu2 = U2.x;
               ru2 = U4.x;
            }
            Vector3 ln = ConvertUVs(texArea, Mathf.Lerp(lu1, ru1, prog), ww, i, j, outlineID);
            Vector3 rn = ConvertUVs(texArea, Mathf.Lerp(lu2, ru2, prog), ww, i, j, outlineID);
            
            buffer.uvs0.Add(ln);
            buffer.uvs0.Add(rn);
            
            for(int i9=0; i9<2; i9++) {
               buffer.normals.Add(N);
               buffer.isBaked.Add(false);
               buffer.tangents.Add(Vector4.one);
               buffer.colors.Add(defaultColor);
            }
            
            // vofs is advanced only after this block, so vofs-2 and vofs-1 are the previous row
            // and vofs and vofs+1 are the row just added.
            if(i2 > 0) {
               int ai = buffer.vofs - 2;
               int bi = buffer.vofs - 1;
               int ci = buffer.vofs;
               int di = buffer.vofs + 1;
               if(invertCull == true) {
                  buffer.AddTriangle(ci, bi, ai);
                  buffer.AddTriangle(bi, ci, di);
               } else {
                  buffer.AddTriangle(ai, bi, ci);
                  buffer.AddTriangle(di, ci, bi);
               }
            }
            buffer.vofs += 2;
            
            prevA = A;
            prevB = B;
         }
      }
      
      public void MakeShape(
         int i, int j, TileGeometry geo, 
         int height, int minAlt, TileMeshBuffer buffer, bool invertCull, bool makeTop, 
         SpriteFrame topTexture, SpriteFrame sideTexture, float outlineID
      ) {
         float h = height * _CLIFF_HEIGHT_UNITS;
         float x = i * _TILE_SIZE;
         float y = j * _TILE_SIZE;
         Vector3 normal = Vector3.up;
         // Maps geometry vertex index to buffer index for this tile only.
         Dictionary<int,int> idx = new Dictionary<int, int>();
         
         TileEdgeSampler edgeSampler = new TileEdgeSampler(GetNoiseForTile(i,j));
         
         if(geo == null) return;
         if(geo.Edges == null) return;

         SpriteAtlasArea topTextureArea = SpriteBank.Instance.GetAreaForFrame(topTexture);
         SpriteAtlasArea sideTextureArea = SpriteBank.Instance.GetAreaForFrame(sideTexture);

         for(int ii=0; ii<geo.Edges.Length; ii++) {
            // Edges with a negative fan index add neither a top triangle nor a wall.
            if(geo.Edges[ii].fan < 0) continue;

            int ai = LookupIDX(i,j, x,y, geo, h, buffer, topTextureArea, idx, geo.Edges[ii].start, outlineID);
            int bi = LookupIDX(i,j, x,y, geo, h, buffer, topTextureArea, idx, geo.Edges[ii].end, outlineID);
            int ci = LookupIDX(i,j, x,y, geo, h, buffer, topTextureArea, idx, geo.Edges[ii].fan, outlineID);
            
            int last_ai = ai;
            
            bool visible = geo.Edges[ii].hidden == false;
            bool edgeNoise = visible && geo.ID <= 47;
            
            // A bevel mix of 1 keeps the top edge points on the bevel line, matching the cached
            // corner vertices.
            edgeSampler.Init(geo, ii, 1, edgeNoise);
            
            int steps = 1;
            if(edgeSampler.isCurve == true) steps = _SEGMENTS;
            else if(edgeNoise == true) steps = _SEGMENTS;
            
            float cpx = 0;
            
            for(int ss=0; ss<=steps; ss++) {
               float p = (ss / (float)steps);
               if(ss > 0) {
                  int di = last_ai;
                  int ei;
                  // The last step reuses the cached end vertex instead of sampling, so adjacent
                  // fans meet at one shared vertex. Only the inner points are new, unshared
                  // vertices.
                  if(ss == steps) {
                     ei = bi;
                  } else {
                     Vector2 pp = edgeSampler.Sample(p, 0);
                     ei = MakeVertex(i, j, x, y, h, buffer, topTextureArea, pp, Vector3.up, outlineID);
                  }
                  if(invertCull == true) buffer.AddTriangle(ci, ei, di);
                  else buffer.AddTriangle(di, ei, ci);
                  last_ai = ei;
                  
                  if(geo.Edges[ii].hidden == false) {
                     SpriteAtlasArea texArea = sideTextureArea;
                     // Walls stack one height unit per level from height down to just above
                     // minAlt; height 3 and minAlt 1 build levels 3 and 2. Their winding is the
                     // reverse of the top's.
                     for(int zz=height; zz>minAlt; zz--) {
                        // On the top level with makeTop, a lip strip with the top texture runs
                        // from the bevel out to the outline over the first 0.3 of the unit. The
                        // side wall then continues from 0.3 to 1 with outlineID raised by 0.1.
                        // Otherwise the wall spans the full unit at the outline.
                        float wofs1 = (zz == height && makeTop == true ? _CLIFF_LIP_SIZE : 0);
                        if(wofs1 > 0) {
                           MakeCliffExtrusion(i, j, x, y, zz, geo, ii, cpx, p, 1, 0, 0, wofs1, buffer, !invertCull, topTextureArea, edgeNoise, outlineID);
                        }
                        MakeCliffExtrusion(i, j, x, y, zz, geo, ii, cpx, p, 0, 0, wofs1, 1, buffer, !invertCull, texArea, edgeNoise, outlineID + 0.1f);
                     }
                  }
               }
               // cpx keeps the previous parameter, so each wall segment spans from the last sample
               // to this one.
               cpx = p;
            }
         }
      }
   }     
}
