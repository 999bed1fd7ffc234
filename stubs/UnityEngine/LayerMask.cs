// Stand-in for the Unity engine: layers; only the engine's built-in layers exist.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		private int m_Mask;

		public static implicit operator LayerMask(int intVal)
		{
			return new LayerMask { m_Mask = intVal };
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		/// <summary>The index of the layer of that name, or -1.</summary>
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < Names.Length; i++)
			{
				if (Names[i] != null && Names[i] == layerName) return i;
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
