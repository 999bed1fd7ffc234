// Stand-in for the Unity engine: a font (no glyphs ship).
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font()
		{
			name = string.Empty;
		}

		public Font(string name)
		{
			this.name = name;
		}

		public Material material { get; set; }

		public bool dynamic { get { return true; } }
	}
}
