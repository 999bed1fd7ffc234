// Stand-in for the Unity engine: a font (no fonts ship with this build).
namespace UnityEngine
{
	public sealed class Font : Object
	{
		private Font()
		{
		}
	}
}
