// Stands in for the host game's terrain: cells in chunks of 16 x 256 x 16, a plain contents
// generator, cell changes that call the block behaviors, and raycasts through the cells.
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using GameEntitySystem;
using TemplatesDatabase;

namespace Game
{
	public enum TerrainChunkState
	{
		NotLoaded,
		InvalidContents4,
		InvalidLight,
		Valid
	}

	public class TerrainChunk
	{
		public const int Height = 256;

		public Point2 Coords;
		public TerrainChunkState State;
		public int[] Cells = new int[16 * 16 * Height];

		public TerrainChunk(Point2 coords)
		{
			Coords = coords;
		}

		public int GetCellValueFast(int x, int y, int z) => Cells[y + x * Height + z * Height * 16];

		public void SetCellValueFast(int x, int y, int z, int value)
		{
			Cells[y + x * Height + z * Height * 16] = value;
		}
	}

	/// <summary>
	/// A value is contents (10 bits), light (4 bits) and data (18 bits).
	/// </summary>
	public class Terrain
	{
		public Dictionary<Point2, TerrainChunk> Chunks = new Dictionary<Point2, TerrainChunk>();

		public static int ExtractContents(int value) => value & 1023;
		public static int ExtractLight(int value) => (value >> 10) & 15;
		public static int ExtractData(int value) => value >> 14;
		public static int MakeBlockValue(int contents, int light, int data) => contents | (light << 10) | (data << 14);

		/// <summary>
		/// Read from a column's shaft value: temperature in bits 8-11, humidity in bits 12-15.
		/// </summary>
		public static int ExtractTemperature(int value) => (value >> 8) & 15;
		public static int ExtractHumidity(int value) => (value >> 12) & 15;

		public static int ToCell(float x) => (int)MathF.Floor(x);

		public TerrainChunk GetChunkAtCell(int x, int z) => Chunks.GetValueOrDefault(new Point2(x >> 4, z >> 4));

		public int GetCellValue(int x, int y, int z)
		{
			TerrainChunk chunk = GetChunkAtCell(x, z);
			return chunk == null || y < 0 || y >= TerrainChunk.Height ? 0 : chunk.GetCellValueFast(x & 15, y, z & 15);
		}

		public void SetCellValue(int x, int y, int z, int value)
		{
			TerrainChunk chunk = GetChunkAtCell(x, z);
			if (chunk != null && y >= 0 && y < TerrainChunk.Height)
			{
				chunk.SetCellValueFast(x & 15, y, z & 15, value);
			}
		}

		/// <summary>
		/// The highest cell that is not air, or 0.
		/// </summary>
		public int GetTopHeight(int x, int z)
		{
			for (int y = TerrainChunk.Height - 1; y > 0; y--)
			{
				if (ExtractContents(GetCellValue(x, y, z)) != 0)
				{
					return y;
				}
			}
			return 0;
		}
	}

	public struct CellFace
	{
		public int X;
		public int Y;
		public int Z;
		public int Face;

		public CellFace(int x, int y, int z, int face) { X = x; Y = y; Z = z; Face = face; }
	}

	public struct TerrainRaycastResult
	{
		public Ray3 Ray;
		public int Value;
		public CellFace CellFace;
		public float Distance;

		public Vector3 HitPoint() => Ray.Position + Ray.Direction * Distance;
	}

	public struct BodyRaycastResult
	{
		public Ray3 Ray;
		public ComponentBody ComponentBody;
		public float Distance;
	}

	public enum RaycastMode
	{
		Interaction,
		Gathering
	}

	public interface ITerrainContentsGenerator
	{
		void GenerateChunkContentsPass1(TerrainChunk chunk);

		void GenerateChunkContentsPass4(TerrainChunk chunk);
	}

