using System;
using System.Linq;
using Engine;
using Game;
using GameEntitySystem;
using Xunit;

namespace Mod.Tests
{
	public class HouseTests
	{
		/// <summary>
		/// Generates the chunks -2..2 (the middle 3 x 3 exist already) and returns, for each one
		/// holding a crafting table (27), the chunk and its surface at the corner column.
		/// </summary>
		private static (TerrainChunk Chunk, int Surface)[] Houses(TestWorld world)
		{
			Game.SubsystemTerrain terrain = world.Get<Game.SubsystemTerrain>();
			return Enumerable.Range(-2, 5).SelectMany(x => Enumerable.Range(-2, 5).Select(z => new Point2(x, z)))
				.Select(p => world.Terrain.Chunks.TryGetValue(p, out TerrainChunk chunk) ? chunk : terrain.GenerateChunk(p.X, p.Y))
				.Where(c => c.Cells.Any(v => Terrain.ExtractContents(v) == 27))
				.Select(c => (c, world.Terrain.GetTopHeight(c.Coords.X * 16, c.Coords.Y * 16))).ToArray();
		}

		[Fact]
		public void J10_NonFlatWorldsGetHousesAtTheSurfaceFlatWorldsNone()
		{
			TestWorld world = new TestWorld(TerrainGenerationMode.Continent, 5);
			Assert.IsType<Structures.GenerateStructures>(world.Get<Game.SubsystemTerrain>().TerrainContentsGenerator);
			string[] house = ContentManager.Get<string>("Buildings/House1").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			var houses = Houses(world);
			Assert.InRange(houses.Length, 1, 24);
			foreach ((TerrainChunk chunk, int surface) in houses)
			{
				// Lines are written in order, so a later line for the same cell wins.
				foreach (int[] cell in house.Skip(1).Select(line => line.Split(',').Select(int.Parse).ToArray()).GroupBy(c => (c[0], c[1], c[2])).Select(g => g.Last()))
				{
					Assert.Equal(cell[3], chunk.GetCellValueFast(cell[0], surface + cell[1], cell[2]));
				}
			}
			TestWorld flat = new TestWorld();
			Assert.Equal(typeof(TerrainContentsGenerator22), flat.Get<Game.SubsystemTerrain>().TerrainContentsGenerator.GetType());
			Assert.Empty(Houses(flat));
		}

		private static Entity At(TestWorld world, int x, int y, int z) => Assert.Single(world.Project.Entities, e => e.FindComponent<ComponentBlockEntity>()?.Coordinates == new Point3(x, y, z));

		[Fact]
		public void J11_GeneratedCraftingTableAndFurnacesGetTheirEntitiesOnce()
		{
			TestWorld world = new TestWorld();
			Game.SubsystemTerrain terrain = world.Get<Game.SubsystemTerrain>();
			terrain.ChangeCell(2, 64, 2, 27);
			terrain.ChangeCell(4, 64, 2, 65);
			terrain.ChangeCell(6, 64, 2, 64);
			// The chunk is generated again with the saved changes, as a loaded world is; each
			// generation calls OnBlockGenerated for the cells.
			terrain.GenerateChunk(0, 0);
			terrain.GenerateChunk(0, 0);
			Assert.Equal("CraftingTable", At(world, 2, 64, 2).ValuesDictionary.DatabaseObject.Name);
			Assert.Equal("Furnace", At(world, 4, 64, 2).ValuesDictionary.DatabaseObject.Name);
			Assert.Equal("Furnace", At(world, 6, 64, 2).ValuesDictionary.DatabaseObject.Name);
			Assert.Equal(new Point3(4, 64, 2), Assert.Single(world.Get<SubsystemFurnaceBlockBehavior>().m_particleSystemsByCell).Key);
			Assert.Single(world.Get<SubsystemParticles>().ParticleSystems.OfType<FireParticleSystem>());
		}
	}
}
