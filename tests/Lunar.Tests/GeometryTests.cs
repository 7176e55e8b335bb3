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
			MeshObject crate = bank.FindMesh("props.crate");
			Assert.Equal("crate", crate.Name);
			Assert.Equal(1, crate.GroupCount);
			Assert.Same(crate, bank.FindMesh("crate"));
			Assert.Null(bank.FindMesh("Props.Crate"));
			Assert.Equal("barrel", bank.FindMesh("barrel").Name);
			Assert.Equal("sub", bank.FindChild("props").FindChild("sub").Name);
			Assert.Equal("meshes.props.crate.body", crate.FindGroup("BODY").ToString());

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
