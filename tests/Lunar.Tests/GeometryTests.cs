using System;
using System.IO;
using Lunar.Geometry;
using Lunar.XML;
using UnityEngine;
using Xunit;

namespace Lunar.Tests
{
	public class GeometryTests
	{
		static TileMeshBuffer Build(TileGeometry geo, int i, int j, int height, bool makeTop, bool invertCull = false)
		{
			TileMeshBuffer buffer = new TileMeshBuffer();
			new TileMeshBuilder().MakeShape(i, j, geo, height, 0, buffer, invertCull, makeTop, null, null, 0.5f);
			return buffer;
		}

		[Fact]
		public void FullCornerTileIsOneFlatQuadAndFillsAMesh()
		{
			TileMeshBuffer buffer = Build(TileGeometry.GetCornerTile(15), 2, 3, 2, true);
			Mesh mesh = new Mesh();
			buffer.UpdateMesh(mesh);
			// Tile (2,3) of size 10 at height 2: x in 20..30, z in 30..40, all at y 20; every edge is hidden, so no walls.
			Assert.Equal(4, mesh.vertices.Length);
			Assert.Equal(6, mesh.triangles.Length);
			foreach (Vector3 v in mesh.vertices)
			{
				Assert.Equal(20f, v.y, 4);
				Assert.True(v.x == 20f || v.x == 30f);
				Assert.True(v.z == 30f || v.z == 40f);
			}
			foreach (Vector3 n in mesh.normals) Assert.Equal(1f, n.y, 4);
			// The two triangles cover the square: their areas add up to 100.
			int[] t = mesh.triangles;
			float area = 0;
			for (int k = 0; k < 6; k += 3)
			{
				Vector3 a = mesh.vertices[t[k]], b = mesh.vertices[t[k + 1]], c = mesh.vertices[t[k + 2]];
				area += Math.Abs((b.x - a.x) * (c.z - a.z) - (c.x - a.x) * (b.z - a.z)) / 2;
			}
			Assert.Equal(100f, area, 3);
		}

		[Fact]
		public void OpenEdgesGetSegmentedTopsAndAWallPerLevel()
		{
			// Corner 0 is a pillar with 4 visible straight edges, each cut into 5 segments: the top has the centre,
			// 4 corners and 4 inner points per edge (21 vertices, 20 triangles). Each segment gets a wall quad
			// (4 vertices, 2 triangles) per level, plus a lip quad on the top level when the top is drawn.
			TileGeometry pillar = TileGeometry.GetCornerTile(0);
			TileMeshBuffer b = Build(pillar, 0, 0, 1, true);
			Assert.Equal(21 + 20 * 2 * 4, b.vertices.Count);
			Assert.Equal(b.vertices.Count, b.vofs);
			Mesh mesh = new Mesh();
			b.UpdateMesh(mesh);
			Assert.Equal((20 + 20 * 2 * 2) * 3, mesh.triangles.Length);
			// Walls face away from the pillar's centre (5, 5); inverted culling winds every triangle the other way round.
			Mesh flipped = new Mesh();
			Build(pillar, 0, 0, 1, true, true).UpdateMesh(flipped);
			int[] t = mesh.triangles, f = flipped.triangles;
			for (int k = 0; k < t.Length; k += 3)
			{
				Vector3 a = mesh.vertices[t[k]], n = Vector3.Cross(mesh.vertices[t[k + 1]] - a, mesh.vertices[t[k + 2]] - a);
				if (Math.Abs(n.y) < 1e-4f) Assert.True(n.x * (a.x - 5) + n.z * (a.z - 5) > 0);
				Assert.Equal(new[] { t[k + 2], t[k + 1], t[k] }, new[] { f[k], f[k + 1], f[k + 2] });
			}
			Assert.Equal(21 + 20 * 3 * 4, Build(pillar, 0, 0, 2, true).vertices.Count);
			Assert.Equal(21 + 20 * 1 * 4, Build(pillar, 0, 0, 1, false).vertices.Count);
			// Corner 1 (only NE filled): one fanned edge, visible and curved, of 5 segments: 3 corners + 4 inner points.
			TileMeshBuffer c1 = Build(TileGeometry.GetCornerTile(1), 0, 0, 1, true);
			Assert.Equal(3 + 4 + 5 * 2 * 4, c1.vertices.Count);
			// Edge 1 (open to the north): 3 visible edges (15 segments) fanned to the open side's midpoint.
			Assert.Equal(5 + 3 * 4 + 15 * 2 * 4, Build(TileGeometry.GetEdgeTile(1), 0, 0, 1, true).vertices.Count);
			// Walls hang from the top (y 10) down to the ground (y 0).
			float min = float.MaxValue;
			foreach (Vector3 v in c1.vertices) min = Math.Min(min, v.y);
			Assert.Equal(0f, min, 4);
			Assert.Empty(Build(TileGeometry.GetEdgeTile(16), 0, 0, 1, true).vertices);
		}

		[Fact]
		public void EdgeNoiseMovesPointsAcrossADiagonalEdge()
		{
			// Corner 5, edge 2 runs diagonally from (1, 0.2187) to (0.7812, 0).
			TileGeometry geo = TileGeometry.GetCornerTile(5);
			Vector2 a = geo.Vertices[geo.Edges[2].start].position, b = geo.Vertices[geo.Edges[2].end].position;
			float dx = b.x - a.x, dy = b.y - a.y, len = (float)Math.Sqrt(dx * dx + dy * dy);
			int moved = 0;
			for (float seed = 0.05f; seed < 1; seed += 0.1f)
			{
				TileEdgeSampler sampler = new TileEdgeSampler(seed);
				sampler.Init(geo, 2, 0, true);
				Vector2 p = sampler.Sample(0.3f, 0);
				float ox = p.x - (a.x + dx * 0.3f), oy = p.y - (a.y + dy * 0.3f);
				float off = (float)Math.Sqrt(ox * ox + oy * oy);
				if (off < 1e-3f) continue;
				moved++;
				Assert.True(Math.Abs(ox * dx + oy * dy) / len < off * 0.01f);
			}
			Assert.True(moved > 0);
		}

		const string Props = "<node name=\"Props\"><object name=\"Crate\">"
			+ "<group name=\"Body\" indices=\"0,1,2\" positions=\"0|0|0,1|0|0,0|1|0.5\"/></object>"
			+ "<node name=\"Sub\"><mesh name=\"Barrel\"><group name=\"Lid\" indices=\"0\" positions=\"2|3|4\"/></mesh></node></node>";

		[Fact]
		public void MeshLibraryFindsMeshesAndSavesAndLoadsBack()
		{
			MeshBank bank = MeshBank.Instance;
			bank.LoadAtlas("props", Props);

			string file = Path.Combine(Path.GetTempPath(), "lunar-meshes-" + Guid.NewGuid().ToString("N") + ".xml");
			try
			{
				bank.Save(file);
				MeshBank loaded = new MeshBank();
				loaded.Load(XMLReader.ReadFromString(File.ReadAllText(file)));
				MeshGroup body = loaded.FindMesh("props.crate").FindGroup("body");
				Assert.Equal("0|0|0,1|0|0,0|1|0.5", body.ToXML().ReadString("positions", ""));
				Assert.Equal("0,1,2", body.ToXML().ReadString("indices", ""));
				Assert.Equal("2|3|4", loaded.FindMesh("barrel").FindGroup("lid").ToXML().ReadString("positions", ""));
				Assert.Equal(XMLWriter.WriteToString(bank.ToXML()), XMLWriter.WriteToString(loaded.ToXML()));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
