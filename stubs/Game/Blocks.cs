// Stands in for the host game's blocks: each slot of BlocksManager.Blocks holds a block made from
// a row of the host's or the mod's block data; drawing only records what was asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using Engine.Graphics;
using GameEntitySystem;

namespace Game
{
	public class BlockGeometryGenerator
	{
	}

	public class TerrainGeometry
	{
	}

	public class DrawBlockEnvironmentData
	{
	}

	/// <summary>
	/// One draw call the blocks manager was asked for.
	/// </summary>
	public class DrawnBlock
	{
		public int Value;
		public float Size;
		public Texture2D Texture;
		public BlockMesh Mesh;
	}

	public class BlockMeshPart
	{
		public string MeshName;
		public Matrix Matrix;
		public Matrix TextureMatrix = Matrix.Identity;
	}

	/// <summary>
	/// Keeps the model mesh parts it was built from, each with its placement and texture transform.
	/// </summary>
	public class BlockMesh
	{
		public List<BlockMeshPart> Parts = new List<BlockMeshPart>();

		public static Matrix GetBoneAbsoluteTransform(ModelBone modelBone)
		{
			return modelBone.ParentBone == null ? modelBone.Transform : modelBone.Transform * GetBoneAbsoluteTransform(modelBone.ParentBone);
		}

		public void AppendModelMeshPart(ModelMeshPart meshPart, Matrix matrix, bool makeEmissive, bool flipWindingOrder, bool doubleSided, bool flipNormals, Color color)
		{
			Parts.Add(new BlockMeshPart { MeshName = meshPart.MeshName, Matrix = matrix });
		}

		public void TransformTextureCoordinates(Matrix matrix, int facesMask = -1)
		{
			foreach (BlockMeshPart part in Parts)
			{
				part.TextureMatrix *= matrix;
			}
		}

		public void AppendBlockMesh(BlockMesh blockMesh)
		{
			Parts.AddRange(blockMesh.Parts);
		}
	}

	public abstract class Block
	{
		public int BlockIndex;
		public string DefaultDisplayName = string.Empty;
		public string DefaultDescription = string.Empty;
		public string CraftingId = string.Empty;
		public string DefaultCategory = string.Empty;
		public string Behaviors = string.Empty;
		public int MaxStacking = 40;

		public virtual bool IsCollidable => true;

		/// <summary>
		/// How high a body stands on the cell, in cells.
		/// </summary>
		public virtual float Height => 1f;

		public virtual void Initialize()
		{
		}

		public virtual string GetDisplayName(SubsystemTerrain subsystemTerrain, int value) => DefaultDisplayName;

		public virtual string GetDescription(int value) => DefaultDescription;

		public virtual string GetCategory(int value) => DefaultCategory;

		public virtual float GetNutritionalValue(int value) => 0f;

		public virtual IEnumerable<int> GetCreativeValues()
		{
			yield return BlockIndex;
		}

		public virtual int GetFaceTextureSlot(int face, int value) => 0;

		/// <summary>
		/// The stand-in builds no terrain geometry.
		/// </summary>
		public virtual void GenerateTerrainVertices(BlockGeometryGenerator generator, TerrainGeometry geometry, int value, int x, int y, int z)
		{
		}

		public virtual void DrawBlock(PrimitivesRenderer3D primitivesRenderer, int value, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
		{
			primitivesRenderer.Drawn.Add(new DrawnBlock { Value = value, Size = size });
		}

		public BlockDebrisParticleSystem CreateDebrisParticleSystem(SubsystemTerrain subsystemTerrain, Vector3 position, int value, float strength)
		{
			return new BlockDebrisParticleSystem { Position = position, Value = value };
		}
	}

	public class AirBlock : Block
	{
		public override bool IsCollidable => false;
	}

	public class WaterBlock : Block
	{
		public const int Index = 18;

		public override bool IsCollidable => false;
	}

	public class CubeBlock : Block
	{
	}

	public abstract class AlphaTestCubeBlock : CubeBlock
	{
	}

	/// <summary>
	/// A sixteenth lower than a full cell. Data: bit 0 hydration, bits 1-2 nitrogen.
	/// </summary>
	public class SoilBlock : CubeBlock
	{
		public override float Height => 15f / 16f;

		public static int SetNitrogen(int data, int nitrogen) => (data & ~6) | ((nitrogen & 3) << 1);
	}

	/// <summary>
	/// Data: bits 0-2 size (7 is ripe), bit 3 wild.
	/// </summary>
	public class RyeBlock : Block
	{
		public override bool IsCollidable => false;

		public static int GetSize(int data) => data & 7;

		public static bool GetIsWild(int data) => (data & 8) != 0;
	}

	/// <summary>
	/// Data: bits 0-1 size (2 is ripe), bit 3 wild.
	/// </summary>
	public class CottonBlock : Block
	{
		public override bool IsCollidable => false;

		public static int GetSize(int data) => data & 3;

		public static bool GetIsWild(int data) => (data & 8) != 0;
	}

	/// <summary>
	/// Data: bit 2 open.
	/// </summary>
	public class DoorBlock : Block
	{
		public static bool GetOpen(int data) => (data & 4) != 0;

		public static int SetOpen(int data, bool open) => open ? (data | 4) : (data & ~4);
	}

	public static class BlocksManager
	{
		public static Block[] Blocks = new Block[1024];

		public static List<string> Categories = new List<string>();

		/// <summary>
		/// Reads the host's block data, then the mod's; after '#' comments and a header, each row is
		/// Index;Class;DisplayName;CraftingId;Category;Behaviors;MaxStacking;Description.
		/// Unused slots hold the air block.
		/// </summary>
		public static void Initialize()
		{
			foreach (string root in new[] { ContentManager.HostContentPath, ContentManager.ModContentPath })
			{
				string path = ContentManager.FindFile(root, "BlocksData");
				foreach (string line in path == null ? new string[0] : File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith('#')).Skip(1))
				{
					string[] f = line.Split(';');
					Block block = (Block)Activator.CreateInstance(Project.FindType(f[1]));
					block.BlockIndex = int.Parse(f[0]);
					block.DefaultDisplayName = f[2];
					block.CraftingId = f[3];
					block.DefaultCategory = f[4];
					block.Behaviors = f[5];
					block.MaxStacking = int.Parse(f[6]);
					block.DefaultDescription = f[7];
					Blocks[block.BlockIndex] = block;
				}
			}
			for (int i = 0; i < Blocks.Length; i++)
			{
				Blocks[i] = Blocks[i] ?? Blocks[0];
			}
			foreach (Block block in Blocks.Distinct())
			{
				block.Initialize();
				if (block.DefaultCategory.Length > 0 && !Categories.Contains(block.DefaultCategory))
				{
					Categories.Add(block.DefaultCategory);
				}
			}
		}

		public static Block[] FindBlocksByCraftingId(string craftingId) => Blocks.Distinct().Where(b => b.CraftingId == craftingId).ToArray();

		public static void DrawFlatBlock(PrimitivesRenderer3D primitivesRenderer, int value, float size, ref Matrix matrix, Texture2D texture, Color color, bool isEmissive, DrawBlockEnvironmentData environmentData)
		{
			primitivesRenderer.Drawn.Add(new DrawnBlock { Value = value, Size = size, Texture = texture });
		}

		public static void DrawMeshBlock(PrimitivesRenderer3D primitivesRenderer, BlockMesh blockMesh, Color color, float size, ref Matrix matrix, DrawBlockEnvironmentData environmentData)
		{
			primitivesRenderer.Drawn.Add(new DrawnBlock { Size = size, Mesh = blockMesh });
		}
	}
}