	/// <summary>
	/// Pass 1 lays stone under three layers of dirt up to the surface height (64 on flat worlds,
	/// gentle hills from noise otherwise); pass 4 turns dirt with air above into grass.
	/// </summary>
	public class TerrainContentsGenerator22 : ITerrainContentsGenerator
	{
		protected int m_seed;

		private bool m_flat;

		public TerrainContentsGenerator22(SubsystemTerrain subsystemTerrain)
		{
			WorldSettings settings = subsystemTerrain.SubsystemGameInfo.WorldSettings;
			m_seed = settings.Seed;
			m_flat = settings.TerrainGenerationMode == TerrainGenerationMode.FlatContinent || settings.TerrainGenerationMode == TerrainGenerationMode.FlatIsland;
		}

		public int CalculateHeight(int x, int z)
		{
			if (m_flat)
			{
				return 64;
			}
			float n = SimplexNoise.OctavedNoise(x + m_seed % 10000, 0.015f, 2, 2f, 0.5f, false) + SimplexNoise.OctavedNoise(z - m_seed % 10000, 0.015f, 2, 2f, 0.5f, false);
			return 60 + (int)MathF.Round(4f * n);
		}

		public void GenerateChunkContentsPass1(TerrainChunk chunk)
		{
			for (int x = 0; x < 16; x++)
			{
				for (int z = 0; z < 16; z++)
				{
					int height = CalculateHeight(chunk.Coords.X * 16 + x, chunk.Coords.Y * 16 + z);
					for (int y = 0; y < height; y++)
					{
						chunk.SetCellValueFast(x, y, z, y < height - 3 ? 3 : 2);
					}
				}
			}
			chunk.State = TerrainChunkState.InvalidContents4;
		}

		public void GenerateChunkContentsPass4(TerrainChunk chunk)
		{
			for (int x = 0; x < 16; x++)
			{
				for (int z = 0; z < 16; z++)
				{
					for (int y = 0; y < TerrainChunk.Height - 1; y++)
					{
						if (chunk.GetCellValueFast(x, y, z) == 2 && chunk.GetCellValueFast(x, y + 1, z) == 0)
						{
							chunk.SetCellValueFast(x, y, z, 8);
						}
					}
				}
			}
			chunk.State = TerrainChunkState.InvalidLight;
		}
	}

	public class SubsystemTerrain : Subsystem
	{
		public Terrain Terrain;

		public SubsystemGameInfo SubsystemGameInfo;

		public ITerrainContentsGenerator TerrainContentsGenerator;

		private SubsystemBlockBehaviors m_subsystemBlockBehaviors;

		/// <summary>
		/// Cells changed since generation, saved with the world.
		/// </summary>
		public Dictionary<Point3, int> m_modifiedCells = new Dictionary<Point3, int>();

