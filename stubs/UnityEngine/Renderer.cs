// Stand-in for the Unity engine: the base of components that draw (nothing is drawn here).
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] _sharedMaterials = new Material[0];
		private bool _instanced;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
			set { _sharedMaterials = new[] { value }; _instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_sharedMaterials.Clone(); }
			set { _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; _instanced = false; }
		}

		/// <summary>The renderer's own copy of its first material, made on first use.</summary>
		public Material material
		{
			get
			{
				InstanceMaterials();
				return sharedMaterial;
			}
			set { sharedMaterial = value; _instanced = true; }
		}

		public Material[] materials
		{
			get
			{
				InstanceMaterials();
				return sharedMaterials;
			}
			set { sharedMaterials = value; _instanced = true; }
		}

		private void InstanceMaterials()
		{
			if (_instanced) return;
			_instanced = true;
			for (int i = 0; i < _sharedMaterials.Length; i++)
			{
				Material m = _sharedMaterials[i];
				if (m != null) _sharedMaterials[i] = new Material(m) { name = m.name + " (Instance)" };
			}
		}
	}
}
