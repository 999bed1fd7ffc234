// Stand-in for the Unity engine: a material, keeping the properties set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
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
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		/// <summary>Whether the property has a value on this material.</summary>
		public bool HasProperty(string name) { return _properties.ContainsKey(name); }
		public bool HasProperty(int nameID) { return HasProperty(Shader.IdToName(nameID) ?? string.Empty); }

		public void SetColor(string name, Color value) { _properties[name] = value; }
		public void SetColor(int nameID, Color value) { SetColor(Shader.IdToName(nameID), value); }
		public Color GetColor(string name)
		{
			object v = Get(name, null);
			if (v is Vector4) return (Vector4)v;
			return v is Color ? (Color)v : (name == "_Color" ? Color.white : default(Color));
		}
		public Color GetColor(int nameID) { return GetColor(Shader.IdToName(nameID)); }

		public void SetVector(string name, Vector4 value) { _properties[name] = value; }
		public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IdToName(nameID), value); }
		public Vector4 GetVector(string name)
		{
			object v = Get(name, null);
			if (v is Color) return (Color)v;
			return v is Vector4 ? (Vector4)v : (name == "_Color" ? (Vector4)Color.white : default(Vector4));
		}
		public Vector4 GetVector(int nameID) { return GetVector(Shader.IdToName(nameID)); }

		public void SetFloat(string name, float value) { _properties[name] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.IdToName(nameID), value); }
		public float GetFloat(string name) { return (float)Get(name, typeof(float)); }
		public float GetFloat(int nameID) { return GetFloat(Shader.IdToName(nameID)); }

		public void SetTexture(string name, Texture value) { _properties[name] = value; }
		public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IdToName(nameID), value); }
		public Texture GetTexture(string name) { return Get(name, typeof(Texture)) as Texture; }
		public Texture GetTexture(int nameID) { return GetTexture(Shader.IdToName(nameID)); }

		public void SetTextureOffset(string name, Vector2 value) { _properties[name + "_ST.offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return (Vector2)Get(name + "_ST.offset", typeof(Vector2)); }
		public void SetTextureScale(string name, Vector2 value) { _properties[name + "_ST.scale"] = value; }

		public Vector2 GetTextureScale(string name)
		{
			object v;
			return _properties.TryGetValue(name + "_ST.scale", out v) ? (Vector2)v : Vector2.one;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (var pair in mat._properties) _properties[pair.Key] = pair.Value;
		}

		/// <summary>The value set for the property (of the type, when one is given), else the type's default.</summary>
		private object Get(string name, System.Type type)
		{
			object v;
			if (name != null && _properties.TryGetValue(name, out v) && v != null && (type == null || type.IsInstanceOfType(v))) return v;
			return type != null && type.IsValueType ? System.Activator.CreateInstance(type) : null;
		}
	}
}
