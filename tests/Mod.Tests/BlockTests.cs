/*
 * Checks how mod blocks 998, 999 and 1006 name, describe, list, feed and draw themselves by their
 * data value, and that three sword blocks draw as a two-part mesh. Each test builds a TestWorld
 * first and then reaches blocks through BlocksManager. Draw renders one value into a fresh
 * PrimitivesRenderer3D and expects exactly one DrawnBlock to be recorded, which the asserts then
 * inspect.
 */
using System.Linq;
using Engine;
using Engine.Graphics;
using Game;
using Xunit;

namespace Mod.Tests
{
	public class BlockTests
	{
		/// <summary>
		/// Packs contents and data into a block value with light fixed at 0, so V(998, 2) is block
		/// 998 with data 2.
		/// </summary>
		private static int V(int contents, int data) => Terrain.MakeBlockValue(contents, 0, data);

		private static DrawnBlock Draw(int value)
		{
			// A new renderer per call keeps earlier draws out of Drawn. Assert.Single then fails
			// if DrawBlock records no draw or several, and IsType fails if the draw is not a
			// DrawnBlock.
			PrimitivesRenderer3D renderer = new PrimitivesRenderer3D();
			Matrix matrix = Matrix.Identity;
			BlocksManager.Blocks[Terrain.ExtractContents(value)].DrawBlock(renderer, value, Color.White, 1f, ref matrix, null);
			return Assert.IsType<DrawnBlock>(Assert.Single(renderer.Drawn));
		}

		[Fact]
		public void J5_ModItemsNameDescribeFeedAndDrawByData()
		{
			// Created for its side effects; the reference is not kept.
			new TestWorld();
			Block items = BlocksManager.Blocks[998], fodder = BlocksManager.Blocks[999], spawner = BlocksManager.Blocks[1006];
			// Known and unknown data are checked side by side: 998 with data 10, 999 with data 2
			// and 1006 with data 9 all give an empty name.
			Assert.Equal(new[] { "秸秆", "", "骨头", "", "生成 农夫", "" }, new[] { items.GetDisplayName(null, V(998, 2)), items.GetDisplayName(null, V(998, 10)), fodder.GetDisplayName(null, V(999, 1)), fodder.GetDisplayName(null, V(999, 2)), spawner.GetDisplayName(null, V(1006, 3)), spawner.GetDisplayName(null, V(1006, 9)) });
			Assert.StartsWith("收割成熟的农作物", items.GetDescription(V(998, 2)));
			Assert.Equal("", items.GetDescription(V(998, 10)));
			Assert.Equal("喂给动物可以使它们繁殖", fodder.GetDescription(V(999, 1)));
			// Creative values are the data values in order: 0 to 9 for 998, 0 and 1 for 999, and 0
			// to 8 for 1006. Data 10 of 998 still draws but is not listed.
			Assert.Equal(Enumerable.Range(0, 10).Select(d => V(998, d)), items.GetCreativeValues());
			Assert.Equal(new[] { V(999, 0), V(999, 1) }, fodder.GetCreativeValues());
			Assert.Equal(Enumerable.Range(0, 9).Select(d => V(1006, d)), spawner.GetCreativeValues());
			// Of these values, only 1006 with data 1 gives a nutritional value (2.5); data 0 of
			// the same block gives 0.
			Assert.Equal(new[] { 0f, 2.5f, 0f, 0f }, new[] { spawner.GetNutritionalValue(V(1006, 0)), spawner.GetNutritionalValue(V(1006, 1)), items.GetNutritionalValue(V(998, 2)), fodder.GetNutritionalValue(V(999, 0)) });
			(int Value, string Texture, float Size)[] expected =
			{
				(V(998, 3), "NewBlocks/DryStraw", 1f), (V(998, 10), "NewBlocks/Thunder", 1f), (V(999, 1), "NewBlocks/Bone", 1f),
				(V(999, 2), "NewBlocks/Thunder", 1f), (V(1006, 5), "Spawners/Hunter2", 1.15f), (V(1006, 0), "NewBlocks/Egg", 0.75f), (V(1006, 9), "NewBlocks/Thunder", 1f)
			};
			foreach ((int value, string texture, float size) in expected)
			{
				DrawnBlock drawn = Draw(value);
				// Texture names carry a Textures/ prefix. The unlisted data values all fall back
				// to NewBlocks/Thunder at size 1, while 1006 draws at 1.15 for data 5 and at 0.75
				// for data 0.
				Assert.Equal((value, "Textures/" + texture, size), (drawn.Value, drawn.Texture.Name, drawn.Size));
			}
		}

		[Fact]
		public void J6_SwordsDrawTheirTwoPartMeshScaled()
		{
			new TestWorld();
			// Each tuple is a block index and the texture cell, as column and row, of its head.
			// The index alone is drawn as the value, so data is 0.
			foreach ((int index, int headColumn, int headRow) in new[] { (1000, 15, 3), (1001, 14, 9), (1005, 4, 0) })
			{
				DrawnBlock drawn = Draw(index);
				Assert.Equal(2.75f, drawn.Size);
				Assert.Equal(new[] { "Handle", "Head" }, drawn.Mesh.Parts.Select(p => p.MeshName));
				Assert.All(drawn.Mesh.Parts, p => Assert.Equal(new Vector3(0f, -0.5f, 0f), p.Matrix.Translation));
				// Both parts sit half a unit down. Texture offsets are the cell coordinates
				// divided by 16: every handle uses column 15, row 2, giving 15/16 and 2/16, while
				// the head of 1001 uses 14/16 and 9/16.
				Assert.Equal(new Vector3(15f / 16f, 2f / 16f, 0f), drawn.Mesh.Parts[0].TextureMatrix.Translation);
				Assert.Equal(new Vector3(headColumn / 16f, headRow / 16f, 0f), drawn.Mesh.Parts[1].TextureMatrix.Translation);
			}
		}
	}
}
