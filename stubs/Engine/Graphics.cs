// Stands in for the host game's engine graphics: art is checked to be there and kept as a plain
// object, and what is drawn is recorded for reading.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Engine.Graphics
{
	public class Texture2D
	{
		public string Name;
	}

	public class ModelBone
	{
		public string Name;
		public Matrix Transform = Matrix.Identity;
		public ModelBone ParentBone;
	}

	public class ModelMeshPart
	{
		public string MeshName;
	}

	public class ModelMesh
	{
		public string Name;
		public ModelBone ParentBone;
		public List<ModelMeshPart> MeshParts = new List<ModelMeshPart>();
	}

	/// <summary>
	/// Read from a model file: one Mesh element per mesh, each hung on a bone of its own under a
	/// root bone.
	/// </summary>
	public class Model
	{
		public List<ModelBone> Bones = new List<ModelBone>();
		public List<ModelMesh> Meshes = new List<ModelMesh>();

		public Model(XElement node)
		{
			ModelBone root = new ModelBone { Name = "Root" };
			Bones.Add(root);
			foreach (XElement meshNode in node.Elements("Mesh"))
			{
				string name = meshNode.Attribute("Name").Value;
				ModelBone bone = new ModelBone { Name = name, ParentBone = root };
				Bones.Add(bone);
				ModelMesh mesh = new ModelMesh { Name = name, ParentBone = bone };
				mesh.MeshParts.Add(new ModelMeshPart { MeshName = name });
				Meshes.Add(mesh);
			}
		}

		public ModelMesh FindMesh(string name, bool throwIfNotFound)
		{
			ModelMesh mesh = Meshes.FirstOrDefault(m => m.Name == name);
			if (mesh == null && throwIfNotFound)
			{
				throw new KeyNotFoundException("Mesh not found: " + name);
			}
			return mesh;
		}
	}

	public class DepthStencilState { public static readonly DepthStencilState DepthRead = new DepthStencilState(); }
	public class RasterizerState { public static readonly RasterizerState CullNoneScissor = new RasterizerState(); }
	public class BlendState { public static readonly BlendState AlphaBlend = new BlendState(); }
	public class SamplerState { public static readonly SamplerState LinearClamp = new SamplerState(); }

	public class QueuedText
	{
		public string Text;
		public Vector3 Position;
		public Color Color;
	}

	public class FontBatch3D
	{
		public Media.BitmapFont Font;
		public List<QueuedText> Texts = new List<QueuedText>();

		public void QueueText(string text, Vector3 position, Vector3 right, Vector3 down, Color color, Media.TextAnchor anchor)
		{
			Texts.Add(new QueuedText { Text = text, Position = position, Color = color });
		}
	}

	public class PrimitivesRenderer3D
	{
		/// <summary>
		/// What the blocks manager was asked to draw with this renderer.
		/// </summary>
		public List<object> Drawn = new List<object>();

		public Dictionary<Media.BitmapFont, FontBatch3D> FontBatches = new Dictionary<Media.BitmapFont, FontBatch3D>();

		public FontBatch3D FontBatch(Media.BitmapFont font, int layer, DepthStencilState depthStencilState, RasterizerState rasterizerState, BlendState blendState, SamplerState samplerState)
		{
			if (!FontBatches.TryGetValue(font, out FontBatch3D batch))
			{
				batch = FontBatches[font] = new FontBatch3D { Font = font };
			}
			return batch;
		}
	}
}

namespace Engine.Media
{
	public class BitmapFont
	{
		public string Name;
	}

	[System.Flags]
	public enum TextAnchor
	{
		Default = 0,
		HorizontalCenter = 1,
		Bottom = 2
	}
}
