/*
 * Produces points along one edge of a tile outline, in tile units, blending between the outer edge
 * and its inner bevel and optionally pushing points sideways with a wave. Init copies one edge's
 * data from the geometry, and Sample reads only that copied state, so Init must run for each edge
 * before sampling it.
 */
using UnityEngine;

using Lunar.Utils;

namespace Lunar.Geometry {
   public class TileEdgeSampler {
   
      private Vector2 p1;
      private Vector2 p2;
      private Vector2 b1;
      private Vector2 b2;
      private Vector2 controlPoint;
      private Vector2 normal;
      private bool _isCurve = false;
      public bool applyNoise = false;
      private float bevelMix;
      public float noise;
      public float baseNoise;
      
      public TileEdgeSampler(float noise) {
         baseNoise = noise;
      }
      
      public bool isCurve {
         get { return _isCurve; }
      }
      
      public void Init(TileGeometry geo, int edge, float bevelMix, bool applyNoise) {
         this.bevelMix = bevelMix;
         // Each edge gets its own phase: the tile's base value plus the edge's share of the edge
         // count, wrapped to at most 1. Base 0.9 on edge 2 of 4 gives 1.4, which wraps to 0.4.
         noise = baseNoise + edge / (float)(geo.Edges.Length);
         while(noise > 1) noise--;
         p1 = geo.Vertices[geo.Edges[edge].start].position;
         p2 = geo.Vertices[geo.Edges[edge].end].position;
         b1 = geo.Vertices[geo.Edges[edge].start].bevel;
         b2 = geo.Vertices[geo.Edges[edge].end].bevel;
         normal = geo.Edges[edge].normal;
         // A negative control index marks a straight edge. Otherwise the control vertex bends both
         // the outline curve and the bevel curve.
         _isCurve = geo.Edges[edge].control >= 0;
         this.applyNoise = applyNoise;
         if(_isCurve == true) {
            controlPoint = geo.Vertices[geo.Edges[edge].control].position;
         } else {
            controlPoint = Vector2.zero;
         }
      }
      
      
      public Vector2 Sample(float u, float v) {
      
         Vector2 eval0 = Vector2.zero;
         Vector2 eval1 = Vector2.zero;
         if(_isCurve == true) {
            eval0 = new Vector2(MathUtils.QuadraticBezierCurve(p1.x, controlPoint.x, p2.x, u),MathUtils.QuadraticBezierCurve(p1.y, controlPoint.y, p2.y, u));
            eval1 = new Vector2(MathUtils.QuadraticBezierCurve(b1.x, controlPoint.x, b2.x, u),MathUtils.QuadraticBezierCurve(b1.y, controlPoint.y, b2.y, u));
         } else {
            eval0 = Vector2.Lerp(p1, p2, u);
            eval1 = Vector2.Lerp(b1, b2, u);
         }
         // A bevelMix of 0 returns the outline point and 1 returns the bevel point.
         Vector2 pp = Vector2.Lerp(eval0, eval1, bevelMix);
         
         if(applyNoise == true) {
            // The tables store the normal with y flipped; flip it back so the noise moves across the edge.
            Vector2 v2 = new Vector2(normal.x, -normal.y);
            v2 *= 100;
            v2.Normalize();
            // The phase picks a whole number of half-waves from 0 to 3; noise 0.4 gives seed 225
            // and wave 1. Because wave is whole, sin is zero at u 0 and u 1, so edge ends stay on
            // their vertices. A wave of 0 adds no offset.
            int seed = (int)(noise * 564);
            float wave = (seed % (4));
            float ofs = (Mathf.Sin(u * 180 * Mathf.Deg2Rad * wave) * 0.2f);
            ofs *= MathUtils.Noise(noise + u);
            float edgeMix = MathUtils.SmoothCurve(u);
            ofs *= edgeMix;
            pp += v2 * ofs;
         }
         return pp;
      }
   }
}