		public override void Load(ValuesDictionary valuesDictionary)
		{
			SubsystemGameInfo = Project.FindSubsystem<SubsystemGameInfo>(true);
			m_subsystemBlockBehaviors = Project.FindSubsystem<SubsystemBlockBehaviors>(true);
			Terrain = new Terrain();
			TerrainContentsGenerator = new TerrainContentsGenerator22(this);
			foreach (string cell in valuesDictionary.GetValue("ModifiedCells", string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				int[] v = cell.Split(',').Select(int.Parse).ToArray();
				m_modifiedCells[new Point3(v[0], v[1], v[2])] = v[3];
			}
		}

		public override void Save(ValuesDictionary valuesDictionary)
		{
			valuesDictionary.SetValue("ModifiedCells", string.Join(";", m_modifiedCells.Select(c => $"{c.Key},{c.Value}")));
		}

		/// <summary>
		/// Runs the contents generator's passes on a new chunk, lays the saved changes over it, then
		/// tells the behaviors of its cells that they were generated.
		/// </summary>
		public TerrainChunk GenerateChunk(int chunkX, int chunkZ)
		{
			TerrainChunk chunk = Terrain.Chunks[new Point2(chunkX, chunkZ)] = new TerrainChunk(new Point2(chunkX, chunkZ));
			TerrainContentsGenerator.GenerateChunkContentsPass1(chunk);
			TerrainContentsGenerator.GenerateChunkContentsPass4(chunk);
			chunk.State = TerrainChunkState.Valid;
			foreach (KeyValuePair<Point3, int> cell in m_modifiedCells.Where(c => Terrain.GetChunkAtCell(c.Key.X, c.Key.Z) == chunk))
			{
				Terrain.SetCellValue(cell.Key.X, cell.Key.Y, cell.Key.Z, cell.Value);
			}
			for (int i = 0; i < chunk.Cells.Length; i++)
			{
				int value = chunk.Cells[i];
				foreach (SubsystemBlockBehavior behavior in m_subsystemBlockBehaviors.GetBlockBehaviors(Terrain.ExtractContents(value)))
				{
					behavior.OnBlockGenerated(value, chunkX * 16 + i / TerrainChunk.Height % 16, i % TerrainChunk.Height, chunkZ * 16 + i / (TerrainChunk.Height * 16), false);
				}
			}
			return chunk;
		}

		/// <summary>
		/// When the contents change, the old block's behaviors hear OnBlockRemoved and the new
		/// block's OnBlockAdded.
		/// </summary>
		public void ChangeCell(int x, int y, int z, int value, bool updateModificationCounter = true)
		{
			int oldValue = Terrain.GetCellValue(x, y, z);
			if (Terrain.GetChunkAtCell(x, z) == null || oldValue == value)
			{
				return;
			}
			Terrain.SetCellValue(x, y, z, value);
			m_modifiedCells[new Point3(x, y, z)] = value;
			if (Terrain.ExtractContents(oldValue) != Terrain.ExtractContents(value))
			{
				foreach (SubsystemBlockBehavior behavior in m_subsystemBlockBehaviors.GetBlockBehaviors(Terrain.ExtractContents(oldValue)))
				{
					behavior.OnBlockRemoved(oldValue, value, x, y, z);
				}
				foreach (SubsystemBlockBehavior behavior in m_subsystemBlockBehaviors.GetBlockBehaviors(Terrain.ExtractContents(value)))
				{
					behavior.OnBlockAdded(value, oldValue, x, y, z);
				}
			}
		}

		/// <summary>
		/// Changes the cell; the stand-in has no block drops of its own, only the behaviors' ones.
		/// </summary>
		public void DestroyCell(int toolLevel, int x, int y, int z, int newValue, bool noDropping, bool noParticleSystem)
		{
			ChangeCell(x, y, z, newValue);
		}

		/// <summary>
		/// The first cell that is not air nor water along the ray, within reach.
		/// </summary>
		public TerrainRaycastResult? Raycast(Ray3 ray, float reach)
		{
			Point3 previous = new Point3(Terrain.ToCell(ray.Position.X), Terrain.ToCell(ray.Position.Y), Terrain.ToCell(ray.Position.Z));
			for (float distance = 0f; distance <= reach; distance += 0.02f)
			{
				Vector3 p = ray.Position + ray.Direction * distance;
				Point3 cell = new Point3(Terrain.ToCell(p.X), Terrain.ToCell(p.Y), Terrain.ToCell(p.Z));
				int value = Terrain.GetCellValue(cell.X, cell.Y, cell.Z);
				int contents = Terrain.ExtractContents(value);
				if (contents != 0 && contents != WaterBlock.Index)
				{
					int face = previous.Y > cell.Y ? 4 : previous.Y < cell.Y ? 5 : previous.X != cell.X ? (previous.X > cell.X ? 1 : 3) : (previous.Z > cell.Z ? 0 : 2);
					return new TerrainRaycastResult { Ray = ray, Value = value, CellFace = new CellFace(cell.X, cell.Y, cell.Z, face), Distance = distance };
				}
				previous = cell;
			}
			return null;
		}
	}
}
