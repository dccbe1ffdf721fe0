// Stand-in for UnityEngine.Shader, Material and MaterialPropertyBlock: named shader properties held and given back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		private static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();

		/// <summary>The render queue materials of this shader use unless they set their own.</summary>
		public int renderQueue { get; set; } = 2000;

		public int passCount { get; set; } = 1;

		/// <summary>A number for a property name, the same for the same name for the whole run.</summary>
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id))
				ids[name] = id = ids.Count + 1;
			return id;
		}

		public static void SetGlobalFloat(string name, float value) => globalFloats[PropertyToID(name)] = value;
	}

	/// <summary>One named value of a kind a shader takes.</summary>
	[Serializable]
	internal struct ShaderValue
	{
		public int id;
		public float number;
		public Color color;
		public Vector4 vector;
		public Texture texture;
	}

	/// <summary>Named values held in lists, so that Instantiate copies them like the rest of the engine's state.</summary>
	[Serializable]
	internal sealed class ShaderProperties
	{
		public List<ShaderValue> floats = new List<ShaderValue>();
		public List<ShaderValue> colors = new List<ShaderValue>();
		public List<ShaderValue> vectors = new List<ShaderValue>();
		public List<ShaderValue> textures = new List<ShaderValue>();

		public ShaderProperties Copy()
		{
			return new ShaderProperties
			{
				floats = new List<ShaderValue>(floats),
				colors = new List<ShaderValue>(colors),
				vectors = new List<ShaderValue>(vectors),
				textures = new List<ShaderValue>(textures)
			};
		}

		public static bool TryGet(List<ShaderValue> list, int id, out ShaderValue value)
		{
			int index = list.FindIndex(v => v.id == id);
			value = index >= 0 ? list[index] : default(ShaderValue);
			return index >= 0;
		}

		public static void Set(List<ShaderValue> list, ShaderValue value)
		{
			int index = list.FindIndex(v => v.id == value.id);
			if (index >= 0)
				list[index] = value;
			else
				list.Add(value);
		}

		public void SetFloat(int id, float value) => Set(floats, new ShaderValue { id = id, number = value });
		public void SetColor(int id, Color value) => Set(colors, new ShaderValue { id = id, color = value });
		public void SetVector(int id, Vector4 value) => Set(vectors, new ShaderValue { id = id, vector = value });
		public void SetTexture(int id, Texture value) => Set(textures, new ShaderValue { id = id, texture = value });
		public Color GetColor(int id) => TryGet(colors, id, out ShaderValue v) ? v.color : new Color(0f, 0f, 0f, 0f);
		public Texture GetTexture(int id) => TryGet(textures, id, out ShaderValue v) ? v.texture : null;

		public bool IsEmpty => floats.Count == 0 && colors.Count == 0 && vectors.Count == 0 && textures.Count == 0;

		public void Clear()
		{
			floats.Clear();
			colors.Clear();
			vectors.Clear();
			textures.Clear();
		}
	}

	public class Material : Object
	{
		private static readonly int ColorId = Shader.PropertyToID("_Color");
		private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

		private ShaderProperties properties = new ShaderProperties();
		private List<string> keywords = new List<string>();
		private List<string> tagNames = new List<string>();
		private List<string> tagValues = new List<string>();
		private int customRenderQueue = -1;

		public Shader shader { get; set; }

		/// <summary>The renderer that made this material as its own copy (Renderer.material), if any.</summary>
		internal Renderer owner;

		internal bool ownedBy(Renderer renderer) => ReferenceEquals(owner, renderer);

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
		}

		/// <summary>A copy of the material: shader, properties, keywords, tags and queue.</summary>
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			properties = mat.properties.Copy();
			keywords = new List<string>(mat.keywords);
			tagNames = new List<string>(mat.tagNames);
			tagValues = new List<string>(mat.tagValues);
			customRenderQueue = mat.customRenderQueue;
		}

		/// <summary>The queue set on the material, else the shader's.</summary>
		public int renderQueue
		{
			get => customRenderQueue >= 0 ? customRenderQueue : (shader != null ? shader.renderQueue : 2000);
			set => customRenderQueue = value;
		}

		public Color color
		{
			get => GetColor(ColorId);
			set => SetColor(ColorId, value);
		}

		public Texture mainTexture
		{
			get => GetTexture(MainTexId);
			set => SetTexture(MainTexId, value);
		}

		/// <summary>Readies the shader pass for immediate drawing; false when the shader has no such pass.</summary>
		public bool SetPass(int pass) => shader != null && pass >= 0 && pass < shader.passCount;

		public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
		public void SetFloat(int nameID, float value) => properties.SetFloat(nameID, value);

		/// <summary>Ints are floats in a shader, as in the engine.</summary>
		public void SetInt(string name, int value) => SetFloat(name, value);
		public void SetColor(int nameID, Color value) => properties.SetColor(nameID, value);
		public Color GetColor(int nameID) => properties.GetColor(nameID);

		public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
		public void SetVector(int nameID, Vector4 value) => properties.SetVector(nameID, value);
		public void SetTexture(int nameID, Texture value) => properties.SetTexture(nameID, value);
		public Texture GetTexture(int nameID) => properties.GetTexture(nameID);
	}

	/// <summary>Per-draw property overrides.</summary>
	public sealed class MaterialPropertyBlock
	{
		private readonly ShaderProperties properties = new ShaderProperties();

		public bool isEmpty => properties.IsEmpty;

		public void Clear() => properties.Clear();

		public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
		public void SetColor(int nameID, Color value) => properties.SetColor(nameID, value);
	}
}
