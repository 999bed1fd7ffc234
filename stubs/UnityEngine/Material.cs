// Stand-in for the Unity engine: a material, keeping the properties set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private const string ColorName = "_Color";
		private const string MainTextureName = "_MainTex";

		private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			_properties = new Dictionary<string, object>(source._properties);
		}

		public Shader shader { get; set; }

		public int renderQueue { get; set; } = 2000;

		public Color color
		{
			get { return GetColor(ColorName); }
			set { SetColor(ColorName, value); }
		}

		public Texture mainTexture
		{
			get
			{
				object v;
				return _properties.TryGetValue(MainTextureName, out v) ? v as Texture : null;
			}
			set { _properties[MainTextureName] = value; }
		}

		/// <summary>Whether the property has a value on this material.</summary>
		public bool HasProperty(string name)
		{
			return _properties.ContainsKey(name);
		}

		public void SetColor(string name, Color value)
		{
			_properties[name] = value;
		}

		/// <summary>The colour set for the property; white for an unset main colour, else clear.</summary>
		public Color GetColor(string name)
		{
			object v;
			if (_properties.TryGetValue(name, out v) && v is Color) return (Color)v;
			return name == ColorName ? Color.white : default(Color);
		}

		public Vector4 GetVector(string name)
		{
			return GetColor(name);
		}

		public void SetFloat(int nameID, float value)
		{
			_properties[Shader.IdToName(nameID) ?? nameID.ToString()] = value;
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			_properties[name + "_ST.offset"] = value;
		}
	}
}
